/*
 * Makes a CocosSharp sprite behave like a retained view tree: each view keeps its own position,
 * bounds and frame and maps them onto the node's Position and base scale. Property setters mark
 * views for redraw and, inside an animation block, record the view so AnimateInternal can turn the
 * changes into actions that run from the snapshotted start values to the new ones. A static
 * registry pairs touches with views, and HitTest walks subviews front to back, converting the
 * point into each subview's space. Every frame OnUpdate runs pending layout and, for views with a
 * master frame or cascade set, re-renders the subtree into render textures shown through
 * ContentSprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace Nodes
{
	/// <summary>
	/// Most setters call SetNeedsRedraw and TrackAnimation; the redraw flags are cleared by the
	/// OnUpdate of a view that renders a subtree containing this one.
	/// </summary>
	internal class UiView : CCSprite
	{
		protected bool NeedsLayout;
		protected bool NeedsDisplay;
		/// <summary>
		/// SavedPosition and the other Saved* fields are snapshots taken by TrackAnimation before
		/// the first change inside an animation block; AnimateInternal uses them as the tween start
		/// and as the target of the reverse action.
		/// </summary>
		protected CCPoint SavedPosition;
		/// <summary>
		/// Node-space position recorded by ApplyPosition while animating or while a move action
		/// runs; AnimateInternal tweens toward it.
		/// </summary>
		protected CCPoint TargetPosition;
		/// <summary>
		/// These flags are cleared by TrackAnimation when a view is first recorded and then set by
		/// the setter that follows, so after the animation block they name the properties that
		/// changed inside it.
		/// </summary>
		protected bool IsMoving;
		protected bool IsScaling;
		protected bool IsRotating;
		protected bool IsOpacityAnimating;
		protected bool IsSkewing;
		protected float SavedScaleX;
		protected float SavedScaleY;
		/// <summary>
		/// Values assigned inside the animation block, read back just before the view is reset to
		/// its Saved* values; they become the tween targets.
		/// </summary>
		protected float ScaleXBeforeTween;
		protected float ScaleYBeforeTween;
		protected float SavedScale;
		protected float SavedRotation;
		protected float RotationBeforeTween;
		protected float SavedOpacity;
		protected float OpacityBeforeTween;
		protected float SavedSkewX;
		protected float SkewXBeforeTween;
		protected float SavedSkewY;
		protected float SkewYBeforeTween;
		/// <summary>
		/// Render textures and sprites used by OnUpdate to draw the subtree offscreen;
		/// ContentSprite is the only child left visible once a render has finished.
		/// </summary>
		protected CCRenderTexture ContentRenderTexture;
		protected CCRenderTexture BackgroundRenderTexture;
		protected CCSprite BackgroundSprite;
		protected CCSprite ContentSprite;
		protected CCRenderTexture SpareRenderTexture;
		protected CCSprite RenderedSprite;
		protected CCSprite OverlaySprite;
		protected CCFiniteTimeAction ScaleTweenAction, OpacityTweenAction, RotationTweenAction, SkewTweenAction;
		/// <summary>
		/// Action states returned by RunAction; IsDone decides whether a new animation stops, keeps
		/// or replaces them.
		/// </summary>
		protected CCActionState MoveAnimation, RotateAnimation, OpacityAnimation, ScaleAnimation;
		/// <summary>
		/// When set and still running outside an animation block, SetScaleXValue extends this
		/// action rather than assigning the scale.
		/// </summary>
		public ScaleActionStates.ScaleActionState ActiveScaleAction;
		public MoveActionStates.MoveActionState ActiveMoveAction;
		protected CCActionState SkewAnimation;
		protected bool SizeChanged;
		protected bool IsInteractive;
		protected bool IsClipping;
		protected bool IsTouchEnabled;
		protected bool IsDraggable;
		protected bool IsFocusable;
		protected bool IsHighlighted;
		protected bool IsSelected;
		protected bool IsPressed;
		protected bool NeedsRedraw;
		/// <summary>
		/// Set while OnUpdate renders this view into its textures; another OnUpdate call in that
		/// time returns at once.
		/// </summary>
		private bool isRendered = false;
		private int layerIndex = 0;
        private PolygonDrawing.PolygonDrawNode borderNode;
		public static CCApplication Application;
		/// <summary>
		/// True during an offscreen capture; VisitRenderer then leaves child visibility alone so
		/// the real children are drawn into the texture.
		/// </summary>
		private static bool isCaching;
		/// <summary>
		/// True only while AnimateInternal runs the animation closure and builds actions; setters
		/// then record targets instead of stopping or extending running actions.
		/// </summary>
		private static bool isAnimating;
		private static bool scaleChanged;
		/// <summary>
		/// Reset to 0 by every immediate AnimateInternal call before the closure runs, so a bounded
		/// repeat must be set from inside the closure; 0 with the Repeat option means repeat
		/// forever.
		/// </summary>
		private static uint repeatCount;
		/// <summary>
		/// Touch/view pairs created on first RegisterTouch; RegisterTouch keeps each touch and each
		/// view in at most one pair.
		/// </summary>
		private static List<Tuple<CCTouch, UiView>> touches;
		/// <summary>
		/// Non-null only during an immediate AnimateInternal call, so TrackAnimation records views
		/// only then.
		/// </summary>
		private static List<UiView> animatingViews;
		/// <summary>
		/// Position in the superview's content space with its origin at the superview's bottom-left
		/// corner; the node's own Position is this value taken relative to the superview's anchor
		/// point.
		/// </summary>
		private CCPoint position;
		/// <summary>
		/// Bounds in the view's own units; frameRect is the rectangle it occupies in the superview,
		/// and ApplyScale sets the base scale to the frame/content size ratio times the user scale.
		/// </summary>
		private BriroVia.CGRect contentRect;
		private BriroVia.CGRect frameRect;
		private bool hidden;
		private float opacity;
		/// <summary>
		/// Sprite that SetContentRect scales to fill the bounds and that the skew setters skew.
		/// </summary>
		private Sprites.RotatedSprite contentNode;
		private float skewX;
		private float skewY;
		private string fullName;
		private float scaleX;
		private float scaleY;
		private bool contentOnly;
		private bool cascade;
		private bool userInteractionEnabled;
		private UiView parentView;
		/// <summary>
		/// Index 0 is the back and the last entry the front; HitTest tests from the last entry
		/// down.
		/// </summary>
		private CCRawList<UiView> subviews;
		public Frames.FrameNode attachment;
		private CCColor4B borderColor;
		private string nameTag;

		protected bool GetNeedsRedraw()
		{
			return NeedsRedraw;
		}

		protected void SetNeedsRedraw(bool value)
		{
			NeedsRedraw = value;
		}

		public int GetLayerIndex()
		{
			return layerIndex;
		}

		public void SetLayerIndex(int index)
		{
			layerIndex = index;
		}

		public void MarkForRedraw()
		{
			SetNeedsRedraw(true);
		}
		public Sprites.RotatedSprite GetContentNode()
		{
			return contentNode;
		}
		public void SetContentNode(Sprites.RotatedSprite node)
		{
			contentNode = node;
		}
		public bool GetContentOnlyFlag()
		{
			return contentOnly;
		}
		public void SetContentOnlyFlag(bool value)
		{
			contentOnly = value;
		}
		/// <summary>位置</summary>
		public CCPoint GetPositionValue()
		{
			return position;
		}
		/// <summary>位置</summary>
		public void ApplyPosition(CCPoint point)
        {
			// Redraw is marked only for a real change, but the view is still recorded for
			// animation and the geometry recomputed.
			if (!position.Equals(point))
            {
				SetNeedsRedraw(true);
            }
			TrackAnimation(this);
			IsMoving = true;
			position = point;
			// Converts from superview bottom-left space to the node Position relative to the
			// superview anchor; e.g. superview bounds 200x100 with anchor (0.5, 0.5) turn (120,
			// 70) into (20, 20). Without a superview the node Position becomes (0, 0).
			CCPoint newPosition = FindSuperview() == null ? new CCPoint(0, 0) : new CCPoint(point.X - FindSuperview().contentRect.size.Width * FindSuperview().AnchorPoint.X, point.Y - FindSuperview().contentRect.size.Height * FindSuperview().AnchorPoint.Y);
			// Frame origin is the position minus the anchor share of the bounds; bounds 40x20 with
			// anchor 0.5 at (120, 70) give a frame at (100, 60) of 40x20.
			frameRect = BriroVia.CGRect.Make(position.X - contentRect.size.Width * AnchorPoint.X, position.Y - contentRect.size.Height * AnchorPoint.Y, contentRect.size.Width, contentRect.size.Height);
			// Inside an animation block the node stays where it is and only the target is stored,
			// so AnimateInternal can tween from the old Position.
			if (isAnimating)
			{
				TargetPosition = newPosition;
			}
			else
			{
				// With no running move the node jumps straight to the new Position.
				if (ActiveMoveAction == null || ActiveMoveAction.IsDone)
				{
					Position = newPosition;
				}
				else
				{
					// A running move is redirected to the new end point instead of being replaced.
					TargetPosition = newPosition;
					ActiveMoveAction.SetEndPosition(newPosition);
				}
			}
		}
		/// <summary>フレーム（拡大縮小）</summary>
		public BriroVia.CGRect GetContentRect()
		{
			return contentRect;
		}
		/// <summary>フレーム（拡大縮小）</summary>
		public void SetContentRect(BriroVia.CGRect rect)
		{
			contentRect = rect;
			// The attachment must exist before the first call, which is why the constructor
			// creates it before calling this method.
			attachment.SetContentBounds(rect);
			SetNeedsRedraw(true);
			if (GetContentNode() != null)
			{
				// The content node is stretched to the bounds; a 64-unit-wide texture in bounds
				// 128 wide gets ScaleX 2.
				GetContentNode().ScaleX = rect.size.Width / GetContentNode().ContentSize.Width;
				GetContentNode().ScaleY = rect.size.Height / GetContentNode().ContentSize.Height;
			}
			SizeChanged = true;
			// A view with no frame yet takes its bounds as frame at the origin, so the
			// frame/content ratio starts at 1.
			if (frameRect.size.Width == 0)
			{
				frameRect = BriroVia.CGRect.Make(0, 0, rect.size.Width, rect.size.Height);
			}
			ApplyScale();
		}
		/// <summary>フレーム（座標とサイズ）</summary>
		public BriroVia.CGRect GetFrameRect()
        {
			return frameRect;
		}
		/// <summary>フレーム（座標とサイズ）</summary>
		public void SetFrameRect(BriroVia.CGRect rect)
        {
			SetNeedsRedraw(true);
			// The position is the frame origin plus the anchor share of its size; frame (10, 20,
			// 100, 50) with anchor 0.5 gives (60, 45).
			ApplyPosition(new CCPoint(rect.origin.X + rect.size.Width * AnchorPoint.X, rect.origin.Y + rect.size.Height * AnchorPoint.Y));
			// ApplyPosition rebuilt the frame from the bounds, so the given rect is stored
			// afterwards; its size may differ from the bounds and that ratio becomes the scale.
			frameRect = rect;
			// First frame on a view without bounds makes the bounds the frame size, so the scale
			// ratio is 1.
			if (contentRect.size.Width == 0)
			{
				contentRect = BriroVia.CGRect.Make(0, 0, rect.size.Width, rect.size.Height);
			}
			ApplyScale();
		}
		public bool GetHidden()
        {
			return hidden;
		}
		public void SetHidden(bool value)
		{
			// Visible is reassigned even when the flag does not change; AddSubview calls this with
			// the current value to reapply visibility.
			Visible = !value;
			if (hidden != value)
			{
				SetNeedsRedraw(true);
				hidden = value;
			}
		}
		public bool GetCascade()
		{
			return cascade;
		}
		public void SetCascade(bool value)
		{
			cascade = value;
		}
		public bool GetUserInteractionEnabled()
		{
			return userInteractionEnabled;
		}
		public void SetUserInteractionEnabled(bool value)
		{
			userInteractionEnabled = value;
		}
		public void SetInteractive(bool value) => SetUserInteractionEnabled(value);
		public UiView GetParentView()
		{
			return parentView;
		}
		public void SetParentView(UiView view)
		{
			parentView = view;
		}
		public CCRawList<UiView> GetSubviewList()
        {
			return new CCRawList<UiView>(subviews, false);
		}

		public CCColor4B GetBorderColor()
		{
			return borderColor;
		}
		public void SetBorderColor(CCColor4B value)
		{
			// An unchanged color returns before rebuilding the border node.
			if (borderColor == value)
			{
				return;
			}
			borderColor = value;
			if (borderNode != null)
			{
				// The border node is rebuilt from the current bounds each time the color changes.
				RemoveChild(borderNode, true);
			}
			borderNode = new PolygonDrawing.PolygonDrawNode(contentRect);
			List<CCPoint> list = new List<CCPoint>();
			// Four corners of the bounds centred on the view's origin, in counter-clockwise order.
			list.Add(new CCPoint(-contentRect.size.Width / 2, -contentRect.size.Height / 2));
			list.Add(new CCPoint(contentRect.size.Width / 2, -contentRect.size.Height / 2));
			list.Add(new CCPoint(contentRect.size.Width / 2, contentRect.size.Height / 2));
			list.Add(new CCPoint(-contentRect.size.Width / 2, contentRect.size.Height / 2));
			// Byte channels are mapped to the 0-1 range used by CCColor4F.
			borderNode.SetFillColor(new CCColor4F(borderColor.R / 255f, borderColor.G / 255f, borderColor.B / 255f, borderColor.A / 255f));
			borderNode.SetPoints(list.ToArray());
			AddChildNode(borderNode);
			// Negative z-order draws the border behind children added at z-order 0.
			borderNode.ZOrder = -1;
		}
		public string GetNameTag()
		{
			return nameTag;
		}
		public void SetNameTag(string value)
		{
			nameTag = value;
		}
		public bool ReadUserInteractionEnabled()
			=> GetUserInteractionEnabled();
		public void WriteUserInteractionEnabled(bool value)
			=> SetUserInteractionEnabled(value);
		public float GetOpacityValue()
		=> opacity;
		public void SetOpacityValue(float value)
		{
			TrackAnimation(this);
			if (!GetHidden())
			{
				// Zero opacity hides the node, but a view hidden by SetHidden stays invisible
				// whatever the opacity.
				Visible = !(value == 0);
			}
			SetNeedsRedraw(true);
			IsOpacityAnimating = true;
			opacity = value;
			// Opacity 0-1 is scaled and clamped to 0-255 before the cast, which truncates; 0.5
			// gives 127.5 and then 127, 1.4 gives 255.
			float b = 255 * opacity;
			if (b < 0)
				b = 0;
			else if (b > 255)
				b = 255;
			if (borderNode != null)
			{
				SetBorderColor(GetBorderColor());
			}
			Opacity = (byte)b;
		}
		public UiView GetSuperview()
			=> FindSuperview();
		public void AssignSuperview(UiView view)
			=> SetSuperviewInternal(view);
		public UiView FindSuperview()
        {
			// The direct parent is the superview; otherwise the grandparent is used, for a view
			// placed inside an intermediate node that is not a view.
			if (Parent is UiView)
			{
				return (UiView)Parent;
			}
			if (Parent?.Parent is UiView)
			{
				return (UiView)Parent.Parent;
			}
			return null;
        }
		public void SetSuperviewInternal(UiView view)
			=> SetSuperviewInternal(view);
		public float GetSkewX()
		{
			return skewX;
		}
		public void SetSkewX(float value)
		{
			SetNeedsRedraw(true);
			TrackAnimation(this);
			IsSkewing = true;
			skewX = value;
			// The content node, if any, is skewed to match.
			if (GetContentNode() != null)
			{
				GetContentNode().SetSkewAngleX(skewX);
			}
		}
		public float GetSkewY()
		{
			return skewY;
		}

		public void SetSkewY(float value)
		{
			SetNeedsRedraw(true);
			TrackAnimation(this);
			IsSkewing = true;
			skewY = value;
			if (GetContentNode() != null)
			{
				GetContentNode().SetSkewAngleY(skewY);
			}
		}
		public UiView()
		{
			// The order matters: the attachment is created before SetContentRect uses it, the
			// frame is zeroed so SetContentRect replaces it with the bounds, and the position is
			// applied before the AnchorPoint setter reapplies it.
			NeedsLayout = true;
			IsOpacityCascaded = true;
			NeedsDisplay = true;
			scaleX = scaleY = 1.0f;
			attachment = new Frames.FrameNode(this);
			SetUserInteractionEnabled(true);
			frameRect = new BriroVia.CGRect(0, 0, 0, 0);
			SetContentRect(new BriroVia.CGRect(0, 0, 0, 0));
			ApplyPosition(new CCPoint(0, 0));
			AnchorPoint = new CCPoint(0.5f, 0.5f);
			AddChildNode(attachment);
			attachment.SetAnchor(new CCPoint(0.5f, 0.5f));
			subviews = new CCRawList<UiView>(false);
			SetOpacityValue(1f);
			IgnoreAnchorPointForPosition = false;
			MarkNeedsLayout();
			ContentSize = new CCSize(0, 0);
			// OnUpdate runs every frame from here on; Dispose unschedules it.
			Schedule(OnUpdate);
		}
		public UiView(BriroVia.CGRect frame) : this()
		{
			// The frame is stored first so SetContentRect keeps it instead of replacing a
			// zero-width frame; SetFrameRect then positions the view from it.
			frameRect = frame;
			SetContentRect(BriroVia.CGRect.Make(0, 0, frame.size.Width, frame.size.Height));
			SetFrameRect(frame);
			attachment.SetContentBounds(contentRect);
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			UnscheduleAll();
			// Each subview is detached, removed from the node tree and disposed along with this
			// view.
			foreach (UiView item in subviews)
			{
				item.RemoveFromSuperview();
				item.Dispose();
			}
		}
		public void AssignNameTags()
		{
			foreach (UiView view in CollectDescendants())
			{
				if (view is BriroVia.ObjectView)
				{
					// Keeps the text before the first '+'; "door+2" becomes "door", and a tag
					// without '+' is left as it is.
					string[] array = view.GetNameTag().Split('+');
					view.SetNameTag(array[0]);
				}
			}
		}
		public string GetNameSuffix()
		{
			if (fullName != null)
			{
				// Returns the piece after the first '+'; "a+b+c" gives "b", and a name without '+'
				// gives null.
				string[] parts = fullName.Split('+');
				if (parts.Length > 1)
				{
					return parts[1];
				}
			}
			return null;
		}
		public void SetRotationValue(float angle)
		{
			// The public angle is the negated node Rotation, so GetRotationValue and
			// SetRotationValue turn the opposite way from CocosSharp's rotation.
			if (RotationX == -angle)
			{
				return;
			}
			SetNeedsRedraw(true);
			TrackAnimation(this);
			IsRotating = true;
			// Outside an animation block a running rotation tween is stopped so it cannot
			// overwrite the angle set here.
			if (!isAnimating && RotateAnimation != null && !RotateAnimation.IsDone)
			{
				StopAction(RotateAnimation);
				RotateAnimation = null;
			}
			Rotation = -angle;
		}
		public float GetRotationValue()
		{
			return -RotationX;
		}
		private void ApplyScale()
		{
			// With no frame only the user scale applies; otherwise a frame 200 wide over bounds
			// 100 wide with user scale 1.5 gives base ScaleX 3.
			if (frameRect.size.Width == 0)
			{
				base.ScaleX = scaleX;
				base.ScaleY = scaleY;
			}
			else
			{
				base.ScaleX = frameRect.size.Width / contentRect.size.Width * scaleX;
				base.ScaleY = frameRect.size.Height / contentRect.size.Height * scaleY;
			}
		}
		/// <summary>
		/// The property exposes only the user scale, not the node's effective scale; setting it
		/// reapplies the frame ratio.
		/// </summary>
		public override float ScaleX
		{
			get
            {
				return scaleX;
			}
			set
            {
				if (scaleX != value)
				{
					SetNeedsRedraw(true);
				}
				scaleX = value;
				ApplyScale();
			}
		}
		public override float ScaleY
		{
			get
            {
				return scaleY;
			}
			set
            {
				if (scaleY != value)
				{
					SetNeedsRedraw(true);
				}
				scaleY = value;
				ApplyScale();
			}
		}
		public float GetScaleXValue()
		{
			return scaleX;
		}
		/// <summary>
		/// Sets both axes to the same value despite the name.
		/// </summary>
		public void SetScaleXValue(float value)
		{
			if (scaleX != value || scaleY != value)
			{
				SetNeedsRedraw(true);
			}
			TrackAnimation(this);
			IsScaling = true;
			scaleChanged = true;
			// Outside an animation block a running scale action gets its end scale changed instead
			// of the scale jumping.
			if (!isAnimating && ActiveScaleAction != null && !ActiveScaleAction.IsDone)
			{
				ActiveScaleAction.ExtendScaleTo(0, value, value);
			}
			else
			{
				scaleX = value;
				scaleY = value;
			}
			ApplyScale();
			scaleChanged = false;
		}
		public void ResetTransform()
		{
			SetNeedsRedraw(true);
			SetScaleXValue(1);
			SetRotationValue(0);
			// These assign the node's SkewX and SkewY properties, not SetSkewX and SetSkewY, so
			// the skewX and skewY fields and the content node's skew keep their values.
			SkewX = 0;
			SkewY = 0;
		}
		public void AddChildNode(CCNode node)
		{
			base.AddChild(node, 0);
			// Children sit at the view's centre measured from its anchor; anchor (0, 0) with
			// bounds 100x50 places a child at (50, 25).
			node.Position = new CCPoint((0.5f - AnchorPoint.X) * GetContentRect().size.Width, (0.5f - AnchorPoint.Y) * GetContentRect().size.Height);
			if (node is Sprites.RotatedSprite)
			{
				((Sprites.RotatedSprite)node).SetSkewAngleX(skewX);
				((Sprites.RotatedSprite)node).SetSkewAngleY(skewY);
				((Sprites.RotatedSprite)node).SetPivotPoint(AnchorPoint);
			}
		}
		public override CCPoint AnchorPoint
		{
			set
			{
				SetNeedsRedraw(true);
				base.AnchorPoint = value;
				// Reapplying the position recomputes the anchor-relative node Position for the new
				// anchor.
				ApplyPosition(GetPositionValue());
				if (Children == null)
					return;
				foreach (CCNode obj in Children)
				{
					if (!(obj is UiView))
					{
						if (obj == GetContentNode())
						{
							// The content node is re-centred for the new anchor; other plain nodes
							// keep their positions.
							obj.Position = new CCPoint((0.5f - value.X) * GetContentRect().size.Width, (0.5f - value.Y) * GetContentRect().size.Height);
						}
						continue;
					}

					if (obj is Sprites2.SequenceSprite)
						continue;

					if (obj is Bags.PlayfieldLayer)
						continue;

					// Assigning the child's own anchor reruns its setter so it recomputes its
					// Position against this view's new anchor.
					obj.AnchorPoint = obj.AnchorPoint;
				}
			}
			get
            {
				return base.AnchorPoint;
			}
		}
		public void StopMoveAnimation()
		{
			StopAction(MoveAnimation);
			// Both the plain action state and the move action are stopped and dropped, so a later
			// animation starts fresh.
			StopAction(ActiveMoveAction);

			ActiveMoveAction = null;
			MoveAnimation = null;
			IsMoving = false;
		}
		public void StopScaleAnimation()
		{
			StopAction(ScaleAnimation);
			StopAction(ActiveScaleAction);

			ActiveScaleAction = null;
			ScaleAnimation = null;
			IsScaling = false;
		}

		public void StopRotateAnimation()
		{
			StopAction(RotateAnimation);

			RotateAnimation = null;
			IsRotating = false;
		}

		public virtual void AddSubview(UiView view)
        {
			// Adding a view to itself is ignored.
			if (view == this)
				return;
			SetNeedsRedraw(true);
			view.SetNeedsRedraw(true);
			if (view.FindSuperview() != null)
			{
				view.FindSuperview().SetNeedsRedraw(true);
			}
			// The view leaves the old superview's list first; RemoveFromParent is called without
			// cleanup so its schedules and running actions are kept across the move.
			view.DetachFromParentList();
			view.RemoveFromParent(false);
			AddChildNode(view);
			subviews.Add(view);
			// Reapplying the stored position computes the node Position against the new
			// superview's anchor and bounds.
			view.ApplyPosition(view.GetPositionValue());
			view.SetHidden(view.GetHidden());
			view.BumpLayerIndex();
        }
		public void BumpLayerIndex()
		{
			// Calls SetLayer twice with a net layer value that stays unchanged.
			attachment.SetLayer(attachment.GetLayer() - 1);
			attachment.SetLayer(attachment.GetLayer() + 1);
		}
		private void DetachFromParentList()
		{
			UiView parent = Parent as UiView;
			if (parent != null)
			{
				parent.subviews.Remove(this);
			}
		}
		/// <summary>
		/// Remove the current view from the superview (view tree).
		/// </summary>
		public virtual void RemoveFromSuperview()
        {
			SetNeedsRedraw(true);
			if (FindSuperview() != null)
			{
				FindSuperview().SetNeedsRedraw(true);
			}
			// The view's touch pairing and stored animation references are dropped before it
			// leaves the tree with cleanup.
			RemoveTouchesForView();
			ClearOpacityTween();
			ClearMoveAnimation();
			ClearSkewTween();
			ClearRotationTween();
			ClearScaleAnimation();
			DetachFromParentList();
			RemoveFromParent(true);
		}
		public CCRawList<UiView> GetDescendants()
        {
			return CollectDescendants();
		}
		public CCRawList<UiView> CollectDescendants()
		{
			// Pre-order walk with this view first; A holding B (which holds C) and D yields A, B,
			// C, D.
			var descendants = new CCRawList<UiView>(false)
			{
				this
			};
			foreach (UiView view in subviews)
			{
				descendants.AddRange(view.CollectDescendants());
			}
			return descendants;
		}
		public virtual void TouchesBegan(Input3.TouchEvent touchEvent)
        {
        }
		public virtual void TouchesMoved(Input3.TouchEvent touchEvent)
        {
        }
		public virtual void TouchesEnded(Input3.TouchEvent touchEvent)
        {
        }
		public void BringToFront(UiView view)
		{
			// The last subview index is the front, which HitTest checks first.
			view.MoveToIndex(view.FindSuperview().subviews.Count - 1);
		}
		public void BringSubviewToFront(UiView view) => BringToFront(view);
		public void BringToFront() => BringToFront(this);
		public void SendToBack(UiView view)
		{
			view.MoveToIndex(0);
		}
		public void InsertSubview(UiView view, int index)
		{
			AddSubview(view);
			// AddSubview appends at the front, then the view is moved to the requested index.
			view.MoveToIndex(index);
		}
		private void MoveToIndex(int index)
		{
			UiView view = FindSuperview();
			if (view == null)
			{
				return;
			}

			// The index counts positions after this view has been removed from the list.
			view.subviews.Remove(this);
			view.subviews.Insert(index, this);
			BumpLayerIndex();
		}
		public void MarkNeedsDisplay()
        {
			NeedsDisplay = true;
		}
		public void UpdateLayout(float dt)
        {
			// NeedsDisplay triggers LayoutSubviews; NeedsLayout reruns the AnchorPoint setter to
			// reposition children and calls DrawRect with a fixed 10x10 rect. Both flags are
			// cleared on every call.
			if (NeedsDisplay)
			{
				LayoutSubviews();
			}
			NeedsDisplay = false;
			if (NeedsLayout)
			{
				AnchorPoint = AnchorPoint;
				DrawRect(BriroVia.CGRect.Make(0, 0, 10, 10));
			}
			NeedsLayout = false;
		}
		public void MarkNeedsLayout()
		{
			NeedsLayout = true;
		}
		public virtual void LayoutSubviews()
        {
		}
		/// <summary>
		/// Draw a rectangle on the current view.
		/// </summary>
		/// <param name="rect"></param>
		public virtual void DrawRect(BriroVia.CGRect rect)
        {
		}
		public CCPoint ConvertPointToLocal(CCPoint point)
		{
			// Three steps: superview bottom-left space to anchor-relative space, through the
			// inverse of this node's local transform, then shifted so the origin is this view's
			// bottom-left corner. A superview is required.
			point = new CCPoint(point.X - FindSuperview().contentRect.size.Width * FindSuperview().AnchorPoint.X, point.Y - FindSuperview().contentRect.size.Height * FindSuperview().AnchorPoint.Y);
			CCAffineTransform newT = this.AffineLocalTransform;
			point = newT.Inverse.Transform(point);
			point = new CCPoint(point.X + GetContentRect().size.Width * AnchorPoint.X, point.Y + GetContentRect().size.Height * AnchorPoint.Y);
			return point;
		}
		public CCPoint ConvertPointToParent(CCPoint point)
		{
			// The inverse of ConvertPointToLocal: anchor-relative in this view, through the local
			// transform, then shifted to the superview's bottom-left origin.
			point = new CCPoint(point.X - GetContentRect().size.Width * AnchorPoint.X, point.Y - GetContentRect().size.Height * AnchorPoint.Y);
			CCAffineTransform newT = this.AffineLocalTransform;
			point = newT.Transform(point);
			point = new CCPoint(point.X + FindSuperview().contentRect.size.Width * FindSuperview().AnchorPoint.X, point.Y + FindSuperview().contentRect.size.Height * FindSuperview().AnchorPoint.Y);
			return point;
		}
		public CCPoint ConvertPointFromView(CCPoint point, UiView view)
		{
			if (view == null)
			{
				return new CCPoint(0, 0);
			}
			// Converts from the given view's space into this view's space; a null view gives (0,
			// 0).
			return view.ConvertPointBetweenViews(point, this);
		}
		public CCPoint ConvertPointBetweenViews(CCPoint point, UiView view)
		{
			if (view == this)
			{
				return point;
			}

			// The target view's scale is shrunk by the cosine of its skew for the conversion and
			// restored before returning; a 60 degree skew halves it.
			float savedX = view.ScaleX;
			float savedY = view.ScaleY;
			if (view.GetSkewX() != 0)
			{
				view.ScaleX = (float)(view.ScaleX * Math.Cos(view.GetSkewX() / 180d * Math.PI));
			}
			if (view.GetSkewY() != 0)
			{
				view.ScaleY = (float)(view.ScaleY * Math.Cos(view.GetSkewY() / 180d * Math.PI));
			}

			// Chain holds the target view and all its ancestors, nearest first.
			var chain = new CCRawList<UiView>(false);
			chain.Add(view);
			for (UiView ancestor = view.FindSuperview(); ancestor != null; ancestor = ancestor.FindSuperview())
			{
				chain.Add(ancestor);
			}

			// If this view is an ancestor of the target, no upward walk is needed.
			UiView common = chain.Contains(this) ? this : null;
			UiView current = common == null ? this : null;
			// Otherwise the point climbs from this view through each superview until it reaches
			// one in the chain, the common ancestor. With no shared ancestor it ends in the root's
			// space and is returned as is.
			while (current != null && current.FindSuperview() != null)
			{
				point = current.ConvertPointToParent(point);
				current = current.FindSuperview();
				if (chain.Contains(current))
				{
					common = current;
					current = null;
				}
			}

			// Reversed, the chain runs root first; each view after the common ancestor converts
			// the point down one level until it is in the target's space.
			chain.Reverse();
			bool below = false;
			for (int index = 0; index < chain.Count; index++)
			{
				UiView step = chain[index];
				if (below)
				{
					point = step.ConvertPointToLocal(point);
				}
				if (step == common)
				{
					below = true;
				}
			}

			if (view.GetSkewX() != 0)
			{
				view.ScaleX = savedX;
			}
			if (view.GetSkewY() != 0)
			{
				view.ScaleY = savedY;
			}
			return point;
		}
		public BriroVia.CGRect ConvertRectBetweenViews(BriroVia.CGRect rect, UiView view)
		{
			if (this == view)
			{
				return rect;
			}
			// Only the minimum and maximum corners are converted, so rotation does not widen the
			// result and a flipping transform can give a negative size.
			CCPoint origin = new CCPoint(BriroVia.CGRect.GetMinX(rect), BriroVia.CGRect.GetMinY(rect));
			CCPoint corner = new CCPoint(BriroVia.CGRect.GetMaxX(rect), BriroVia.CGRect.GetMaxY(rect));
			origin = ConvertPointBetweenViews(origin, view);
			corner = ConvertPointBetweenViews(corner, view);
			return BriroVia.CGRect.Make(origin.X, origin.Y, corner.X - origin.X, corner.Y - origin.Y);
		}
		public BriroVia.CGRect ConvertRectToView(BriroVia.CGRect rect, UiView view)
		{
			// Converts from the given view's space into this view's space.
			return view.ConvertRectBetweenViews(rect, this);
		}

		public static bool RegisterTouch(CCTouch touch, UiView view)
        {
			if (touches == null)
            {
				touches = new List<Tuple<CCTouch, UiView>>(10);
            }
			using (List<Tuple<CCTouch, UiView>>.Enumerator enumerator = touches.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Tuple<CCTouch, UiView> entry = enumerator.Current;
					// A touch already paired, or a view that already owns a touch, is refused with
					// false, so each view holds at most one touch.
					if (entry.Item1 == touch)
					{
						return false;
					}
					if (entry.Item2 == view)
					{
						return false;
					}
				}
			}
			touches.Add(new Tuple<CCTouch, UiView>(touch, view));
			return true;
        }
		public static Input.Touch.TouchTracker FindTouchTracker(CCTouch touch, TouchPhase.TouchPhase phase)
		{
			if (touches == null)
            {
				return null;
            }
			using (List<Tuple<CCTouch, UiView>>.Enumerator enumerator = touches.GetEnumerator())
			{
				Tuple<CCTouch, UiView> entry;
				while (true)
				{
					if (enumerator.MoveNext())
					{
						entry = enumerator.Current;
						if (entry.Item1 == touch)
						{
							break;
						}
						continue;
					}
					return null;
				}
				UiView item = entry.Item2;
				// A new tracker is built on every call; an unknown touch gives null.
				var tracker = new Input.Touch.TouchTracker
				{
					TargetNode = item
				};
				tracker.SetState(phase);
				tracker.SetTouch(touch);
				tracker.SetOriginPoint(touch.Location);
				tracker.SetLastPoint(touch.PreviousLocation);
				return tracker;
			}
        }
		public void RemoveTouchesForView()
		{
			if (touches == null)
            {
				return;
            }
			// Iterates a snapshot so removing the pair does not disturb the loop; RegisterTouch
			// allows one pair per view, so stopping at the first match removes them all.
			Tuple<CCTouch, UiView>[] array = touches.ToArray();
			for (int index = 0; index < array.Length; index++)
			{
				Tuple<CCTouch, UiView> entry = array[index];
				if (entry != null && entry.Item2 == this)
				{
					touches.Remove(entry);
					return;
				}
			}
		}
		public static void RemoveTouchesForTouch(CCTouch touch)
        {
			if (touches == null)
            {
				return;
            }
			// One pair per touch is allowed, so the first match is the only one.
			Tuple<CCTouch, UiView>[] array = touches.ToArray();
			for (int index = 0; index < array.Length; index++)
			{
				Tuple<CCTouch, UiView> entry = array[index];
				if (entry != null && entry.Item1 == touch)
				{
					touches.Remove(entry);
					return;
				}
			}
        }
		private static void TrackAnimation(UiView view)
		{
			// Records a view only during an animation block and only on its first change there;
			// the setter calling this must change its value and set its flag afterwards, or the
			// snapshot and flags would be wrong.
			if (animatingViews != null && !animatingViews.Contains(view))
			{
				animatingViews.Add(view);

				view.SavedScaleX = view.ScaleX;
				view.SavedScaleY = view.ScaleY;
				view.SavedPosition = view.Position;
				view.SavedOpacity = view.GetOpacityValue();
				view.SavedRotation = view.GetRotationValue();
				view.SavedSkewX = view.GetSkewX();
				view.SavedSkewY = view.GetSkewY();

				view.IsMoving = false;
				view.IsSkewing = false;
				view.IsOpacityAnimating = false;
				view.IsRotating = false;
				view.IsScaling = false;
			}
		}

		private static CCFiniteTimeAction ApplyEasing(CCFiniteTimeAction action, AnimationOptions.EaseType options, CCFiniteTimeAction reverse)
		{
			CCFiniteTimeAction result;
			// The options are masked to pick the curve; anything other than linear, ease-out or
			// ease-in-out falls to ease-in.
			AnimationOptions.EaseType curve = options & AnimationOptions.EaseType.CurveLinear;

			if (curve == AnimationOptions.EaseType.CurveLinear)
			{
				result = action;
			}
			else if (curve == AnimationOptions.EaseType.CurveEaseOut)
			{
				result = new CCEaseOut(action, 2f);
			}
			else if (curve == AnimationOptions.EaseType.CurveEaseInOut)
			{
				result = new CCEaseSineInOut(action);
			}
			else
			{
				result = new CCEaseIn(action, 2f);
			}

			// Autoreverse appends the return action with the mirrored easing curve.
			if ((options & AnimationOptions.EaseType.Autoreverse) != 0)
			{
				CCFiniteTimeAction back;
				if (curve == AnimationOptions.EaseType.CurveLinear)
				{
					back = reverse;
				}
				else if (curve == AnimationOptions.EaseType.CurveEaseOut)
				{
					back = new CCEaseIn(reverse, 2f);
				}
				else if (curve != AnimationOptions.EaseType.CurveEaseInOut)
				{
					back = new CCEaseOut(reverse, 2f);
				}
				else
				{
					back = new CCEaseInOut(reverse, 2f);
				}
				result = new CCSequence(result, back);
			}

			if ((options & AnimationOptions.EaseType.Repeat) != 0)
			{
				if ((options & AnimationOptions.EaseType.Autoreverse) == 0)
				{
					// Without autoreverse a repeat snaps back to the start in 0.01 s before the
					// next run; this changes the passed action's Duration.
					reverse.Duration = 0.01f;
					result = new CCSequence(result, reverse);
				}

				// A repeat count of 0 repeats forever.
				if (repeatCount != 0)
				{
					result = new CCRepeat(result, repeatCount);
				}
				else
				{
					result = new CCRepeatForever(result);
				}
			}

			return result;
		}
		public static void SetRepeatCount(uint count)
		{
			repeatCount = count;
		}
		public static void Animate(double duration, Action animation)
		{
			AnimateInternal(duration, 0, AnimationOptions.EaseType.CurveEaseInOut, animation, null);
		}
		public static void AnimateWithCompletion(double duration, Action animation, Action<bool> completion)
		{
			AnimateInternal(duration, 0, AnimationOptions.EaseType.CurveEaseInOut, animation, completion);
		}
		public static void RunTween(double duration, Action animation, Action<bool> completion) => AnimateWithCompletion(duration, animation, completion);
		public static void AnimateDelayed(double duration, Action animation) => Animate(duration, animation);
		public static void Schedule(double duration, double delay, AnimationOptions.EaseType options, Action animation, Action<bool> completion) => AnimateInternal(duration, delay, options, animation, completion);
		public static void ScheduleOnce(double delay, Action action) => new Scheduling.DelayedInvoker<UiView>(action, (float)delay);

		// The older version's names for the same members (its DHView), which its classes call.
		public static void Animate(double duration, double delay, AnimationOptions.EaseType options, Action animation, Action<bool> completion) => AnimateInternal(duration, delay, options, animation, completion);
		/// <summary>
		/// These forward to the members above.
		/// </summary>
		public static Input.Touch.TouchTracker GetFakeTouch(CCTouch touch, TouchPhase.TouchPhase phase) => FindTouchTracker(touch, phase);
		public static bool RegisterTouchView(CCTouch touch, UiView view) => RegisterTouch(touch, view);
		public static void TouchEnded(CCTouch touch) => RemoveTouchesForTouch(touch);
		/// <summary>
		/// UIKit-style properties over the getter and setter pairs above.
		/// </summary>
		public CCPoint Center { get => GetPositionValue(); set => ApplyPosition(value); }
		public BriroVia.CGRect Bounds { get => GetContentRect(); set => SetContentRect(value); }
		public float Alpha { get => GetOpacityValue(); set => SetOpacityValue(value); }
		public bool UserInteractionEnabled { get => GetUserInteractionEnabled(); set => SetUserInteractionEnabled(value); }
		public CCRawList<UiView> Subviews => GetSubviewList();

		/// <summary>
		/// Animation
		/// </summary>
		/// <param name="duration"></param>
		/// <param name="delay"></param>
		/// <param name="options"></param>
		/// <param name="animation"></param>
		/// <param name="completion"></param>
		public static void AnimateInternal(double duration, double delay, AnimationOptions.EaseType options, Action animation, Action<bool> completion)
		{
			// With a delay nothing runs now; a TimedAction holding the block, options and
			// completion is scheduled once after the delay.
			if (delay > 0)
			{
				var timer = new Animation.TimedAction((float)duration, options, animation, completion);
				Application.Scheduler.Schedule(timer.Update, timer, 0, 0, (float)delay, false);
				return;
			}

			// A fresh list lets setters called from the closure record their views.
			animatingViews = new List<UiView>();
			repeatCount = 0;
			isAnimating = true;
			animation();
			if (completion != null)
			{
				// An endless repeat never gets a completion; otherwise it fires 0.05 s after the
				// run ends, e.g. duration 0.3 with repeatCount 3 gives 0.95 s.
				if ((options & AnimationOptions.EaseType.Repeat) == 0 || repeatCount > 0)
				{
					float total = (float)(duration + delay);
					if (repeatCount > 0)
					{
						total = (float)(duration * repeatCount + delay);
					}

					var timer = new Animation.TimedAction(0, AnimationOptions.EaseType.CurveEaseInOut, null, completion);

					Application.Scheduler.Schedule(timer.Update, timer, 0, 0, (float)(total + 0.05), false);
				}
			}

			// Iterates a copy because the setters called below go through TrackAnimation, which
			// skips views already recorded.
			foreach (UiView view in new List<UiView>(animatingViews))
			{
				if (view.IsMoving)
				{
					bool keepRunning = false;
					// A running move already aimed at the same target keeps running; otherwise it
					// is stopped. Either way its end point becomes the start of the new tween.
					if (view.MoveAnimation != null && !view.MoveAnimation.IsDone)
					{
						if (view.TargetPosition == view.ActiveMoveAction.GetEndPosition())
						{
							keepRunning = true;
						}
						else
						{
							view.StopAction(view.MoveAnimation);
						}
						view.SavedPosition = view.ActiveMoveAction.GetEndPosition();
					}

					if (!keepRunning)
					{
						// The node is put back at the start and moves to the target recorded
						// inside the block.
						view.Position = view.SavedPosition;
						var moveTo = new MoveActions.MoveAction((float)duration, view.TargetPosition);
						CCFiniteTimeAction moveBack = new MoveActions.MoveAction((float)duration, view.SavedPosition);
						CCFiniteTimeAction moveAction = ApplyEasing(moveTo, options, moveBack);
						view.MoveAnimation = view.RunAction(moveAction);
					}
				}

				if (view.IsScaling)
				{
					// ScaleX here is the user scale set in the block; the view returns to the
					// snapshot and tweens to it.
					view.ScaleXBeforeTween = view.ScaleX;
					view.ScaleYBeforeTween = view.ScaleY;
					if (view.ScaleAnimation != null && !view.ScaleAnimation.IsDone)
					{
						view.StopAction(view.ScaleAnimation);
					}

					view.ScaleX = view.SavedScaleX;
					view.ScaleY = view.SavedScaleY;
					var scaleTo = new ScaleActions.ScaleAction((float)duration, view.ScaleXBeforeTween, view.ScaleYBeforeTween);
					CCFiniteTimeAction scaleBack = new ScaleActions.ScaleAction((float)duration, view.SavedScaleX, view.SavedScaleY);
					view.ScaleTweenAction = ApplyEasing(scaleTo, options, scaleBack);

					view.ScaleAnimation = view.RunAction(view.ScaleTweenAction);
				}

				if (view.IsRotating)
				{
					if (view.RotateAnimation != null && !view.RotateAnimation.IsDone)
					{
						view.StopAction(view.RotateAnimation);
					}

					// Reads the angle set in the block, restores the snapshot, then tweens the
					// node Rotation to the negated target.
					view.RotationBeforeTween = view.GetRotationValue();
					view.SetRotationValue(view.SavedRotation);
					var rotateTo = new CCRotateTo((float)duration, -view.RotationBeforeTween);
					CCFiniteTimeAction rotateBack = new CCRotateTo((float)duration, -view.SavedRotation);
					view.RotationTweenAction = ApplyEasing(rotateTo, options, rotateBack);

					view.RotateAnimation = view.RunAction(view.RotationTweenAction);
				}

				if (view.IsSkewing)
				{
					if (view.SkewAnimation != null && !view.SkewAnimation.IsDone)
					{
						view.StopAction(view.SkewAnimation);
					}

					// Each axis is read before it is restored so the values set in the block
					// become the tween targets.
					view.SkewXBeforeTween = view.GetSkewX();
					view.SetSkewX(view.SavedSkewX);
					view.SkewYBeforeTween = view.GetSkewY();
					view.SetSkewY(view.SavedSkewY);
					var skewTo = new DualFloatActions.DualFloatAction((float)duration, view.SkewXBeforeTween, view.SkewYBeforeTween);
					CCFiniteTimeAction skewBack = new DualFloatActions.DualFloatAction((float)duration, view.SavedSkewX, view.SavedSkewY);
					view.SkewTweenAction = ApplyEasing(skewTo, options, skewBack);
					view.SkewAnimation = view.RunAction(view.SkewTweenAction);
				}

				if (view.IsOpacityAnimating)
				{
					bool unchanged = false;
					// Opacity is skipped only when no fade is running and the value did not
					// change.
					if (view.OpacityAnimation == null || view.OpacityAnimation.IsDone)
					{
						if (view.GetOpacityValue() == view.SavedOpacity)
						{
							unchanged = true;
						}
					}

					if (!unchanged)
					{
						view.StopAction(view.OpacityAnimation);
						view.OpacityBeforeTween = view.GetOpacityValue();
						view.SetOpacityValue(view.SavedOpacity);
						var fadeTo = new FloatToActions.FloatToAction((float)duration, view.OpacityBeforeTween);
						FloatToActions.FloatToAction fadeBack = new FloatToActions.FloatToAction((float)duration, view.SavedOpacity);
						view.OpacityTweenAction = ApplyEasing(fadeTo, options, fadeBack);

						view.OpacityAnimation = view.RunAction(view.OpacityTweenAction);
					}
				}
			}

			isAnimating = false;
			animatingViews = null;
        }

		/// <summary>
		/// These Clear methods only drop the stored reference; they do not stop the action.
		/// </summary>
		private void ClearScaleAnimation()
		{
			ScaleAnimation = null;
		}

		private void ClearSkewTween()
        {
			SkewTweenAction = null;
		}

		private void ClearRotationTween()
		{
			RotationTweenAction = null;
		}
		private void ClearMoveAnimation()
        {
			MoveAnimation = null;
		}
		private void ClearOpacityTween()
		{
			OpacityTweenAction = null;
		}
		public void OnUpdate(float dt)
        {
			UpdateLayout(dt);
			// A finished scale animation is forgotten so a later direct change is not treated as
			// extending it.
			if (ScaleAnimation != null && ScaleAnimation.IsDone)
			{
				ClearScaleAnimation();
			}

			// When caching no longer applies but textures remain, the cache is torn down and the
			// real children are shown again, except hidden views.
			if (!GetCascade() && attachment.GetMasterFrame() == null && ContentRenderTexture != null)
			{
				foreach (CCNode child in Children)
				{
					child.Visible = !(child == ContentSprite);
					if (child is UiView && ((UiView)child).GetHidden())
					{
						child.Visible = false;
					}
				}
				RemoveChild(ContentSprite, true);
				ContentRenderTexture.Texture.Dispose();
				BackgroundRenderTexture.Texture.Dispose();
				ContentRenderTexture = null;
				BackgroundRenderTexture = null;
				BackgroundSprite.Texture.Dispose();
				BackgroundSprite = null;
			}

			// Offscreen rendering runs only for views with a master frame or cascade set.
			if (attachment.GetMasterFrame() == null && !GetCascade())
			{
				return;
			}
			if (isRendered)
			{
				return;
			}
			// Rendering waits while the animation queue is suspended.
			if (App.Animation.AnimationQueue.GetInstance().IsSuspended)
			{
				return;
			}
			isRendered = true;
			isCaching = true;

			// The textures and sprites are built once, sized to the bounds, and reused until
			// RefreshOverlay clears ContentRenderTexture.
			if (ContentRenderTexture == null)
			{
				BackgroundRenderTexture = new CCRenderTexture(contentRect.size, GetContentRect().size, CCSurfaceFormat.Color, default(CCDepthFormat), CCRenderTargetUsage.DiscardContents);
				if (!GetCascade())
				{
					ContentRenderTexture = new CCRenderTexture(contentRect.size, GetContentRect().size, CCSurfaceFormat.Color, default(CCDepthFormat), CCRenderTargetUsage.DiscardContents);
					RenderedSprite = ContentRenderTexture.Sprite;
					ContentRenderTexture.Sprite.IsAntialiased = true;
				}
				BackgroundSprite = new CCSprite();
				ContentSprite = new CCSprite();
				ContentSprite.IsOpacityCascaded = true;
				AddChildNode(ContentSprite);
				if (GetContentNode() != null)
				{
					ContentSprite.ZOrder = GetContentNode().ZOrder - 10;
				}
				if (!GetCascade())
				{
					OverlaySprite.BlendFunc = CCBlendFunc.Opaque;
				}
				ContentSprite.BlendFunc = new CCBlendFunc(1, 0);
				ContentSprite.Position = new CCPoint(-contentRect.size.Width * AnchorPoint.X, -contentRect.size.Height * AnchorPoint.Y);
			}

			// The subtree is re-rendered only if any view in it asked for a redraw; every flag
			// found is cleared here.
			bool upToDate = true;
			foreach (UiView view in CollectDescendants())
			{
				if (view.GetNeedsRedraw())
				{
					upToDate = false;
					view.SetNeedsRedraw(false);
				}
			}
			if (upToDate)
			{
				isRendered = false;
				isCaching = false;
				return;
			}

			// For the capture the real children are shown and the cached sprite hidden.
			foreach (CCNode child in Children)
			{
				child.Visible = !(child == ContentSprite);
				if (child is UiView && ((UiView)child).GetHidden())
				{
					child.Visible = false;
				}
			}
			IsOpacityCascaded = false;
			// The node is moved so its content lands inside the texture, with an extra half unit;
			// ApplyPosition below restores its Position.
			this.Position = new CCPoint(GetContentRect().size.Width * AnchorPoint.X + 0.5f, GetContentRect().size.Height * AnchorPoint.Y + 0.5f);
			BackgroundRenderTexture.BeginWithClear(0, 0, 0, 0, 1f, 0);
			Visit();
			BackgroundRenderTexture.End();
			BackgroundRenderTexture.ForceRender();
			BackgroundSprite.Texture = BackgroundRenderTexture.Texture;
			ApplyPosition(GetPositionValue());
			CCBlendFunc blendFunc = BackgroundSprite.BlendFunc;
			// In cascade mode the captured texture is shown directly; otherwise the overlay is
			// drawn and the capture drawn over it with the blend given here, and the previous
			// blend is put back.
			if (GetCascade())
			{
				ContentRenderTexture = BackgroundRenderTexture;
				ContentRenderTexture.Sprite.Texture.IsAntialiased = true;
			}
			else
			{
				ContentRenderTexture.Begin();
				OverlaySprite.Visit();
				BackgroundSprite.BlendFunc = new CCBlendFunc(772, 0);
				BackgroundSprite.Visit();
				BackgroundSprite.BlendFunc = blendFunc;
				ContentRenderTexture.End();
				ContentRenderTexture.ForceRender();
			}
			ContentSprite.Texture = ContentRenderTexture.Texture;
			// After rendering only the cached sprite stays visible.
			foreach (CCNode child in Children)
			{
				child.Visible = (child == ContentSprite);
			}
			IsOpacityCascaded = true;
			isRendered = false;
			isCaching = false;
		}

		protected override void VisitRenderer(ref CCAffineTransform worldTransform)
        {
			if (GetContentNode() != null)
			{
				// Antialiasing is turned off while the attachment is pinned.
				GetContentNode().Texture.IsAntialiased = !attachment.GetPinned();
			}

			// Views without a master frame, and any visit during a capture, leave visibility as it
			// is.
			if (attachment.GetMasterFrame() == null || isCaching)
			{
				return;
			}

			foreach (CCNode child in Children)
			{
				child.Visible = (child == ContentSprite);
			}

			if (GetContentNode() != null)
			{
				GetContentNode().Visible = !GetHidden();
			}
		}
		public void RefreshOverlay()
        {
			// Clearing the content texture makes the next OnUpdate rebuild the textures and
			// sprites; a master frame must be set.
			ContentRenderTexture = null;
			if (ContentSprite != null)
			{
				RemoveChild(ContentSprite, true);
			}
			OverlaySprite = attachment.GetMasterFrame().GetSprite();
			OverlaySprite.Position = new CCPoint(GetContentRect().size.Width / 2, GetContentRect().size.Height / 2);
		}
		public virtual UiView HitTest(CCPoint p)
        {
			// Disabled, hidden or fully transparent views are never hit, and neither is anything
			// below them.
			if (!GetUserInteractionEnabled())
			{
				return null;
			}
			if (GetHidden())
			{
				return null;
			}
			if (GetOpacityValue() == 0)
			{
				return null;
			}
			UiView result = null;
			// Subviews are tested front to back, each with the point converted into its own space,
			// so the deepest front-most view is returned.
			int num = subviews.Count;
			while (num > 0)
			{
				num--;
				result = subviews[num].HitTest(ConvertPointBetweenViews(p, subviews[num]));
				if (result != null)
				{
					return result;
				}
			}

			// The point is in this view's bounds space; only when no subview claims it is this
			// view's own rectangle checked.
			if (BriroVia.CGRect.ContainsPoint(GetContentRect(), p))
			{
				return this;
			}

			return null;
		}
	}
}
