/*
 * Turns one interaction entry from a property-list dictionary into a typed object. It holds an
 * action name, the flags subject, moving, collision, continuous and place, and four optional
 * strings for type, object, state and position state. DummyInteraction builds one from an action
 * name alone.
 */
using Claunia.PropertyList;
using System;
using ExtensionMethods;

namespace BriroVia
{
    public class DHInteraction
    {
        public string Action
        {
            get;
            private set;
        }
        public bool Subject
        {
            get;
            set;
        }
        public bool Moving
        {
            get;
            set;
        }
        /// <summary>
        /// The constructor never reads Always, so it stays false unless it is set afterwards.
        /// </summary>
        public bool Always
        {
            get;
            set;
        }
        public bool Placing
        {
            get;
            set;
        }
        public bool Continuous
        {
            get;
            set;
        }
        public bool Collision
        {
            get;
            set;
        }
        public string For_type
        {
            get;
            private set;
        }
        public string For_object
        {
            get;
            private set;
        }
        public string Check_state
        {
            get;
            private set;
        }
        public string Check_position_state
        {
            get;
            private set;
        }
        public DHInteraction(NSDictionary dict)
        {
            // The action value is dereferenced without a null check, so the dictionary must
            // contain it. The four string keys below use ?. and come back null when they are
            // missing.
            Action = dict.ObjectForKey("action").ToString();
            Subject = dict.ObjectForKey("subject").BoolValue();
            Moving = dict.ObjectForKey("moving").BoolValue();
            Collision = dict.ObjectForKey("collision").BoolValue();
            Continuous = dict.ObjectForKey("continuous").BoolValue();
            // Placing is read from the key place, not placing.
            Placing = dict.ObjectForKey("place").BoolValue();
            For_type = dict.ObjectForKey("for_type")?.ToString();
            For_object = dict.ObjectForKey("for_object")?.ToString();
            Check_state = dict.ObjectForKey("check_state")?.ToString();
            Check_position_state = dict.ObjectForKey("check_position_state")?.ToString();
        }
        /// <summary>
        /// Builds an interaction whose dictionary holds only the action key. Its four optional
        /// strings therefore come back null.
        /// </summary>
        public static DHInteraction DummyInteraction(string action)
        {
            NSDictionary dict = new NSDictionary();
            dict["action"] = NSObject.Wrap(action);
            DHInteraction result = new DHInteraction(dict);
            return result;
        }
    }
}
