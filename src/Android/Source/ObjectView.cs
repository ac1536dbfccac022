/*
 * Presents one DHObject as a touchable view inside a playfield. The constructor sizes the frame
 * from the object, tags the view with the object's uuid, copies its rotation and sync value, and
 * turns off touch input for objects that have nothing to react with. Door objects are drawn by
 * setting an anchor, a position on the hinge edge and a skew; which hinge is used depends on a
 * string value, and the skew depends on whether the door is open. SwingToPoint instead rotates the
 * object about its bottom centre toward a touch. The background sound's volume is scaled by
 * MuteLevel.
 */
using System;

using CocosSharp;
using System.Runtime.CompilerServices;
using Box2D.Dynamics;
using Box2D.Collision;

using Nodes;
using Bags;
using Audio;
using Audio2;
using Interactive;
using Localization;

namespace BriroVia
{
	partial class ObjectView : UiView
	{
		public DHObject Object;
		AudioPlayer sound;
		AudioPlayer finishingSound;

		private bool localDrag = false;		
		public bool MPClocalDrag
		{
			get
			{
				return localDrag;
			}
			set
			{
				localDrag = value;
			}
		}

		bool isLocalTouch = false;
		public bool MPCisLocalTouch
		{
			get
			{
				return isLocalTouch;
			}
			set
			{
				isLocalTouch = value;
			}
		}

		public PlayfieldLayer RoomView //the Room - ObjectView currently displays this
		{
			get
			{
				// Starts at this view and climbs the superview chain, returning the first
				// PlayfieldLayer found, or null if none. The chain is walked again on every read.
				UiView next = this;
				while (next != null)
				{
					if (next is PlayfieldLayer)
					{
						return (PlayfieldLayer)next;
					}

					next = next.FindSuperview();
				}

				return null;
			}
		}

		private float muteLevel = 0.0f;
		bool Drawn_once = false;
		bool Anims_initialised = false;
		CCSprite Clothing;

		public float MuteLevel
		{
			get
			{
				return muteLevel;
			}
			// Divides out the old mute factor to recover the unmuted volume, then applies the new
			// factor. Example: volume 0.5 at muteLevel 0.5 gives 1.0, and a new value of 0.75
			// gives 0.25. When muteLevel is 1 the volume is 0, so the division is skipped. The new
			// level is stored only when a background sound exists.
			set
			{
				if (BackgroundSound != null)
				{
					float volume = BackgroundSound.GetVolume();

					if (volume > 0 && muteLevel < 1f)
					{
						volume /= (1f - muteLevel);
					}

					muteLevel = value;
					volume *= (1f - muteLevel);

					BackgroundSound.SetVolume(volume);
				}
			} 
		}

		bool disposed = false;
		public override CCPoint AnchorPoint {
			// Moves the content node and overlay so they stay centred while the anchor changes.
			// Example: anchor (0,0) on a 100x50 content rect gives an offset of (50,25); anchor
			// (0.5,0.5) gives (0,0).
			set
			{
				CCPoint origin = new CCPoint ((0.5f - value.X) * GetContentRect().size.Width, 
					(0.5f - value.Y) * GetContentRect().size.Height);

				if(GetContentNode() != null)
				{
					GetContentNode().Position = origin;
				}

				if(Overlaysprite != null)
				{
					Overlaysprite.Position = origin;
				}

				base.AnchorPoint = value;
			}
		}

		SoundPlayer backgroundSound;
		public SoundPlayer BackgroundSound
		{
			get { return backgroundSound; }
			private set { backgroundSound = value; }
		}

		string BackgroundSoundFile = null;

		ProfileRecord interactingWithAction;
		public ProfileRecord InteractingWithAction { get { return interactingWithAction; } set { interactingWithAction = value; } }
		/// <summary>
		/// Loads the sound named by the object's "drop" value through the enclosing PlayfieldLayer,
		/// so the view must already sit inside one.
		/// </summary>
		public void PlayDropSound()
		{
			if (Object.StringValue ("drop") != null) {
				RoomView.GetOrLoadSound (Object.StringValue ("drop"), false);
			}
		}

		string CurrentImage = null;
		string CurrentOverlayImage = null;

		string SoundFile = null;

		bool[] TransparencyData = null;

		/// <summary>
		/// Stays -1 until the constructor copies the object's sync value.
		/// </summary>
		int ObjectSyncVal = -1;

		protected ObjectView _interactingWith;

		public ObjectView InteractingWith
		{
			get { return _interactingWith; } 
			// Assignment goes through InteractingWithInteraction with no action, so it does more
			// than set _interactingWith.
			set { InteractingWithInteraction (value, null); }			
		}
 
		public DHObject GetObject()
		{
			return Object;
		}

		DHObject myObject;
		public DHObject MyObject {
			get {
				return myObject;
			}
			private set {
				myObject = value;
			}
		}

		bool forFetcher;
		public bool ForFetcher {
			get {
				return forFetcher;
			}
			private set {
				forFetcher = value;
			}
		}

		CCPoint fetcherPoint;

		public CCPoint FetcherPoint {
			get {
				return fetcherPoint;
			}
			set {
				fetcherPoint = value;
			}
		}

		float fetcherScale;
		public float FetcherScale {
			get {
				return fetcherScale;
			}
			set {
				fetcherScale = value;
			} 
		}

		ObjectView ghostView;
		public ObjectView Ghost {
			get {
				return ghostView;
			}
			set {
				ghostView = value;
			}
		}

		ObjectView ghostOwner;
		public ObjectView GhostOf {
			get {
				return ghostOwner;
			}
			set {
				ghostOwner = value;
			}
		}

		bool animating;
		public bool Animating {
			get {
				return animating;
			}
			set {
				animating = value;
			}
		}

		bool awaitingPlacing;
		public bool AwaitingPlacing {
			get {
				return awaitingPlacing;
			}
			set {
				awaitingPlacing = value;
			}
		}

		bool interactionsDisabled;
		public bool InteractionsDisabled {
			get {
				return interactionsDisabled;
			}
			set {
				interactionsDisabled = value;
			}
		}

		bool interactingWithFrameLock;
		public bool InteractingWithFrameLock {
			get {
				return interactingWithFrameLock;
			}
			set {
				interactingWithFrameLock = value;
			}
		}

		Box2D.Dynamics.b2Body b2Body;
		public b2Body B2Body {
			get {
				return b2Body;
			}
			set {
				b2Body = value;
			}
		}

		bool animationsDisabled;
		public bool AnimationsDisabled {
			get {
				return animationsDisabled;
			}
			set {
				animationsDisabled = value;
			}
		}

		Dictionaries.PropertyBag tryWearing;
		public Dictionaries.PropertyBag TryWearing {
			get {
				return tryWearing;
			}
			private set {
				tryWearing = value;
			}
		}

		/// <summary>The frame node that orders this view among its siblings.</summary>
		public Frames.FrameNode Pivot {
			get {
				return attachment;
			}
		}

		/// <summary>Whether the door is open; setting it turns the door to match.</summary>
		public bool Open {
			get {
				return Object.Open;
			}
			// Writes the state to the object first, because the door transform reads Object.Open.
			set {
				Object.Open = value;
				DoCocosDoorTransform();
			}
		}

		public void SetPosition(CCPoint point) => ApplyPosition(point);

		public void SetRotation(float angle) => SetRotationValue(angle);

		public void SetVisible(bool visible) => SetHidden(!visible);

		/// <summary>
		/// Both door calls run the same transform.
		/// </summary>
		public void ApplyDoorTransform() => DoCocosDoorTransform();

		public void ApplyLinkedDoorTransform() => DoCocosDoorTransform();

		CCSprite overlaysprite;
		public CCSprite Overlaysprite {
			get {
				return overlaysprite;
			}
			private set {
				overlaysprite = value;
			}
		}


        /// <summary>
        /// Chains to the main constructor with fetcher false and no uuid suffix.
        /// </summary>
        public ObjectView(DHObject ob) : this(ob, false, null)
            {

            }

        public ObjectView(DHObject ob, bool fetcher) : this(ob, fetcher, null)
            {


            }

		/// <summary>
		/// Works in this order: frame from the object's size, name tag, flags, rotation, then
		/// UpdateImage. UpdateImage runs before TransparencyData, TryWearing and SoundFile are set
		/// in the lines below, so at that point they still hold their initial values.
		/// </summary>
		public ObjectView(DHObject ob, bool fetcher, string uuidsuffix)
		{
			CGRect r = CGRect.Make (0f, 0f, ob.Width, ob.Height);

			SetFrameRect (r);

			// Fetcher views get no name tag, whatever the suffix.
			if(!fetcher)
			{
				if(uuidsuffix == null)
				{
					SetNameTag (ob.uuid);
				}
				else
				{
					SetNameTag (ob.uuid + ResourceStrings.DecryptResourceString(41386) + uuidsuffix);
				}
			}

			if(ExtensionMethods.MyExtensions.IsEqualToString(uuidsuffix, "_LOCAL"))
			{
				AnimationsDisabled = true;				
			}

			B2Body = null;

            CurrentImage = null;

            GhostOf = null;
            Ghost = null;

            Object = ob;

            Drawn_once = false;
            Anims_initialised = false;

            ForFetcher = fetcher;

            SetContentOnlyFlag(fetcher);

            ObjectSyncVal = ob.ObjectSyncVal;

            SetRotationValue(ob.Rotation);

            UpdateImage();

			// Touch is turned off only when the object is immovable, has no sound file, is not a
			// door, and all three named values are missing.
			if(!Object.Movable && Object.SoundFile == null && !Object.door
				&& Object.StringValue(ResourceStrings.DecryptResourceString(12830)) == null
				&& Object.StringValue(ResourceStrings.DecryptResourceString(5908)) == null
				&& Object.String(ResourceStrings.DecryptResourceString(10792)) == null)
			{
				SetUserInteractionEnabled(false);
			}

            TransparencyData = null;
            TryWearing = new Dictionaries.PropertyBag();
            SoundFile = ExtensionMethods.MyExtensions.Copy(Object.SoundFile);

            MPCisLocalTouch = true;
        }

		/// <summary>
		/// Rotates the object about its bottom centre so it points at the touch.
		/// </summary>
		public void SwingToPoint(CCPoint touch)
		{
			CCPoint ptAnchor = new CCPoint(CGRect.GetMidX(Object.Rect), CGRect.GetMinY(Object.Rect));

			double dy = touch.Y - ptAnchor.Y;
            // Replaces a zero dy with a tiny value so the division by dy below cannot be by zero.
            if (dy == 0)
                dy = 0.00001;
			
			double dx = touch.X - ptAnchor.X;

			// Gives an angle in radians measured from vertical, plus the stored original rotation.
			// Example: dx=10, dy=10 with an original rotation of 0 gives -0.785. When the touch is
			// below the anchor (dy<0), adding pi flips the result.
			double end = -System.Math.Atan(dx / dy) + Object.NumberValue("originalRotation");
			if (dy < 0)
				end += System.Math.PI;

			double currentrot = Object.NumberValue("Rotation");

			Object.NumberValue("Rotation", end);

			// Limits the change from the previous rotation to ±0.12 before storing it. In the
			// example above, a previous rotation of 0 gives -0.785, which is clamped to -0.12.
			double difference = end - currentrot;
			double max = 0.12;
			if (difference > max)
				difference = max;
			else if (difference < -max)
				difference = -max;

			Object.NumberValue(ResourceStrings.DecryptResourceString(11004), difference);

			// The view takes degrees, so -0.785 rad becomes -45.
			SetRotationValue((float)(end * 180d / System.Math.PI));

			ApplyPosition(new CCPoint(Object.Center.X, Object.Center.Y - CGRect.GetHeight(Object.Rect) / 2f));
		}

		/// <summary>
		/// Resets the anchor, then picks a hinge layout from a string value. Each branch anchors on
		/// the hinge edge and moves the position to that same edge, so the door stays in place and
		/// turns about the hinge.
		/// </summary>
		public void DoCocosDoorTransform()
		{
			AnchorPoint = new CCPoint(0f, 0f);

			float angle = (float)Object.NumberValue(ResourceStrings.DecryptResourceString(41392));
			// An unset angle of 0 falls back to 120 degrees.
			if (angle == 0f)
				angle = 120f;

			if (ExtensionMethods.MyExtensions.IsEqualToString(Object.StringValue(ResourceStrings.DecryptResourceString(10834)), ResourceStrings.DecryptResourceString(17570)))
			{
				AnchorPoint = new CCPoint(0.5f, 0f);
				ApplyPosition(new CCPoint(Object.Center.X, Object.Center.Y - Object.Height / 2f));

				if (Object.Open)
				{
					this.Camera.CenterInWorldspace = new CCPoint3(0f, -1f, 1f);
				}
			}
			else if (ExtensionMethods.MyExtensions.IsEqualToString(Object.StringValue(ResourceStrings.DecryptResourceString(10834)), ResourceStrings.DecryptResourceString(13334)))
			{
				float skew = angle - 90f;
				// Changes the skew with the horizontal screen position, taken modulo 1024.
				// Example: at X=512 the factor is 1, so skew = 30*sin(120°) ≈ 26 and the angle is
				// about 116; at X=912 the factor is 0, so the angle is 90.
				skew *= 1f - ((int)Object.Center.X % 1024 - 512) / 400f;
				skew *= (float)System.Math.Sin(angle * System.Math.PI / 180d);
				angle = 90f + skew;

				AnchorPoint = new CCPoint(1f, 0.5f);
				ApplyPosition(new CCPoint(Object.Center.X + Object.Width / 2f, Object.Center.Y));

				if (Object.Open)
					SetSkewX(-angle);
				else
					SetSkewX(0f);
			}
			else if (ExtensionMethods.MyExtensions.IsEqualToString(Object.StringValue(ResourceStrings.DecryptResourceString(10834)), ResourceStrings.DecryptResourceString(10848)))
			{
				AnchorPoint = new CCPoint(0.5f, 1f);
				ApplyPosition(new CCPoint(Object.Center.X, Object.Center.Y + Object.Height / 2f));

				if (Object.Open)
					SetSkewY(angle);
				else
					SetSkewY(0f);
			}
			else
			{
				// This branch ignores the stored angle and always uses 120.
				angle = 120f;

				float skew = angle - 90f;
				// Unlike the branch above, X is not wrapped here, so at X=912 the factor is 2 and
				// the angle is about 142.
				skew *= 1f + (Object.Center.X - 512f) / 400f;
				skew *= (float)System.Math.Sin(angle * System.Math.PI / 180d);
				angle = 90f + skew;

				AnchorPoint = new CCPoint(0f, 0.5f);
				ApplyPosition(new CCPoint(Object.Center.X - Object.Width / 2f, Object.Center.Y));

				if (Object.Open)
					SetSkewX(angle);
				else
					SetSkewX(0f);
			}
		}

        public void PutDown()
            {
            // Places the object at a minimum z of zero.
            PutDownAtMinZ(0f);
            }

        
    }
}
