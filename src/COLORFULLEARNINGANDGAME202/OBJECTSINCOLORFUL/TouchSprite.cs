/*
 * A button-like view that passes touch events to callbacks registered per event type. There are
 * two kinds of callback: plain actions, and actions that receive the sprite itself. For each event
 * a plain handler, when present, runs and the context handler is skipped. When touch is enabled,
 * touch-down dims the sprite to half opacity and touch-end restores it. Where the touch is
 * released, tested against the content rect, decides between TouchUpInside and TouchUpOutside.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using BriroVia;
using Nodes;
using GameObjects;
using Sprites;
using Input3;
using Input.Touch;
using Randomness;
using Localization;


namespace TouchInput {
	class TouchSprite : UiView {
		#region PUBLIC VARIABLES	
		/// <summary>
		/// Both maps are created on the first registration and stay null until then, so every
		/// lookup checks for null first.
		/// </summary>
		private Dictionary<ButtonEventType, Action> handlers;
		private Dictionary<ButtonEventType, Action<TouchSprite>> contextHandlers;
		#endregion PUBLIC VARIABLES
		#region PRIVATE VARIABLES
		private object userData;
		private bool touchEnabled;
		public bool TouchEnabled() { return touchEnabled; }
		public void TouchEnabled(bool a) { touchEnabled = a; }
		private int tag;
		public int Tag() { return tag; }
		public void Tag(int a) { tag = a; }
		#endregion PRIVATE VARIABLES

		public TouchSprite() { touchEnabled = true; }
		public TouchSprite(CGRect a) : base(a) { touchEnabled = true; }
		/// <summary>
		/// Uses a cached sprite frame for the texture name when one exists and otherwise loads the
		/// texture by name. It then swaps out the old content node and sizes the content rect to
		/// the new sprite.
		/// </summary>
		public void ConfigureSprite(SpriteCache a, AlignmentMode alignment) {
			if (GetContentNode() != null) { GetContentNode().RemoveFromParent(); }
			CCSpriteFrame frame = SpriteCache.LoadSpriteFrame(a.GetTextureName());
			RotatedSprite sprite = null;
			if (frame != null) { sprite = new RotatedSprite(frame); }  else { sprite = new RotatedSprite(a.GetTextureName(), null); }
			SetContentNode(sprite);
			GetContentNode().Name = a.GetTextureName();
			GetContentNode().AnchorPoint = new CCPoint(0.5f, 0.5f);
			GetContentNode().ZOrder = -2;
			GetContentNode().FlipY = true;
			AddChildNode(GetContentNode());
			SetContentRect(CGRect.Make(0, 0, GetContentNode().ContentSize.Width, GetContentNode().ContentSize.Height));
		}

		/// <summary>
		/// Assigning through the indexer means a second registration for the same event type
		/// replaces the first.
		/// </summary>
		public void AddContextHandler(Action<TouchSprite> a, ButtonEventType eventType) {
			if (contextHandlers == null) { contextHandlers = new Dictionary<ButtonEventType, Action<TouchSprite>>(); }
			contextHandlers[eventType] = a;
		}
		/// <summary>
		/// Same replace-on-repeat rule as AddContextHandler, for plain actions.
		/// </summary>
		public void AddHandler(Action a, ButtonEventType eventType) {
			if (handlers == null) { handlers = new Dictionary<ButtonEventType, Action>(); }
			handlers[eventType] = a;
		}
		/// <summary>
		/// Dimming happens whether or not any handler exists. TouchEnabled governs only the opacity
		/// change, not dispatch.
		/// </summary>
		public override void TouchesBegan(TouchEvent touchEvent) {
			TouchTracker touch = touchEvent.GetTouch() as TouchTracker;
			if (TouchEnabled()) { SetOpacityValue(0.5f); }
			if (handlers != null && handlers.ContainsKey(ButtonEventType.TouchDown)) {
				handlers[ButtonEventType.TouchDown].Invoke();
				return;
			}
			if (contextHandlers != null && contextHandlers.ContainsKey(ButtonEventType.TouchDown)) { contextHandlers[ButtonEventType.TouchDown].Invoke(this); }
		}

		public override void TouchesMoved(TouchEvent touchEvent) { }

		public override void TouchesEnded(TouchEvent touchEvent) {
			// Opacity is restored before the interaction check, so the sprite does not stay dimmed
			// when interaction is disabled.
			if (TouchEnabled()) { SetOpacityValue(1); }
			if (!GetUserInteractionEnabled()) { return; }
			TouchTracker touch = touchEvent.GetTouch() as TouchTracker;
			// Converts the touch to the view's local coordinates, matching the origin-based
			// content rect used just below.
			CCPoint pos = touch.GetLocalTouchPoint(this);
			AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(7830) + pos.ToString());
			if (CGRect.ContainsPoint(GetContentRect(), pos)) {
				if (handlers != null && handlers.ContainsKey(ButtonEventType.TouchUpInside)) {
					handlers[ButtonEventType.TouchUpInside].Invoke();
					return;
				}
				if (contextHandlers == null) { return; }
				if (contextHandlers.ContainsKey(ButtonEventType.TouchUpInside)) {  contextHandlers[ButtonEventType.TouchUpInside].Invoke(this); }
				return;
			}
			// A release outside the content rect falls through to the TouchUpOutside handlers,
			// with the same plain-first order.
			if (handlers != null && handlers.ContainsKey(ButtonEventType.TouchUpOutside)) {
				handlers[ButtonEventType.TouchUpOutside].Invoke();
				return;
			}
			if (contextHandlers == null) { return; }
			if (contextHandlers.ContainsKey(ButtonEventType.TouchUpOutside)) {  contextHandlers[ButtonEventType.TouchUpOutside].Invoke(this); }
		}
	}
}
