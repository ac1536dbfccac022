/*
 * Runs a frame-driven particle system. ParticleEmitter owns a child container of ParticleView
 * sprites and advances each one every frame. A particle that leaves the emitter's content rect is
 * either removed or recycled back to the emit point, and new particles spawn at a configured rate
 * up to a cap. StartAtParticle only configures the emitter and Start schedules the update. Stop
 * only halts spawning, so live particles play out and the update unschedules itself once none
 * remain. Hold and Resume remember whether the emitter was running, and while particles exist an
 * ancestor ObjectView's background sound plays at a volume that follows the live count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using Nodes;
using Bags;
using Sprites;
using Randomness;

namespace BriroVia
{
	class ParticleEmitter : UiView
	{ 
		protected int max_particles;

		/// <summary>
		/// Particles to spawn per frame; a fractional part carries over between frames through
		/// rate_counter.
		/// </summary>
		protected float rate;
		protected float rate_counter;

		/// <summary>
		/// Scratch list of particles to remove, filled and cleared within one update so children
		/// are not removed while being enumerated.
		/// </summary>
		protected List<ParticleView> particles;

		/// <summary>
		/// Starts true, so nothing spawns until Start is called.
		/// </summary>
		protected bool stop;

		protected string Sound;

		/// <summary>
		/// Must have a (CCPoint, ParticleEmitter) constructor for Activator.CreateInstance; escaped
		/// particles of any other type are discarded.
		/// </summary>
		protected Type ParticleClass;

		/// <summary>
		/// -1 when not held; otherwise 0 or 1 records whether the emitter was stopped or running
		/// when Hold was called.
		/// </summary>
		protected int Resumestate;

		protected ObjectView parentObjectView;


		public int Max_particles {
			get {
				return max_particles;
			}
			set {
				max_particles = value;
			}
		}

		public ObjectView ParentObjectView {
			get {
				return parentObjectView;
			}
			set {
				parentObjectView = value;
			}
		}

		public readonly CCNode spriteBatchNode;
		private CCPoint point;

		public CCPoint Point {
			get { 
				return point;
			}
			private set {
				point = value;
			}
		}

		public CGRect Bounds => GetContentRect();

		public ParticleEmitter (CGRect frame) : base(frame)
		{
			ParentObjectView = null;
            max_particles = 0;
            rate = 0;
            rate_counter = 0;
            stop = true;
            Resumestate = -1;
            spriteBatchNode = new CCNode();
            AddChildNode (spriteBatchNode);
            // Moves the container's origin by minus half the emitter's width and height.
            spriteBatchNode.Position = new CCPoint(-GetContentRect().Size.Width / 2F, -GetContentRect().Size.Height / 2F);
            spriteBatchNode.IsOpacityCascaded = true;
            this.IsOpacityCascaded = true;

            particles = new List<ParticleView>();
		}

		private void MPCinit ()
		{
		}

		public void StartAtParticle (CCPoint start, Type particle, int max, float maxrate, string soundfile)
		{
			StartAtParticle(start, particle, max, maxrate, soundfile, null);
		}

		public void StartAtParticle (CCPoint start, Type particle, int max, float maxrate) => StartAtParticle(start, particle, max, maxrate, null);

		/// <summary>
		/// A null parent or sound keeps the previous value; nothing spawns until Start.
		/// </summary>
		public void StartAtParticle (CCPoint start, Type particle, int max, float maxrate, string soundfile, ObjectView parent)
		{
			if (parent != null)
			{
				if (parent != this.parentObjectView) {
				this.parentObjectView = parent;
				}
			}

			max_particles = max;

			rate = maxrate;

			rate_counter = 0;

			ParticleClass = particle;

			Point = start;

				if (soundfile != null) {
				Sound = soundfile;
				}
		}

		/// <summary>
		/// Live particles pick up a new point only when they Reset.
		/// </summary>
		public void Source (CCPoint newpoint)
		{
			if ((this.Point.Equals (newpoint)))
				return;

			Point = newpoint;
		}

		public void Stop ()
		{
			if (stop)
				return;
			stop = true;
		}

		public void Start ()
		{
			// During a Hold, Start only marks the emitter to run again on Resume.
			if (Resumestate > -1) {
				Resumestate = 1;
				return;
			}
			if (stop) {
				stop = false;
				rate_counter = 0;
				Schedule (UpdateParticles);
			}
		}

		public void Hold ()
		{
			// Only the first Hold records the prior state; repeated Holds keep it.
			if (Resumestate == -1)
				Resumestate = stop ? 0 : 1;
			Stop ();
		}

		public void Resume ()
		{
			if (Resumestate == 1) {
				Resumestate = -1;
				Start ();
			}
			Resumestate = -1;
		}

		public bool Stopped ()
		{
			return stop;
		}

		public void JumpFrames (int frames)
		{
			// UpdateParticles ignores its timer, so each call advances exactly one frame.
			for (int i = 0; i < frames; i++) {
				this.UpdateParticles (0);
			}
		}

		public void UpdateParticles (float timer)
		{
			if (parentObjectView == null)
			{
				if (GetSuperview() is ObjectView)
					parentObjectView = (ObjectView)GetSuperview();
			}

			if (parentObjectView != null)
			{
				PlayfieldLayer roomView = parentObjectView.RoomView;
				// While the room is inactive, the whole frame is skipped. The parent is dropped
				// only when the room is gone or its model is no longer in the current handler, and
				// the null test comes first so Model is never read on a null room.
				if (roomView == null || !roomView.IsActive)
				{
					if (roomView == null || !ResourceCache.GetCurrentHandler().Contains(roomView.Model))
						parentObjectView = null;
					return;
				}
			}

			if (spriteBatchNode.Children != null)
			foreach (ParticleView n in spriteBatchNode.Children)
			{
				n.Update();
				if (CGRect.ContainsPoint(GetContentRect(), n.Position))
					continue;
				// An escaped particle is removed if the cap is exceeded, the emitter is stopped,
				// or ParticleClass has changed since it was created; otherwise it is recycled.
				if (spriteBatchNode.Children.Count > max_particles || stop || n.GetType() != ParticleClass) {
					particles.Add(n);
				} else {
					n.Reset ();
				}
			}

			foreach (ParticleView n in particles)
			n.RemoveFromParent(true);
			particles.Clear();

				// Example: at a rate of 2.5, the counter goes 2.5, 1.5, 0.5 and ends at -0.5,
				// giving 3 passes; the next frame starts at 2.0 and gives 2 passes. Each pass
				// decrements the counter whether or not it spawns.
				rate_counter += rate;
				while (rate_counter > 0)
				{
					if (spriteBatchNode.ChildrenCount < max_particles)
					if (!stop)
					{

							ParticleView n = (ParticleView)Activator.CreateInstance(ParticleClass, Point, this);
							
                            spriteBatchNode.AddChild(n, 0);
                            n.Reset();

					}
					rate_counter--;
				}

			UiView njk = this;
			while (njk != null && !(njk is ObjectView))
				njk = njk.FindSuperview();
			ObjectView objectView = (ObjectView)njk;

			// Once empty, the update unschedules itself, and Start reschedules only if stop is
			// true.
			if (spriteBatchNode.ChildrenCount == 0)
			{
				Unschedule(UpdateParticles);
				if (objectView != null && objectView.BackgroundSound != null)
				{
					objectView.StopBackgroundSound();
				}
				return;
			}

			if (objectView == null)
				return;

			if (objectView.BackgroundSound == null && Sound != null)
			{
				objectView.PlayBackgroundSound(Sound);
			}

			if (Sound != null)
			{
				objectView.BackgroundSound.Play();
				// For example, 30 live particles out of a cap of 60 gives a volume of 0.5; the
				// setter is skipped when the volume is unchanged.
				float volume = 1F * spriteBatchNode.ChildrenCount / max_particles;
				if (volume != objectView.BackgroundSound.GetVolume())
				{
					objectView.BackgroundSound.SetVolume(volume);
				}
			}
		}

		public override void RemoveFromSuperview()
		{
			// Unschedules first so no update runs on a detached emitter.
			Unschedule(UpdateParticles);
		    base.RemoveFromSuperview();
		}

		/// <summary>
		/// Returns the nearest PlayfieldLayer, starting from this view and walking up through
		/// GetSuperview, or null if there is none.
		/// </summary>
		public PlayfieldLayer RoomView()
		{
		UiView njxc = this;
		while (njxc != null) {
			if (njxc is PlayfieldLayer)
				return (PlayfieldLayer)njxc;
			njxc = njxc.GetSuperview();
		}
		return null;
		}

		public void Freeze()
		{
			// Hold sets stop, so a later Resume of a running emitter lets Start reschedule the
			// update.
			Hold ();
			Unschedule (UpdateParticles);
		}
	}

	/// <summary>
	/// Sprite moved by its own velocity each frame; Reset re-seeds the velocity and returns the
	/// sprite to the emit point.
	/// </summary>
	class ParticleView : RotatedSprite
	{
		public float Vector_x
		{
			get { return vector_x; }
			set { vector_x = value; }
		}

		public float Vector_y
		{
			get { return vector_y; }
			set { vector_y = value; }
		}
		protected float vector_x, vector_y;
		protected CCPoint start;

		public ParticleEmitter Emitter
		{
			get { return emitter; }
			set { emitter = value; }
		}
		protected ParticleEmitter emitter;

		public float Alpha
		{
			get
			{
				return base.Opacity / 255F;
			}
			set
			{
				if ((double)value > 1)
				{
					value = 1;
				}
				else if (value < 0)
				{
					value = 0;
				}
				// For example, 0.5 becomes opacity 127.
				base.Opacity = (byte)(value * 255F);
			}
		}

		public int ZPosition
		{
			get { return base.ZOrder; }
			set { base.ZOrder = value; }
		}

		public CGRect Bounds
		{
			get
			{
				return new CGRect(0, 0, base.ContentSize.Width, base.ContentSize.Height);
			}
			set
			{
				base.ContentSize = new CCSize(value.Size.Width, value.Size.Height);
			}

		}

		public object Contents
		{
			get { return this; }
			// Only the sprite frame is copied from the given CCSprite, while the getter returns
			// this sprite.
			set { base.SpriteFrame = ((CCSprite)value).SpriteFrame; }
		}

		public CCNode Superlayer
		{
			get { return base.Parent; }
		}

	

		public ParticleView(CCPoint point, ParticleEmitter parent, string file) : base(file, (CCRect?)null)
		{
			start = point;
			Emitter = parent;
			
			// For a non-negative random value this is 0.2 to 1.1875 before clamping, so the upper
			// part of the range gives full opacity.
			Alpha = ((AppUtilities.NextRandomNumber() % 80 / 80F) + 0.2F);
			this.IsOpacityCascaded = true;
			IsAntialiased = true;
			FlipY = true;
			// Reset is virtual, so a subclass override runs here before the subclass constructor
			// body.
			Reset();
		}

		public ParticleView(CCPoint point, ParticleEmitter parent) : this(point, parent, "particle_star.png")
		{
			
		}

		public virtual void Reset ()
		{
			// Integer division gives a horizontal speed of 10 to 24 and a vertical speed of 4 to
			// 7.
			Vector_x = (AppUtilities.NextRandomNumber() % 30 / 2) + 10;
			Vector_y = (AppUtilities.NextRandomNumber() % 4 + 4);

			if (ResourceCache.GetDefaultCount() > 0)
			{
				Bounds = new CGRect(0, 0, 15, 15);
			}
			if (emitter is null)
    		this.Position = start;
			else
    		this.Position = emitter.Point;
			Update();
		}

		public virtual void Update ()
		{
			vector_x *= 0.9F;

			// The random term uses integer division and is always 0, so vector_y grows by exactly
			// 1 per frame.
			vector_y += 1 + AppUtilities.NextRandomNumber() % 4 / 8;
			// Size follows vertical speed; for example, a speed of 5 gives a 9 by 9 sprite.
			this.Bounds = new CGRect(0, 0, Math.Abs(vector_y) + 4, Math.Abs(vector_y) + 4);
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
			
		}
	}
}
