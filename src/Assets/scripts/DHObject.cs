/*
 * Holds the state of one game object placed in a room: its position and size, depth, hold and
 * surface links, open, moving and state flags, and bags of values. The Moving, Open, Center,
 * OverFetcher and State setters call StoreState before writing the new value. All of them except
 * Moving then call EventRelay.NotifyObjectAdded with the object, so a snapshot of the old state
 * comes first and listeners hear of the change afterward. Moving, Open, Center and State skip both
 * calls when the value is unchanged. Objects form holder chains through held_by, and Z and
 * HitPriority walk these chains to take depth and hit rank from the holders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CocosSharp;
using Collections2;
using Dictionaries;
using ExtensionMethods;
using Game.Rooms;
using GameItems;
using GameObjects;
using GeometryModels;
using Interactive;
using Microsoft.AppCenter.Analytics;
using Movement;
using Notifications;
using Serilog;
using Xamarin.Essentials;

namespace BriroVia {
    /// <summary>
    /// A persistent object of the brirovia project
    /// </summary>
    internal partial class DHObject : ValueFactory {
        protected Room2 _room;
        
        public Room2 Room {
            get => _room;
            // Only the first non-null room assigned while originalRoomId is still zero is
            // recorded, and what is recorded is that room's Speed value. Later assignments,
            // including null, change _room but leave originalRoomId alone. If the first room's
            // Speed is 0, the next non-null room assigned is recorded instead.
            set {
                _room = value;
                if (originalRoomId == 0 && value != null) {
                    originalRoomId = value.Speed;
                }
            }
        }

        protected int originalRoomX;

        protected int originalRoomY;


        protected bool movable;
        protected bool surface;
        protected bool stackable;

        protected PropertyBag values;

        protected PropertyBag startValues;
        
        protected string name;

        protected bool holdable;

        protected PropertyBag types;

        protected string soundFile;

        protected List<ProfileRecord> interactions;

        /// <summary>
        /// The name of the animation to be used.
        /// </summary>
        public string animation_name;

        protected string imageFile;

        /// <summary>
        /// x component of the direction vector of the object while moving
        /// </summary>
        protected float vector_x;

        /// <summary>
        /// y component of the direction vector of the object while moving
        /// </summary>
        protected float vector_y;

        protected float vector_squared;

        /// <summary>
        /// The z (depth) position of the object.
        /// </summary>
        protected float z;

        protected float theta;

        protected DateTime? MPCtime;

        protected CGRect rect;

        protected CCPoint center;

        protected float ground_position;

        protected CCPoint originalCenter;

        protected List<ObjectList> positionTrail;

        protected bool positionTrailFlag;

        protected double positionTrailSpeed;

        protected MovingVector positionTrailVector;

        protected float width;

        protected float height;

        protected PropertyBag holding;

        protected IDictionary<string, RectObject> parts;
        protected IDictionary<string, RectObject> defaultparts;
        protected bool moving;

        /// <summary>
        /// Whether this object is currently inside a fetcher.
        /// </summary>
        protected bool overFetcher;

        protected bool initialisingFlag;

        public int Tempid;
        public int Oid;
        public int Copyofid;
        /// <summary>
        /// Zero means nothing has been recorded yet; within this code only the Room setter writes
        /// it.
        /// </summary>
        private int originalRoomId;

        private PropertyBag lastStateValues;

        public PropertyBag LastStateDictionary {
            get => lastStateValues;
            private set => lastStateValues = value;
        }

        public HashSet<string> DirtyValues { get; private set; }
        public HashSet<string> DirtyValuesSave { get; private set; }

        private bool isNewObject;

        public bool newObject {
            get => isNewObject;
            set => isNewObject = value;
        }
        protected string _initHeldByUid;
        protected string _initHeldWhere;
        protected CCPoint _initHeldPos;

        private static object debugdoodah;

        private string uuidValue;

        public string uuid {
            get => uuidValue;
            set => uuidValue = value;
        }

        /// <summary>
        /// Reads the value under the key animator_method through StringValue on every access rather
        /// than caching it.
        /// </summary>
        public string Animator_method => StringValue("animator_method");

        public PropertyBag GetStartValues() {
            // Returns the result of calling Copy on startValues, not the startValues field itself.
            return startValues.Copy();
        }

        private SpriteCache imageResource;

        public SpriteCache Image {
            get => imageResource;
            private set => imageResource = value;
        }

        protected Dictionary<string, object> tempvalues;

        public bool Movable => movable;
        public bool Surface => surface;
        public bool Stackable => stackable;

        private float hitPriority;

        private string position_state;
        private string drop_position_state;

        private string state;

        private bool hidden;
        private DHObject onSurface;
        private float bottomY;
        private float topY;
        private string uid;
        private bool hat;
        private bool glasses;
        private float rotation;
        private PropertyBag wearing;
        private bool needsFetcherUpdate;
        private bool _destroyed;
        private int objectSyncValue;
        private string pendingLabel;

        public bool Moving {
            get => moving;
            set {
                // Assigning the current value returns early, so no snapshot is stored. Unlike Open
                // and Center, a real change here raises no EventRelay notification.
                if (moving == value) {
                    return;
                }

                StoreState();
                moving = value;
            }
        }

        private DHObject heldBy;

        public DHObject held_by {
            get => heldBy;
            set => heldBy = value;
        }

        /// <summary>
        /// Held_by and held_by both read and write the single heldBy field, so a holder set through
        /// either one is seen by Z and HitPriority.
        /// </summary>
        public DHObject Held_by {
            get => held_by;
            set => held_by = value;
        }

        /// <summary>
        /// Whether this object is open.
        /// </summary>
        public bool Open {
            get => open;
            set {
                // An unchanged value returns before StoreState, which avoids a redundant snapshot
                // and notification. StoreState runs before open is assigned, so the snapshot holds
                // the old value.
                if (value == open) {
                    return;
                }

                StoreState();
                open = value;
                EventRelay.NotifyObjectAdded(this);
            }
        }

        public bool changed;
        public bool door;
        public bool open;

        public CGRect Rect => rect;

        /// <summary>
        /// Gets the Z position of this object. If held, this is identical to that of its holder. 
        /// </summary>
        public float Z {
            get {
                // When the object is held, its own z is ignored: the loop climbs to the outermost
                // holder, whose z_hold value is used if nonzero and its z otherwise. Example: an
                // item held by a hand held by a unit with z_hold 0 and z 5 reports 5; with z_hold
                // 7 it reports 7. The setter still writes this object's own z, which is returned
                // again once held_by is null.
                var objd = held_by;
                if (objd == null) {
                    return z;
                }

                while (objd.held_by != null) {
                    objd = objd.held_by;
                }

                return objd.NumberValue("z_hold") == 0 ? objd.z : (float)objd.NumberValue("z_hold");
            }
            set => z = value;
        }

        /// <summary>
        /// Depth is another name for Z, so it follows the holder chain in the same way.
        /// </summary>
        public float Depth { get => Z; set => Z = value; }

        public float HitPriority {
            get {
                if (held_by == null) {
                    return hitPriority;
                }

                // a counts this object plus each holder above it, so n holders add n+1 to
                // hitPriority. Example: an item held directly by an unheld unit returns
                // hitPriority + 2, and held by a hand held by a unit it returns hitPriority + 3.
                // With equal base values, a held item therefore scores above its holders.
                var a = 1;

                DHObject b = held_by;
                while (b != null) {
                    a++;
                    b = b.held_by;
                }

                return hitPriority + a;
            }
            set => hitPriority = value;
        }

        /// <summary>
        /// Whether this object should be hidden.
        /// </summary>
        public bool Hidden {
            get => hidden;
            set => hidden = value;
        }

        public DHObject OnSurface {
            get => onSurface;
            set => onSurface = value;
        }

        public float BottomY {
            get => bottomY;
            private set => bottomY = value;
        }

        public float TopY {
            get => topY;
            private set => topY = value;
        }

        public string SoundFile => soundFile;

        public string ImageFile => imageFile;

        public CCPoint Center {
            get => center;
            set {
                // An unchanged center returns early. Otherwise rect is rebuilt around the new
                // center from the width and height held at that moment. Example: center (10,20)
                // with width 4 and height 6 gives a rect at (8,17) sized 4 by 6, so BottomY is 23
                // and TopY is 17. BottomY takes the larger y.
                if (value.Equals(center)) {
                    return;
                }

                StoreState();
                center = value;
                rect = CGRect.Make(center.X - width / 2, center.Y - height / 2, width, height);
                BottomY = CGRect.GetMaxY(rect);
                TopY = CGRect.GetMinY(rect);
                EventRelay.NotifyObjectAdded(this);
            }
        }

        public float Width => width;

        public float Height => height;

        public string Name => name;

        public string Uid {
            get => uid;
            private set => uid = value;
        }

        public List<ProfileRecord> Interactions => interactions;
        public bool Holdable => holdable;

        /// <summary>
        /// Gets what the object is holding.
        /// </summary>
        public PropertyBag Holding => holding;

        public bool Hat {
            get => hat;
            private set => hat = value;
        }

        public bool Glasses {
            get => glasses;
            private set => glasses = value;
        }

        /// <summary>
        /// Whether this object is currently inside a fetcher.
        /// </summary>
        public bool OverFetcher {
            get => overFetcher;
            set {
                // There is no equality check, so every assignment stores a snapshot and notifies,
                // even when the value does not change. For an object of type unit, the object that
                // GetObjectOn returns for headtop receives the same value through this setter.
                // That object also snapshots and notifies, and the change cascades further if it
                // is a unit too.
                StoreState();
                overFetcher = value;

                if (IsType("unit")) {
                    DHObject a = GetObjectOn("headtop");
                    if (a != null) {
                        a.OverFetcher = value;
                    }
                }

                EventRelay.NotifyObjectAdded(this);
            }
        }

        public float Vector_x {
            get => vector_x;
            set => vector_x = value;
        }

        public float Vector_y {
            get => vector_y;
            set => vector_y = value;
        }

        public float Rotation {
            get => rotation;
            set => rotation = value;
        }

        public float Vector_squared {
            // Computed from the current components on each read; for example, a vector of (3,4)
            // gives 25.
            get => vector_x * vector_x + vector_y * vector_y;
            set => vector_squared = value;
        }

        public PropertyBag Wearing {
            get => wearing;
            private set => wearing = value;
        }

        public bool NeedsFetcherUpdate {
            get => needsFetcherUpdate;
            set => needsFetcherUpdate = value;
        }

        public string State {
            get => state;
            set {
                // IsEqualToString compares the incoming value with the current State. A match
                // returns before StoreState, so no snapshot or notification happens.
                if (ExtensionMethods.MyExtensions.IsEqualToString(value, State)) {
                    return;
                }

                StoreState();
                state = value.Copy();
                EventRelay.NotifyObjectAdded(this);
            }
        }
    }
}
