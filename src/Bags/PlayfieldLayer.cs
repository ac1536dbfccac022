/*
 * Presents a room model as a layer of object views, keeping one view per model object, ordering
 * views by depth and driving a Box2D world for objects flagged as physical. UpdateObjectViews runs
 * on first draw and again whenever layout is marked dirty. It creates views for objects that have
 * none and restacks the existing top-level views by Z. Name, depth and interaction lookups are
 * lazily built caches that go back to null whenever views are added. Sounds are cached by name,
 * and StepPhysics maps body positions back to views at 90 points per metre with Y flipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Animation;
using Audio;
using Audio2;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using CocosSharp;
using Collisions;
using ExtensionMethods;
using Game.Rooms;
using GameObjects;
using Localization;
using Music;
using Nodes;
using BriroVia;
using Randomness;
using Sprites;

namespace Bags
{
	internal class PlayfieldLayer : UiView, IDisposable
	{
		/// <summary>
		/// Sprite cache made from the room title in DrawRect; it stays null until then.
		/// </summary>
		protected SpriteCache CachedNode;
		protected Room2 model;
		protected bool isPaused;
		/// <summary>
		/// Players keyed by sound name, filled lazily by LoadSound; entries leave only when Dispose
		/// clears the dictionary.
		/// </summary>
		protected Dictionary<string, AudioPlayer> SoundEffects;
		/// <summary>
		/// The player started by CreateAnimator; FadeVolume scales it and ReleaseAnimator stops,
		/// releases and clears it.
		/// </summary>
		protected SoundPlayer CurrentAnimator;
		protected bool Active;
		/// <summary>
		/// The last level given to FadeVolume, kept so the next call can undo that attenuation
		/// before applying the new one.
		/// </summary>
		protected double MuteAmount;
		/// <summary>
		/// Set by MarkLayoutDirty and consumed by LayoutSubviews, so a rebuild happens at most once
		/// per layout pass.
		/// </summary>
		protected bool NeedsLayout2;
		/// <summary>
		/// Name index built on demand by GetViewByName; null means it must be rebuilt.
		/// AddChildView, ClearViewCache and UpdateObjectViews (when it adds views) reset it.
		/// </summary>
		protected Dictionary<string, ObjectView> ViewsByName;
		/// <summary>
		/// Front-to-back list built by GetInteractiveViews; ClearAllCaches resets it.
		/// </summary>
		protected CCRawList<ObjectView> InteractiveViewsCache;
		/// <summary>
		/// Views polled by ProcessInteractions; RegisterSelected keeps it free of duplicates.
		/// </summary>
		protected CCRawList<ObjectView> SelectedViews;
		/// <summary>
		/// Views whose object carries a given flag, gathered on first use by GetDepthAtPoint.
		/// </summary>
		protected List<ObjectView> OverlappingViews;
		/// <summary>
		/// Created with its boundary walls in the constructor; bodies link to views through
		/// userData.
		/// </summary>
		protected b2World PhysicsWorld;
		protected b2ContactListener ContactListener;
		private bool disposed;
		private double zoomLevel;

		public double ZoomLevel
		{
			get { return zoomLevel; }
			set { zoomLevel = value; }
		}

		public Room2 Model
		{
			get { return model; }
		}

		public Room2 GetRoom() => Model;
		public Room2 GetScene() => Model;
		public Room2 GetFrame() => Model;
		public Room2 GetGroups() => Model;
		public Room2 GetObjectIndex() => Model;
		public Room2 GetObjectStore() => Model;
		public Room2 Player() => Model;
		public Room2 GetModel() => Model;

		public bool IsPaused
		{
			get { return isPaused; }
			set { isPaused = value; }
		}

		public bool IsActive
		{
			get { return Active; }
		}

		/// <summary>
		/// InitPhysics runs here, so the physics walls are sized from the content rect as it is at
		/// construction time.
		/// </summary>
		public PlayfieldLayer(CGRect frame) : base(frame)
		{
			CachedNode = null;
			SoundEffects = new Dictionary<string, AudioPlayer>();
			Active = false;
			ZoomLevel = 0d;
			ViewsByName = null;
			InteractiveViewsCache = null;
			OverlappingViews = null;
			InitPhysics();
			SelectedViews = new CCRawList<ObjectView>(false);
		}

		public void SetModel(Room2 room)
		{
			model = room;
			MarkNeedsLayout();
		}

		/// <summary>
		/// Requires a model set through SetModel, since model is dereferenced with no null check.
		/// The content sprite is centred, flipped vertically and sized to the room's width and
		/// height before the object views are built over it.
		/// </summary>
		public override void DrawRect(CGRect rect)
		{
			CachedNode = SpriteCache.Create(model.GetTitle());
			SetContentNode(new RotatedSprite(model.GetTitle(), default(CCRect?)));
			GetContentNode().AnchorPoint = new CCPoint(0.5f, 0.5f);
			GetContentNode().ContentSize = new CCSize(model.GetWidth(), model.GetHeight());
			GetContentNode().FlipY = true;
			AddChildNode(GetContentNode());
			model.AlwaysShowAll = true;
			UpdateObjectViews();
			model.AlwaysShowAll = false;
		}

		/// <summary>
		/// Walks the direct subviews in order and skips hidden views, non-object views and views
		/// with AnimationsDisabled. It returns the first view whose Object is obj, or else the
		/// first match that a subview's own FindObjectView finds in its subtree. It returns null
		/// when nothing matches.
		/// </summary>
		public ObjectView FindViewForObject(DHObject obj)
		{
			foreach (UiView child in GetSubviewList())
			{
				if (child.GetHidden() || !(child is ObjectView))
					continue;

				ObjectView view = (ObjectView)child;
				if (view.AnimationsDisabled)
					continue;

				if (view.Object == obj)
					return view;

				ObjectView found = view.FindObjectView(obj);
				if (found != null)
					return found;
			}
			return null;
		}

		public ObjectView FindObjectView(DHObject obj) => FindViewForObject(obj);
		public ObjectView GetObjectView(DHObject obj) => FindViewForObject(obj);
		public ObjectView FindObject(DHObject obj) => FindViewForObject(obj);
		public ObjectView ViewForObject(DHObject obj) => FindViewForObject(obj);
		public ObjectView ViewFor(DHObject obj) => FindViewForObject(obj);
		public ObjectView ObjectViewForDHObject(DHObject obj) => FindViewForObject(obj);
		public ObjectView ObjectViewWithObject(DHObject obj) => FindViewForObject(obj);
		public ObjectView GetViewFor(DHObject obj) => FindViewForObject(obj);
		public ObjectView ImageView(DHObject obj) => FindViewForObject(obj);
		public ObjectView AudioForObject(DHObject obj) => FindViewForObject(obj);
		public ObjectView ViewOfObject(DHObject obj) => FindViewForObject(obj);

		/// <summary>
		/// A null name gives null. On first use the index is filled from all descendants; when two
		/// views share a name, the later one overwrites the earlier. Views added after the build
		/// are missed until the cache is cleared, which AddChildView does.
		/// </summary>
		public ObjectView GetViewByName(string name)
		{
			if (name == null)
				return null;

			if (ViewsByName == null)
			{
				ViewsByName = new Dictionary<string, ObjectView>();
				foreach (UiView child in CollectDescendants())
				{
					if (!(child is ObjectView))
						continue;

					ObjectView view = (ObjectView)child;
					if (!view.AnimationsDisabled)
						ViewsByName[view.Object.Name] = view;
				}
			}

			ObjectView result = null;
			ViewsByName.TryGetValue(name, out result);
			return result;
		}

		public ObjectView FindObjectView(string name) => GetViewByName(name);
		public ObjectView GetObjectView(string name) => GetViewByName(name);
		public ObjectView getObjectView(string name) => GetViewByName(name);
		public ObjectView FindObject(string name) => GetViewByName(name);
		public ObjectView FindView(string name) => GetViewByName(name);
		public ObjectView Find_View(string name) => GetViewByName(name);
		/// <summary>The view of that name, shown at once when asked to.</summary>
		public ObjectView Find_View(string name, bool show)
		{
			ObjectView view = GetViewByName(name);
			if (show && view != null)
				view.SetOpacityValue(1f);
			return view;
		}
		public ObjectView FindViewByName(string name) => GetViewByName(name);
		public ObjectView FindObjectViewByTag(string name) => GetViewByName(name);
		public ObjectView NodeByName(string name) => GetViewByName(name);
		public ObjectView GetChildByName(string name) => GetViewByName(name);
		public ObjectView GetFoundView(string name) => GetViewByName(name);
		public ObjectView GetViewControllerByKey(string name) => GetViewByName(name);
		public ObjectView GetObject(string name) => GetViewByName(name);
		public ObjectView GetObjectViewById(string name) => GetViewByName(name);
		public ObjectView GetLevel(string name) => GetViewByName(name);
		public ObjectView ObjView(string name) => GetViewByName(name);
		public ObjectView Subview(string name) => GetViewByName(name);
		public ObjectView ViewWithTitle(string name) => GetViewByName(name);
		public ObjectView CreateImageView(string name) => GetViewByName(name);
		public ObjectView CreateNewObject(string name) => GetViewByName(name);
		public ObjectView tryGetSecond(string name) => GetViewByName(name);
		public ObjectView ViewNamed(string name) => GetViewByName(name);

		/// <summary>
		/// Unlike GetViewByName, this checks only direct subviews, skips no disabled views and
		/// caches nothing.
		/// </summary>
		public ObjectView FindFirstViewNamed(string name)
		{
			foreach (UiView child in GetSubviewList())
			{
				if (child is ObjectView && ((ObjectView)child).Object.Name.IsEqualToString(name))
					return (ObjectView)child;
			}
			return null;
		}

		public ObjectView getFirstObject(string name) => FindFirstViewNamed(name);

		/// <summary>
		/// The flag is cleared even when no rebuild was due.
		/// </summary>
		public override void LayoutSubviews()
		{
			if (NeedsLayout2)
				UpdateObjectViews();
			NeedsLayout2 = false;
		}

		public void MarkLayoutDirty()
		{
			NeedsLayout2 = true;
			MarkNeedsDisplay();
		}

		/// <summary>
		/// Starts from every model object and strikes out each one that already has a view anywhere
		/// in the tree; the objects left over get new views below.
		/// </summary>
		public void UpdateObjectViews()
		{
			List<DHObject> remaining = new List<DHObject>(model.GetAllObjects());
			bool wasEmpty = GetSubviewList().Count == 0;

			foreach (UiView child in GetDescendants())
			{
				if (!(child is ObjectView))
					continue;

				ObjectView view = (ObjectView)child;
				DHObject obj = view.Object;
				remaining.Remove(obj);

				// A view deferred while its object was hidden is placed once the object becomes
				// visible.
				if (view.AwaitingPlacing && !obj.Hidden)
				{
					view.AwaitingPlacing = false;
					if (obj.Animator_method == null || obj.BoolValue(ResourceStrings.DecryptResourceString(8174)))
					{
						if (obj.Movable)
						{
							obj.PlaceAtMinz(obj.Center, obj.Z);
							view.UpdatePosition();
						}
					}
				}

				// Moving objects keep their current layer until they stop.
				if (obj.Moving)
					continue;

				// Only top-level views are restacked; nested views keep their layers inside their
				// parent.
				if (!(view.FindSuperview() is PlayfieldLayer))
					continue;

				// Layer is Z times 200 plus a per-object offset, so Z 2 with offset 15 gives 415.
				// An open door adds 50, giving 465.
				view.attachment.SetLayer((int)(obj.Z * 200f + view.Object.NumberValue(ResourceStrings.DecryptResourceString(8204))));

				if (view.Object.door && view.Object.Open)
				{
					var frame = view.attachment;
					frame.SetLayer(frame.GetLayer() + 50);
				}
			}

			// New views are about to be added, so the name index would go stale.
			if (remaining.Count > 0)
				ViewsByName = null;

			foreach (DHObject obj in remaining)
			{
				ObjectView view = new ObjectView(obj);
				view.ApplyPosition(obj.Center);
				AddChildView(view);

				// A nonzero value becomes the view's X scale; zero leaves the scale as it is.
				if (obj.NumberValue(ResourceStrings.DecryptResourceString(8220)) != 0d)
				{
					float scaleX = (float)obj.NumberValue(ResourceStrings.DecryptResourceString(8220));
					view.SetScaleXValue(scaleX);
				}

				// Placement is skipped for objects in one named position state or carrying a given
				// flag.
				if (!obj.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(8234)) && !obj.BoolValue(ResourceStrings.DecryptResourceString(8252)))
				{
					if (obj.Animator_method == null || obj.BoolValue(ResourceStrings.DecryptResourceString(8174)))
					{
						// A nonzero offset lowers a visible object's centre, so a Y of 300 with an
						// offset of 20 becomes 280.
						if (obj.NumberValue(ResourceStrings.DecryptResourceString(5072)) != 0d && !obj.Hidden)
							obj.Center = new CCPoint(obj.Center.X, obj.Center.Y - (float)obj.NumberValue(ResourceStrings.DecryptResourceString(5072)));

						if (obj.Movable && !obj.Hidden)
							obj.PlaceAtMinz(obj.Center, obj.Z - (float)obj.NumberValue(ResourceStrings.DecryptResourceString(8274)));
					}

					// Hidden objects are left for the deferred placement in the loop above once
					// they are shown.
					if (obj.Hidden)
						view.AwaitingPlacing = true;

					// On the first build, when the layer had no subviews, positions are applied
					// directly; later builds go through UpdatePosition.
					if (wasEmpty)
						view.ApplyPosition(obj.Center);
					else
						view.UpdatePosition();
				}

				view.attachment.SetLayer((int)(obj.Z * 200f + view.Object.NumberValue(ResourceStrings.DecryptResourceString(8204))));

				if (obj.door)
					view.DoCocosDoorTransform();

				// Objects carrying this flag get a dynamic Box2D body through CreateBody.
				if (obj.BoolValue(ResourceStrings.DecryptResourceString(8292)))
					CreateBody(view);
			}
		}

		public void RefreshViews() => UpdateObjectViews();
		public void RefreshRoom() => UpdateObjectViews();
		public void Refresh() => UpdateObjectViews();
		public void SyncObjects() => UpdateObjectViews();
		public void JumpToLastFrame() => UpdateObjectViews();
		public void removeFromParent() => UpdateObjectViews();

		public void Deactivate()
		{
			Active = false;
		}

		public void Activate()
		{
			Active = true;
		}

		public void ReservedHook()
		{
		}

		/// <summary>
		/// Returns null when the name is null or no player can be created. Otherwise it plays the
		/// cached or new player, unless skipIfPlaying is set and the player is already playing.
		/// </summary>
		public AudioPlayer GetOrLoadSound(string name, bool skipIfPlaying)
		{
			AudioPlayer player = LoadSound(name, skipIfPlaying);
			if (player == null)
				return player;

			if (!skipIfPlaying || !player.IsPlaying)
				player.Play();

			return player;
		}

		public AudioPlayer PlaySound(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer GetSound(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer GetPlayer(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer GetOnMapObjectView(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer PlayRoomSound(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer PlayAnimation(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer PlayNamedSound(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SoundPlay(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer PlaySystem(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer PerformSelector(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer BoolValue(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetBool(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetBoolValue(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetFlag(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetLevel(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetSpecialState(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetObjectActive(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetTargetState(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer SetAnimationEnabled(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer setHidden(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer setAreaAnimation(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer updateCoveredUserLocation(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer TriggerEvent(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer NotifyRoom(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer TintLights(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer VideoFinished(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer AddObject(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer delay_add_object(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer RemoveRoomObject(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public AudioPlayer RemoveViewsNamed(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);

		/// <summary>
		/// Players that fail to create are not cached, so each later call tries to create them
		/// again.
		/// </summary>
		private AudioPlayer LoadSound(string name, bool skipIfPlaying)
		{
			if (name == null)
				return null;

			AudioPlayer player = null;
			if (SoundEffects.TryGetValue(name, out player))
				return player;

			player = AudioPlayer.Create(name, true);
			if (player != null)
				SoundEffects[name] = player;

			return player;
		}

		/// <summary>
		/// Stops the player but leaves it in the cache for reuse; an unknown name does nothing.
		/// </summary>
		public void PauseSound(string name)
		{
			AudioPlayer player = null;
			SoundEffects.TryGetValue(name, out player);
			if (player != null)
				player.Stop();
		}

		public void StopSound(string name) => PauseSound(name);
		public void ClearFlag(string name) => PauseSound(name);
		public void RemoveEntry(string name) => PauseSound(name);
		public void PlayEffect(string name) => GetOrLoadSound(name, false);

		public AudioPlayer PlayEffect(string name, bool skipIfPlaying) => GetOrLoadSound(name, skipIfPlaying);
		public void Trigger(string name) => PauseSound(name);

		/// <summary>
		/// Level is the fraction to mute, and each object view gets it as its MuteLevel. Cached
		/// effects are scaled from their current volume, so two calls at 0.5 leave 0.25 of the
		/// original, and a level of 1 or more leaves them unchanged. For the animator, the previous
		/// mute is divided out first: volume 0.4 under a MuteAmount of 0.5 restores to 0.8, and a
		/// new level of 0.25 then gives 0.6.
		/// </summary>
		public void FadeVolume(double level)
		{
			foreach (UiView child in GetDescendants())
			{
				if (child is ObjectView)
					((ObjectView)child).MuteLevel = (float)level;
			}

			foreach (string key in SoundEffects.Keys)
			{
				if (SoundEffects[key].Volume > 0d && level < 1d)
					SoundEffects[key].Volume = SoundEffects[key].Volume * (float)(1d - level);
			}

			if (CurrentAnimator == null)
				return;

			double volume = CurrentAnimator.GetVolume();
			if (volume > 0d && MuteAmount < 1d)
				volume /= 1d - MuteAmount;

			MuteAmount = level;
			volume *= 1d - MuteAmount;
			CurrentAnimator.SetVolume((float)volume);
		}

		/// <summary>
		/// All caches are cleared before the view is added, so later lookups rebuild and include
		/// it.
		/// </summary>
		public void AddChildView(UiView view)
		{
			ClearAllCaches();
			ClearViewCache();
			base.AddSubview(view);
		}

		public void AddObjectView(ObjectView view) => AddChildView(view);
		public void AddView(ObjectView view) => AddChildView(view);
		public void addSubview(ObjectView view) => AddChildView(view);
		public void AddChildObjectView(ObjectView view) => AddChildView(view);

		/// <summary>
		/// Loads the path and sets a playback rate of -1 before starting, then makes this player
		/// the current animator.
		/// </summary>
		public SoundPlayer CreateAnimator(string path)
		{
			SoundPlayer player = new SoundPlayer();
			player.Load(path);
			player.SetPlaybackRate(-1f);
			player.Play();
			CurrentAnimator = player;
			return CurrentAnimator;
		}

		public SoundPlayer PlayTimeline(string path) => CreateAnimator(path);

		/// <summary>
		/// Both the stop and the release check for null, so calling this with no animator just
		/// leaves the field null.
		/// </summary>
		public void ReleaseAnimator()
		{
			if (CurrentAnimator != null)
				CurrentAnimator.Stop();
			if (CurrentAnimator != null)
				CurrentAnimator.Release();
			CurrentAnimator = null;
		}

		public void StopTimeline() => ReleaseAnimator();

		/// <summary>
		/// Tests the centre of rect against every descendant. It skips views whose object is held
		/// by target's object, hits equal to ignored and hits held by ignored's object. The highest
		/// Z wins, and on equal Z the later hit wins. The result is true only when that winner is
		/// target; ignored must be non-null because its Object is read.
		/// </summary>
		public bool IsFrontmostAmong(ObjectView target, CGRect rect, ObjectView ignored)
		{
			CCPoint center = new CCPoint(CGRect.GetMidX(rect), CGRect.GetMidY(rect));
			ObjectView frontmost = null;

			foreach (UiView child in GetDescendants())
			{
				if (!(child is ObjectView))
					continue;

				ObjectView view = (ObjectView)child;
				if (view.Object.IsHeldBy(target.Object))
					continue;

				ObjectView hit = (ObjectView)view.HitTestPointVisible(ConvertPointBetweenViews(center, view));
				if (hit == null || hit == ignored)
					continue;

				if (hit.Object.Held_by == ignored.Object)
					continue;

				if (frontmost == null || frontmost.Object.Z <= hit.Object.Z)
					frontmost = hit;
			}

			return frontmost == target;
		}

		/// <summary>
		/// A maxDepth of zero or less means no depth limit in practice (10000). Only direct
		/// subviews with Z at most maxDepth are tried, and ignored must be non-null. On equal Z the
		/// later hit wins.
		/// </summary>
		public ObjectView HitTestAt(CCPoint point, int maxDepth, ObjectView ignored)
		{
			if (maxDepth <= 0)
				maxDepth = 10000;

			ObjectView best = null;
			foreach (UiView child in GetSubviewList())
			{
				if (child == ignored || !(child is ObjectView))
					continue;

				ObjectView view = (ObjectView)child;
				if (!(view.Object.Z <= maxDepth))
					continue;

				ObjectView hit = (ObjectView)view.HitTestPointVisible(ConvertPointBetweenViews(point, view));
				if (hit == null || hit.Object.Held_by == ignored.Object)
					continue;

				if (best == null || best.Object.Z <= hit.Object.Z)
					best = hit;
			}
			return best;
		}

		/// <summary>
		/// Returns the Z, truncated to an int, of the topmost flagged view under the point, or 0
		/// when none is hit; a Z of 2.7 gives 2.
		/// </summary>
		public int GetDepthAtPoint(CCPoint point)
		{
			ObjectView topmost = null;

			if (OverlappingViews == null)
			{
				OverlappingViews = new List<ObjectView>();
				foreach (UiView child in GetDescendants())
				{
					if (child is ObjectView && ((ObjectView)child).Object.Bool(ResourceStrings.DecryptResourceString(8322)))
						OverlappingViews.Add((ObjectView)child);
				}
			}

			foreach (ObjectView view in OverlappingViews)
			{
				ObjectView hit = (ObjectView)view.HitTestPointVisible(ConvertPointBetweenViews(point, view));
				if (hit == null)
					continue;

				if (topmost == null || topmost.Object.Z <= hit.Object.Z)
					topmost = hit;
			}

			if (topmost == null)
				return 0;

			return (int)topmost.Object.Z;
		}

		public int GetFloorY(CCPoint point) => GetDepthAtPoint(point);
		public int ReturnRoomHeight(CCPoint point) => GetDepthAtPoint(point);

		/// <summary>
		/// Tries growing hit radii of 1, 6, 11, 16 and 21, five passes in all. Every subview is
		/// cast to ObjectView by the foreach.
		/// </summary>
		public override UiView HitTest(CCPoint point)
		{
			float radius = 1f;
			ObjectView best = null;

			while (radius < 26f)
			{
				ObjectView candidate = null;
				foreach (ObjectView view in GetSubviewList())
				{
					if (view == null)
						continue;

					ObjectView hit = (ObjectView)view.HitTestWithRadius(ConvertPointBetweenViews(point, view), radius);
					if (hit == null)
						continue;

					// A hit replaces the candidate when its Z plus HitPriority is at least as
					// large. On equal Z it also wins with a higher layer, or with an equal layer
					// when its object is not held.
					if (candidate == null
						|| candidate.Object.Z + candidate.Object.HitPriority <= hit.Object.Z + hit.Object.HitPriority
						|| (candidate.Object.Z == hit.Object.Z && hit.attachment.GetLayer() > candidate.attachment.GetLayer())
						|| (candidate.Object.Z == hit.Object.Z && hit.attachment.GetLayer() == candidate.attachment.GetLayer() && !hit.Object.IsHeld))
					{
						candidate = hit;
					}
				}

				radius += 5f;

				if (candidate != null)
				{
					// Across passes a candidate replaces the best only with a strictly larger Z
					// plus HitPriority, so on ties the smaller radius wins.
					if (best == null || best.Object.Z + best.Object.HitPriority < candidate.Object.Z + candidate.Object.HitPriority)
						best = candidate;
				}
			}

			return best;
		}

		/// <summary>
		/// World has downward gravity of 9.81 and continuous collision. Four static edges enclose
		/// the content rect at 90 points per metre, so a 900-point width becomes 10 metres.
		/// </summary>
		private void InitPhysics()
		{
			CCSize size = GetContentRect().size;

			b2Vec2 gravity = default(b2Vec2);
			gravity.Set(0f, -9.81f);
			PhysicsWorld = new b2World(gravity);
			ContactListener = new PhysicsContactListener();
			PhysicsWorld.SetContactListener(ContactListener);
			PhysicsWorld.SetContinuousPhysics(true);

			b2BodyDef groundDef = new b2BodyDef();
			groundDef.position.Set(0f, 0f);
			b2Body ground = PhysicsWorld.CreateBody(groundDef);

			b2EdgeShape edge = new b2EdgeShape();
			edge.Set(new b2Vec2(0f, 0f), new b2Vec2(size.Width / 90f, 0f));
			ground.CreateFixture(edge, 0f);
			edge.Set(new b2Vec2(0f, size.Height / 90f), new b2Vec2(size.Width / 90f, size.Height / 90f));
			ground.CreateFixture(edge, 0f);
			edge.Set(new b2Vec2(0f, size.Height / 90f), new b2Vec2(0f, 0f));
			ground.CreateFixture(edge, 0f);
			edge.Set(new b2Vec2(size.Width / 90f, size.Height / 90f), new b2Vec2(size.Width / 90f, 0f));
			ground.CreateFixture(edge, 0f);
		}

		/// <summary>
		/// Converts the view position into layer coordinates, flips Y against the model height and
		/// divides by 90. The rotation in degrees becomes radians, so 90 becomes pi/2. The view is
		/// stored as userData so StepPhysics can map the body back to it.
		/// </summary>
		public void CreateBody(ObjectView view)
		{
			b2BodyDef bodyDef = new b2BodyDef();
			bodyDef.type = b2BodyType.b2_dynamicBody;

			CCPoint position = ConvertPointFromView(view.GetPositionValue(), view.FindSuperview());
			CCPoint halfSize = new CCPoint((float)(view.GetContentRect().size.Width / 90f / 2d), (float)(view.GetContentRect().size.Height / 90f / 2d));
			bodyDef.position.Set(position.X / 90f, (Model.GetHeight() - position.Y) / 90f);
			bodyDef.angle = (float)(view.Object.Rotation / 180d * Math.PI);
			bodyDef.userData = view;

			b2Body body = PhysicsWorld.CreateBody(bodyDef);
			b2FixtureDef fixtureDef = new b2FixtureDef();

			if (view.Object.StringValue(ResourceStrings.DecryptResourceString(8334)).IsEqualToString(ResourceStrings.DecryptResourceString(8348)))
			{
				b2CircleShape circle = new b2CircleShape();
				// Circle radius is width / 1.6 / 2 / 90, so a width of 288 gives 1 metre.
				circle.Radius = (float)(view.Object.Width / 1.6 / 2d / 90d);
				fixtureDef.shape = circle;
			}
			else
			{
				b2PolygonShape box = new b2PolygonShape();
				// Box half-extents come from the view's content size in metres.
				box.SetAsBox(halfSize.X, halfSize.Y);
				fixtureDef.shape = box;
			}

			fixtureDef.density = (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(8364));
			// A density below 0.001, including an unset zero, falls back to 10.
			if (fixtureDef.density < 0.001)
				fixtureDef.density = 10f;

			fixtureDef.friction = (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(8382));
			fixtureDef.restitution = (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(8402));
			// A restitution of zero falls back to 0.75, so a body can never be made fully
			// inelastic through this value.
			if (fixtureDef.restitution == 0d)
				fixtureDef.restitution = 0.75f;

			body.CreateFixture(fixtureDef);
			body.SetType(b2BodyType.b2_dynamicBody);
			view.B2Body = body;
		}

		public void RemoveSubview(ObjectView view) => CreateBody(view);
		public void ResetView(ObjectView view) => CreateBody(view);

		/// <summary>
		/// Advances the world by the animation queue's frame time with 50 velocity and 20 position
		/// iterations. It then writes each linked body's pose back to its view and object.
		/// </summary>
		public void StepPhysics()
		{
			int velocityIterations = 50;
			int positionIterations = 20;
			PhysicsWorld.Step((float)AnimationQueue.GetDeltaTime(), velocityIterations, positionIterations);

			for (b2Body body = PhysicsWorld.BodyList; body != null; body = body.Next)
			{
				if (body.UserData == null)
					continue;

				ObjectView view = (ObjectView)body.UserData;
				// Converts metres back to points and flips Y against the content height.
				CCPoint worldPoint = new CCPoint(body.Position.x * 90f, GetContentRect().size.Height - body.Position.y * 90f);
				// A NaN X moves the body to the left edge at the top of the world.
				if (float.IsNaN(worldPoint.X))
					body.SetTransform(new b2Vec2(0f, GetContentRect().size.Height / 90f), 0f);

				if (view.FindSuperview() == null)
					continue;

				CCPoint localPoint = view.FindSuperview().ConvertPointFromView(worldPoint, this);
				if (float.IsNaN(localPoint.X))
					localPoint = new CCPoint(0f, 0f);
				view.ApplyPosition(localPoint);

				// Ancestor object-view rotations are subtracted so the on-screen angle matches the
				// body. Box2D's counterclockwise radians become clockwise degrees: an angle of
				// pi/4 under a parent rotated 10 gives -55.
				float parentRotation = 0f;
				UiView parent = view.FindSuperview();
				while (parent is ObjectView)
				{
					parentRotation += parent.GetRotationValue();
					parent = parent.FindSuperview();
				}

				view.SetRotationValue((float)(-body.Angle / Math.PI * 180d - parentRotation));
				view.Object.Rotation = view.GetRotationValue();

				// Held or moving objects keep their own centre so physics does not override them.
				if (!view.Object.IsHeld && !view.Object.Moving)
					view.Object.Center = view.GetPositionValue();
			}
		}

		public void ClearViewCache()
		{
			ViewsByName = null;
		}

		public void ClearAllCaches()
		{
			ClearViewCache();
			InteractiveViewsCache = null;
			OverlappingViews = null;
		}

		public void RegisterSelected(ObjectView view)
		{
			if (!SelectedViews.Contains(view))
				SelectedViews.Add(view);
		}

		public void UnregisterSelected(ObjectView view)
		{
			SelectedViews.Remove(view);
		}

		/// <summary>
		/// A frame lock skips one pass and clears itself. Otherwise the action name, with its first
		/// letter capitalized ("open" becomes "Open"), is resolved by reflection to a static
		/// Interactions method taking two ObjectViews and returning bool. Missing methods are
		/// cached as null so the lookup is not repeated.
		/// </summary>
		public void ProcessInteractions()
		{
			foreach (ObjectView view in SelectedViews)
			{
				if (view.InteractingWithFrameLock || view.InteractingWithAction == null)
				{
					view.InteractingWithFrameLock = false;
					continue;
				}

				// By default the partner comes first and the selected view second; a reversed
				// action swaps them.
				ObjectView first = view.InteractingWith;
				ObjectView second = view;
				if (view.InteractingWithAction.IsReversed())
				{
					ObjectView temp = first;
					first = second;
					second = temp;
				}

				string actionName = view.InteractingWithAction.GetActionName();
				Func<ObjectView, ObjectView, bool> handler = null;
				if (!Interactions.DelegateCache.TryGetValue(actionName, out handler))
				{
					MethodInfo method = typeof(Interactions).GetMethod(
						actionName.Substring(0, 1).ToUpper() + actionName.Substring(1),
						new Type[] { typeof(ObjectView), typeof(ObjectView) });
					if (method != null)
						handler = (Func<ObjectView, ObjectView, bool>)Delegate.CreateDelegate(typeof(Func<ObjectView, ObjectView, bool>), method);
					Interactions.DelegateCache[actionName] = handler;
				}

				if (handler == null)
					continue;

				// A false result ends the interaction by clearing the partner.
				if (!handler(first, second))
					view.InteractingWith = null;
			}
		}

		/// <summary>
		/// Direct subviews are sorted by Z descending, so the list runs front to back. Each view's
		/// interactive subviews go in before the view itself. Hidden or disabled views leave
		/// themselves out but still contribute their subviews.
		/// </summary>
		public CCRawList<ObjectView> GetInteractiveViews()
		{
			if (InteractiveViewsCache != null)
				return InteractiveViewsCache;

			CCRawList<UiView> subviews = new CCRawList<UiView>(GetSubviewList(), false);
			CCRawList<ObjectView> result = new CCRawList<ObjectView>(100, false);

			foreach (UiView child in subviews.OrderByDescending(v => ((ObjectView)v).Object.Z).ToList())
			{
				ObjectView view = (ObjectView)child;
				result.AddRange(view.GetSubViewsForInteractions());
				if (!child.GetHidden() && !view.InteractionsDisabled)
					result.Add(view);
			}

			InteractiveViewsCache = result;
			return result;
		}

		/// <summary>
		/// The disposed flag makes repeat calls return at once. Body links are cleared before the
		/// views are disposed. Each cached sound is stopped and disposed, and then the animator is
		/// released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if (disposing)
			{
				AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8428));
				InteractiveViewsCache = null;
				ViewsByName = null;
				OverlappingViews = null;

				for (b2Body body = PhysicsWorld.BodyList; body != null; body = body.Next)
				{
					if (body.UserData != null)
						((ObjectView)body.UserData).B2Body = null;
				}

				foreach (UiView child in GetSubviewList())
				{
					ObjectView view = (ObjectView)child;
					AnimationQueue.GetInstance().RemoveSubtree(view);
					view.StopSound();
					view.Dispose();
				}

				foreach (string key in SoundEffects.Keys)
				{
					SoundEffects[key].Stop();
					SoundEffects[key].Dispose();
				}

				SoundEffects.Clear();
				ReleaseAnimator();
			}

			disposed = true;
			base.Dispose(disposing);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Culls children horizontally for wide rooms. Rooms 1024 wide or narrower, a superview
		/// that is animating and a scale other than 1 all use the normal visit. The superview must
		/// be an ObjectViewLayer.
		/// </summary>
		public override void Visit(ref CCAffineTransform parentWorldTransform)
		{
			if (!Visible)
				return;

			ObjectViewLayer layer = (ObjectViewLayer)FindSuperview();
			if (model.GetWidth() <= 1024f || layer.IsAnimating() || model.GetScale() != 1d)
			{
				base.Visit(ref parentWorldTransform);
				return;
			}

			// The visible window is 1024 wide starting at index times 512, so index 3 covers 1536
			// to 2560.
			int visibleStart = layer.CurrentIndex() * 512;
			int visibleEnd = visibleStart + 1024;

			if (transformIsDirty)
				UpdateTransform();

			CCAffineTransform worldTransform = CCAffineTransform.Identity;
			CCAffineTransform.Concat(ref affineLocalTransform, ref parentWorldTransform, out worldTransform);
			SortAllChildren();
			VisitRenderer(ref worldTransform);

			if (Children == null)
				return;

			CCNode[] elements = Children.Elements;
			int count = Children.Count;
			for (int i = 0; i < count; i++)
			{
				CCNode child = elements[i];
				if (child is ObjectView)
				{
					ObjectView view = (ObjectView)child;
					float minX = CGRect.GetMinX(view.GetFrameRect());
					float maxX = CGRect.GetMaxX(view.GetFrameRect());
					// Object views are drawn only when their frame overlaps the window; other
					// children are drawn whenever visible.
					if (child.Visible && maxX >= visibleStart && minX <= visibleEnd)
						child.Visit(ref worldTransform);
				}
				else if (child.Visible)
				{
					child.Visit(ref worldTransform);
				}
			}
		}
	}
}
