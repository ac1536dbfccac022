// Stand-in for CocosSharp 1.6: touch events (CCTouch, CCEvent, CCEventListener, CCEventListenerTouchAllAtOnce).
// Listeners are registered for a node and hear touches while that node is in the running scene.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCEvent
    {
        internal CCEvent()
        {
        }
    }

    // One finger, the same object from began to ended. Locations are world points (see Stubs.Hosting.Engine).
    public class CCTouch
    {
        internal CCTouch(int id, CCPoint location)
        {
            Id = id;
            LocationOnScreen = location;
            PreviousLocationOnScreen = location;
        }

        internal int Id { get; private set; }

        public CCPoint LocationOnScreen { get; private set; }

        public CCPoint PreviousLocationOnScreen { get; private set; }

        public CCPoint Location
        {
            get { return LocationOnScreen; }
        }

        public CCPoint PreviousLocation
        {
            get { return PreviousLocationOnScreen; }
        }

        internal void MoveTo(CCPoint location)
        {
            PreviousLocationOnScreen = LocationOnScreen;
            LocationOnScreen = location;
        }
    }

    public abstract class CCEventListener
    {
        static readonly List<KeyValuePair<CCEventListener, CCNode>> registered = new List<KeyValuePair<CCEventListener, CCNode>>();

        internal static void Register(CCEventListener listener, CCNode node)
        {
            lock (registered)
            {
                registered.Add(new KeyValuePair<CCEventListener, CCNode>(listener, node));
            }
        }

        internal static void RemoveListenersOf(CCNode node)
        {
            lock (registered)
            {
                registered.RemoveAll(entry => entry.Value == node);
            }
        }

        // The listeners with the node each was registered for.
        internal static List<KeyValuePair<CCEventListener, CCNode>> Registered()
        {
            lock (registered)
            {
                return new List<KeyValuePair<CCEventListener, CCNode>>(registered);
            }
        }
    }

    public class CCEventListenerTouchAllAtOnce : CCEventListener
    {
        public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesMoved { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }
        public Action<List<CCTouch>, CCEvent> OnTouchesCancelled { get; set; }
    }
}
