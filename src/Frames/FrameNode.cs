/*
 * Wraps one CocosSharp sprite as a frame that can hold other frames. Content bounds set the
 * sprite's scale, and offset and anchor give the bounding box; the offset is also the node's
 * Position. Opacity is stored per frame and combined with the opacity of the views up the
 * superview chain. The result is clamped, written to non-frame children and then pushed down to
 * child frames. Layer sets ZOrder in steps of 200, and the many one-line members forward to
 * SetLayer, SetAnchor or SetContent.
 */
using CocosSharp;
using BriroVia;
namespace Frames {
	/// <summary>
	/// Basic usable node class. Can manage children and can be attached to another CCNode as a child.
	/// </summary>
	class FrameNode : CCNode
	{
		/// <summary>
		/// The single drawable child; SetContent removes and disposes it before creating a new one.
		/// </summary>
		CCSprite sprite;
		float opacity;
		CCPoint offset;
		Nodes.UiView view;
		CGRect contentBounds;
		CGRect boundingBox;
		int layer;
		object userData;
		bool disposed;
		FrameNode masterFrame;
		/// <summary>
		/// Kept in step with the CCNode Children list by AddFrame and DetachFromParent, so opacity
		/// can be pushed down to frames only.
		/// </summary>
		CCRawList<FrameNode> childFrames;
		FrameNode parentFrame;
		bool pinned;

		public CCSprite GetSprite ()
		{
			return sprite;
		}

		public CCSprite GetNode () => GetSprite();

		void SetSprite (CCSprite a)
		{
			sprite = a;
		}
		

		public object GetUserData ()
		{
			return userData;
		}

		/// <summary>
		/// The blend function is read before the old sprite is disposed so the new sprite keeps it.
		/// A CCSprite argument contributes only its texture.
		/// </summary>
		public void SetContent (object a){var b = GetSprite().BlendFunc;
			GetSprite().RemoveFromParent(true);
			GetSprite().Dispose ();
			if (a is CCSpriteFrame) {
				SetSprite(new CCSprite((CCSpriteFrame)a));
			} else if (a is CCTexture2D) {
				SetSprite(new CCSprite((CCTexture2D)a));
			} else if (a is Microsoft.Xna.Framework.Graphics.Texture2D) {
				SetSprite(new CCSprite(new CCTexture2D((Microsoft.Xna.Framework.Graphics.Texture2D)a)));
			} else if (a is CCSprite) {
				SetSprite(new CCSprite(((CCSprite)a).Texture));
			}

			GetSprite().BlendFunc = b;
			GetSprite().IsAntialiased = true;
			GetSprite().FlipY = true;
			AddChild (GetSprite (), 0);
			GetSprite().AnchorPoint = new CCPoint(0.5f, 0.5f);
			// Re-applying the stored opacity writes it to the new sprite, which is a non-frame
			// child.
			SetOpacity(GetOpacity());
			GetSprite().IsOpacityCascaded = true;
			// Offsets the sprite by half the bounds, e.g. bounds 100x40 put it at (-50,-20).
			GetSprite().Position = new CCPoint(-0.5f * GetContentBounds().size.Width, -0.5f * GetContentBounds().size.Height);
		}
		public void SetTexture (object a) => SetContent(a);

		public CCRawList<FrameNode> GetChildFrames ()
		{
			return childFrames;
		}

		public CCRawList<CCNode> GetParticles ()
		{
			// Falls back to an empty list when the batch node has no children.
			return ((ParticleEmitter)view).spriteBatchNode.Children ?? new CCRawList<CCNode>();
		}

		void SetChildFrames (CCRawList<FrameNode> a)
		{
			childFrames = a;
		}

		public CGRect GetBoundingBox ()
		{
			return boundingBox;
		}

		/// <summary>
		/// The centre of the rect becomes the offset; only its size goes into the content bounds.
		/// The rect is then stored as-is over the box SetContentBounds derived, e.g. (10,20,100,40)
		/// gives offset (60,40).
		/// </summary>
		public void SetBoundingBox (CGRect a){SetOffset(new CCPoint(CGRect.GetMidX(a), CGRect.GetMidY(a)));SetContentBounds(new CGRect(contentBounds.origin.X, contentBounds.origin.Y, a.size.Width, a.size.Height));boundingBox = a;
		}

		public CGRect GetContentBounds ()
		{
			return contentBounds;
		}

		public void SetContentBounds (CGRect a)
		{
			contentBounds = a;
			// Scale is target size over the sprite's own size, e.g. 100 wide over a 50-pixel
			// sprite gives ScaleX 2.
			GetSprite().ScaleX = a.size.Width / GetSprite().ContentSize.Width;
			GetSprite().ScaleY = a.size.Height / GetSprite().ContentSize.Height;
			// The origin is the offset minus the anchor's share of the size, e.g. offset (60,40),
			// anchor 0.5 and size 100x40 give origin (10,20).
			boundingBox = CGRect.Make(GetOffset().X - contentBounds.size.Width * AnchorPoint.X, GetOffset().Y - contentBounds.size.Height * AnchorPoint.Y, contentBounds.size.Width, contentBounds.size.Height);

			if (view == null) {
				SetOffset(GetOffset());
				return;
			}

			// With a view, the offset moves to the view's anchor point inside its content rect.
			SetOffset(new CCPoint(view.GetContentRect().size.Width * view.AnchorPoint.X, view.GetContentRect().size.Height * view.AnchorPoint.Y));
		}

		public int GetLayer ()
		{
			return layer;
		}

		/// <summary>
		/// Returning early on an unchanged layer skips the redraw and re-sort.
		/// </summary>
		public void SetLayer (int a){if (layer == a) {
				return;
			}

			layer = a;

			if (Parent is Nodes.UiView && ((Nodes.UiView)Parent).FindSuperview() != null) {
				((Nodes.UiView)Parent).MarkForRedraw();

				int zOrder = 0;

				foreach (Nodes.UiView n in ((Nodes.UiView)Parent).FindSuperview().GetSubviewList()) {
					// Each sibling view gets layer*200 plus its list index, e.g. layer 2 in third
					// place gives 402; a layer outranks the index while the index stays below 200.
					n.ZOrder = n.attachment.layer * 200 + zOrder;
					zOrder++;
				}
			} else {
				ZOrder = a * 200;
			}
		}
		public void SetZOrder (int a) => SetLayer(a);
		public void SetDepth (int a) => SetLayer(a);
		public void SetDrawOrder (int a) => SetLayer(a);
		public void SetMode (int a) => SetLayer(a);
		public void SetLayerOrder (int a) => SetLayer(a);
		public int GetDepth () => GetLayer();
		public int GetZIndex () => GetLayer();
		public int GetMarkerId () => GetLayer();
		public int GetZOrder () => GetLayer();
		public int GetDrawOrder () => GetLayer();
		public int GetIndex () => GetLayer();
		public int GetLayerIndex () => GetLayer();
		public int GetAnimationState () => GetLayer();
		public void SetIndex (int a) => SetLayer(a);
		public void SetOrder (int a) => SetLayer(a);
		public void SetState (int a) => SetLayer(a);
		public void SetTiming (int a) => SetLayer(a);
		public void SetPriority (int a) => SetLayer(a);
		public void SetZPosition (int a) => SetLayer(a);
		public void SetDepthOffset (int a) => SetLayer(a);
		public void SetAnimationState (int a) => SetLayer(a);
		public void MoveUp (int a) => SetLayer(a);
		public void RaiseLower (int a) => SetLayer(a);
		public void ShiftBy (int a) => SetLayer(a);

		public bool GetHidden ()
		{
			return !Visible;
		}

		public void SetHidden (bool a)
		{
			Visible = !a;
		}

		public FrameNode GetParentFrame ()
		{
			return parentFrame;
		}

		void SetParentFrame (FrameNode a)
		{
			parentFrame = a;
		}

		public FrameNode GetMasterFrame ()
		{
			return masterFrame;
		}

		/// <summary>
		/// Also forces the master frame's opacity to 1 and refreshes the overlay, so view must be
		/// set.
		/// </summary>
		public void SetMasterFrame (FrameNode a){masterFrame = a;
			masterFrame.SetOpacity(1.0f);

			view.RefreshOverlay();
		}

		public bool GetPinned ()
		{
			return pinned;
		}
		public void SetPinned (bool a)
		{
			pinned = a;
		}

public FrameNode ()
		{
			opacity = 1.0f;
			// The sprite must exist before SetContentBounds, which reads its content size.
			SetSprite(new CCSprite());

			GetSprite().BlendFunc = CCBlendFunc.NonPremultiplied;
			boundingBox = new CGRect(0.0f, 0.0f, 0.0f, 0.0f);
			SetContentBounds(new CGRect(0.0f, 0.0f, 0.0f, 0.0f));

			IgnoreAnchorPointForPosition = false;
			AnchorPoint = new CCPoint(0.5f, 0.5f);
			SetOffset(new CCPoint(0.0f, 0.0f));
			SetChildFrames(new CCRawList<FrameNode>(20, false));

			IsOpacityCascaded = true;

			GetSprite().IsOpacityCascaded = true;
		}

		public static object CreateFrameObject ()
		{
			FrameNode a = new FrameNode ();
			return a;
		}


		public FrameNode (Nodes.UiView a)
			: this ()
		{

			view = a;
		}

		/// <summary>
		/// Under a view parent, only the view's anchor changes and the sprite is not moved.
		/// Otherwise the sprite shifts against the anchor, e.g. anchor (0,0) with bounds 100x40
		/// puts it at (50,20).
		/// </summary>
		public void SetAnchor (CCPoint a){if (Parent is Nodes.UiView) {
				((Nodes.UiView)Parent).AnchorPoint = a;
				return;
			}

			AnchorPoint = a;
			GetSprite().Position = new CCPoint((0.5f - a.X) * GetContentBounds().size.Width, (0.5f - a.Y) * GetContentBounds().size.Height);
		}
		public CCPoint GetAnchor ()
		{
			// Mirrors SetAnchor by reading the view's anchor when the parent is a view.
			if (Parent != null & Parent is Nodes.UiView) {
				return Parent.AnchorPoint;
			}

			return AnchorPoint;
		}
		public void SetAnchorPoint (CCPoint a) => SetAnchor(a);
		public void SetAnchorAt (CCPoint a) => SetAnchor(a);
		public void ChangeAnchor (CCPoint a) => SetAnchor(a);
		public CCPoint GetAnchorPoint () => GetAnchor();

		public void SetScaleVector (CCPoint a)
		{
			ScaleX = a.X;
			ScaleY = a.Y;
		}

		public void SetOffset (CCPoint a){offset = a;
			Position = offset;
		}

		public CCPoint GetOffset ()
		{
			return offset;
		}

		public void SetOpacity (float a){opacity = a;
			float b = ComputeEffectiveOpacity();

			// Clamps to 0..1 before the byte conversion, e.g. 0.4 becomes 102.
			if (b > 1.0f) {
				b = 1.0f;
			} else if (b < 0.0f) {
				b = 0.0f;
			}

			if (Children != null) {
				foreach (CCNode n in Children) {
					// Every non-frame child is cast to CCSprite.
					if (!(n is FrameNode)) {
						((CCSprite)n).Opacity = (byte)(b * 255.0f);
					}
				}
			}

			foreach (FrameNode f in GetChildFrames()) {
				// Child frames recompute from their own stored opacity, so the change cascades
				// down.
				f.SetOpacity(f.opacity);
			}
		}

		public float GetOpacity ()
		{
			return opacity;
		}

		float ComputeEffectiveOpacity ()
		{
			float a = opacity;
			FrameNode b = this;

			Nodes.UiView c = null;

			// Walks up the parent frames; c ends as the view of the outermost ancestor frame. With
			// no ancestor, or none with a view, the frame's own opacity is returned.
			while (b != null) {
				b = b.GetParentFrame();

				if (b == null) {
					continue;
				} else {
					c = b.view;
				}
			}

			if (c == null) {
				return opacity;
			} else {
				do {
					// E.g. own 0.5, top view 0.8, its superview 0.5 give 0.2.
					a *= c.GetOpacityValue();

					c = c.FindSuperview();
				} while (c != null);
			}

			return a;
		}

		public void AddFrame (FrameNode a)
		{
			AddChild(a, 0);

			GetChildFrames().Add(a);

			a.SetParentFrame(this);

			a.SetOffset(a.GetOffset());

			// Draws the child one ZOrder above this frame.
			a.ZOrder = ZOrder + 1;
		}

		public void DetachFromParent ()
		{
			RemoveFromParent(true);

			// Needs a parent frame; it drops this frame from that frame's list after leaving the
			// node tree.
			GetParentFrame().GetChildFrames().Remove(this);
		}

		public Rendering.TintColor CreateDefaultTint ()
		{
			Rendering.TintColor a;a = new Rendering.TintColor();
			a.R = a.G = a.B = a.A = 1.0f;
			return a;
		}

		/// <summary>
		/// Returns a fresh all-ones tint; the argument is not read.
		/// </summary>
		public Rendering.TintColor ResetTint (Rendering.TintColor a){Rendering.TintColor b;
			b = new Rendering.TintColor();
			b.R = b.G = b.B = b.A = 1.0f;
			return b;
		}

		protected override void Dispose (bool a)
		{
			// A repeated Dispose returns here, so base disposal and list clearing happen once.
			if (disposed) {
				return;
			}
			base.Dispose (a);
			SetChildFrames(null);
			disposed = true;
		}
    }
}
