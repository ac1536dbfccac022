/*
 * Plays a looping frame-by-frame animation over a list of sprites. Items builds one hidden frame
 * per sprite. StartSequence hides the static content node and schedules Advance at an even
 * interval, and each tick hides the current frame and reveals the next. StopSequence cancels the
 * schedule and shows the static node again. ApplyItem builds that static node from a sprite's
 * texture. Items must be set before StartSequence, because the tick interval and the frame indices
 * both depend on the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CocosSharp;
using BriroVia;
using Nodes;
using GameObjects;
using Frames;
using Sprites;


namespace Sprites2 {
	class SequenceSprite : UiView {
		#region PRIVATE VARIABLES
		private float timer;
		private SpriteCache currentItem;
		public bool isRunning;
		private List<SpriteCache> items;
		private int offset;
		private float duration;
		private int currentIndex;
		#endregion PRIVATE VARIABLES
		#region PUBLIC VARIABLES	
		public List<SpriteCache> Items() { return items; }
		/// <summary>
		/// Resets currentIndex to 0 and adds one hidden frame per item, sized to the current
		/// content rect, so frame indices line up with item indices for Advance.
		/// </summary>
		public void Items(List<SpriteCache> a) { items = a; currentIndex = 0; foreach (SpriteCache item in items) { FrameNode frame = new FrameNode(); frame.SetContentBounds(GetContentRect()); frame.SetContent(item.GetSprite()); frame.SetHidden(true); attachment.AddFrame(frame); frame.SetOffset(new CCPoint(0f, 0f)); } }
		public int Offset() { return offset; }
		public void Offset(int a) { offset = a; }
		public float Duration() { return duration; }
		public void Duration(float a) { duration = a; }
		public SequenceSprite() { }
		public SequenceSprite(CGRect a) : base(a) {}
		public SequenceSprite(SpriteCache a) { if (a != null) {  ApplyItem(a); } }
		public SpriteCache CurrentItem() { return currentItem; }
		/// <summary>
		/// Replaces any earlier content node with a sprite for the item's texture, drawn behind
		/// children at ZOrder -2 and flipped vertically, then sets the content rect to that
		/// sprite's size.
		/// </summary>
		public void ApplyItem(SpriteCache a) {
			currentItem = a;
			if (GetContentNode() != null) { GetContentNode().RemoveFromParent(); }
			SetContentNode(new RotatedSprite(currentItem.GetTextureName(), null));
			GetContentNode().Name = currentItem.GetTextureName();
			GetContentNode().AnchorPoint = new CCPoint(0.5f, 0.5f);
			GetContentNode().ZOrder = -2;
			GetContentNode().FlipY = true;
			AddChildNode(GetContentNode());
			SetContentRect(CGRect.Make(0, 0, GetContentNode().ContentSize.Width, GetContentNode().ContentSize.Height));
		}
		/// <summary>
		/// The guard prevents scheduling twice. The interval splits the total duration across
		/// items, so a duration of 2 with 4 items ticks every 0.5. Because Advance runs at once,
		/// the first frame shown is index 1.
		/// </summary>
		public void StartSequence() {
			if (isRunning) { return; }
			isRunning = true;
			Advance();
			Schedule(OnTick, duration / (items.Count()));
			GetContentNode().Visible = false;
		}
		public void StopSequence() {
			isRunning = false;
			Unschedule(OnTick);
			GetContentNode().Visible = true;
		}
		public void OnTick(float a) { Advance(); }
		/// <summary>
		/// Hides the shown frame, steps the index and wraps it past the end, so with 3 items the
		/// index goes 0, 1, 2, 0.
		/// </summary>
		public void Advance() {
			if (!isRunning) { return; }
			MarkForRedraw();
			attachment.GetChildFrames()[currentIndex].SetHidden(true);
			currentIndex += 1;
			if (currentIndex >= items.Count()) { currentIndex = 0; }
			attachment.GetChildFrames()[currentIndex].SetHidden(false);
		}
		#endregion PUBLIC VARIABLES
	}
}
