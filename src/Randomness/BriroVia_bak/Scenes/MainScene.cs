/*
 * Feeds CocosSharp touches and the gamepad Back button into the app's UiView tree. CreateScene
 * builds a TouchLayer, gives it a root UiView that is mirrored vertically and scaled to the
 * window, and only then can touches be handled, since every touch handler reads that root.
 * Touch-begin hit-tests each touch and registers a tracker through UiView.RegisterTouch. Moved and
 * ended events look that tracker up again and send ObjectView targets to the current handler and
 * all other targets to the node itself.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using GameItems;
using Input.Touch;
using Input3;
using Localization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nodes;
using BriroVia;
using Randomness;
using TouchInput;
using Sx5g8ryKRQBOFXbx6FH;

namespace GameScenes
{
	class TouchLayer : CCLayer
	{
		UiView rootNode;
		/// <summary>
		/// Remembers that Back is being held, so the back action runs once per press and not on
		/// every frame.
		/// </summary>
		bool isBackButtonPressed;
		CCEventListenerTouchAllAtOnce touchListener;

		public UiView GetRootNode ()
		{
			return rootNode;
		}

		void SetRootNode (UiView view)
		{
			rootNode = view;
		}

		public TouchLayer ()
		{
			touchListener = new CCEventListenerTouchAllAtOnce ();
			touchListener.OnTouchesBegan = new Action<List<CCTouch>, CCEvent> (OnTouchesBegan);
			touchListener.OnTouchesMoved = new Action<List<CCTouch>, CCEvent> (OnTouchesMoved);
			touchListener.OnTouchesEnded = new Action<List<CCTouch>, CCEvent> (OnTouchesEndedCancelled);
			touchListener.OnTouchesCancelled = new Action<List<CCTouch>, CCEvent> (OnTouchesEndedCancelled);

			AddEventListener (touchListener, null);

			// Polls the gamepad on every scheduled update.
			Schedule (new Action<float> (ProcessGamepadButtons));
		}

		public static CCScene CreateScene (CCWindow sceneWindow)
		{
			var scene = new CCScene (sceneWindow);
			var windowSize = sceneWindow.WindowSizeInPixels;
			var layer = new TouchLayer ();

			scene.AddChild (layer, 0);

			layer.SetRootNode (new UiView (CGRect.Make (0f, 0f, layer.BoundingBox.Size.Width, layer.BoundingBox.Size.Height)));
			AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (7616) + layer.BoundingBox.Size.Width.ToString ());

			layer.GetRootNode ().ScaleY = -1f;
			layer.AddChild (layer.GetRootNode (), 0);
			layer.GetRootNode ().AnchorPoint = new CCPoint (0f, 0f);

			// The scale uses the shorter window side: 2048x1536 gives 1536 / 768 = 2, and the
			// negative ScaleY mirrors the y axis.
			var shortSide = windowSize.Height;

			if (windowSize.Width < windowSize.Height) {
				shortSide = windowSize.Width;
			}

			layer.GetRootNode ().ScaleX = shortSide / 768f;
			layer.GetRootNode ().ScaleY = -shortSide / 768f;

			return scene;
		}

		public void OnTouchesBegan (List<CCTouch> touches, CCEvent theEvent)
		{
			AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (7646));

			if (touches.Count > 1) {
				AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (7678));
			}

			foreach (var a in touches) {
				// While the current handler's active controller has interaction enabled, the touch
				// is skipped.
				if (ResourceCache.GetCurrentHandler ().HasActiveController () && ResourceCache.GetCurrentHandler ().GetActiveController ().GetView ().GetUserInteractionEnabled ()) {
					AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (7714));

					continue;
				}

				// A touch that already has a tracker is not registered a second time.
				if (UiView.FindTouchTracker (a, TouchPhase.TouchPhase.Began) != null) {
					continue;
				}

				var c = a.LocationOnScreen;

				c = GetRootNode ().WorldToParentspace (c);

				// Shifts x by the first subview's distance from 512 and negates y for the mirrored
				// root: with the subview at x 600, a touch at x 700 becomes x 612.
				var d = GetRootNode ().GetSubviewList () [0].GetPositionValue ().X - 512f;

				c = new CCPoint (c.X - d, -c.Y);

				var b = GetRootNode ().GetSubviewList () [0].HitTest (c);

				if (b == null) {
					continue;
				}

				var g = b;

				// For a TouchSprite on layer 23, its interaction is switched off to hit-test what
				// lies beneath it on the root, and the sprite stays the target unless that hit is
				// an ObjectView.
				if (g.GetLayerIndex () == 23) {
					if (g is TouchSprite) {
						var h = g;

						h.SetUserInteractionEnabled (false);
						b = GetRootNode ().HitTest (c);

						h.SetUserInteractionEnabled (true);
						if (!(b is ObjectView)) {
							b = h;
						}
					}
				}

				AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (7750) + b);

				// If registration fails, no began event is sent.
				if (!UiView.RegisterTouch (a, b)) {
					continue;
				}

				if (b is ObjectView) {
					ResourceCache.GetCurrentHandler ().ObjectTouchesBegan (new TouchEvent (new ValueFactory[] { UiView.FindTouchTracker (a, TouchPhase.TouchPhase.Began) }));

					continue;
				}

				b.TouchesBegan (new TouchEvent (new ValueFactory[] { UiView.FindTouchTracker (a, TouchPhase.TouchPhase.Began) }));
			}
		}

		void OnTouchesMoved (List<CCTouch> a, CCEvent b)
		{
			foreach (var c in a) {
				// Touches that have no tracker are ignored.
				TouchTracker d = UiView.FindTouchTracker (c, TouchPhase.TouchPhase.Moved);

				if (d == null) {
					continue;
				}

				if (d.TargetNode is ObjectView) {
					ResourceCache.GetCurrentHandler ().ObjectTouchesMoved (new TouchEvent (new ValueFactory[] { d }));

					continue;
				}

				d.TargetNode.TouchesMoved (new TouchEvent (new ValueFactory[] { d }));
			}
		}

		void OnTouchesEndedCancelled (List<CCTouch> a, CCEvent _)
		{
			foreach (var b in a) {
				TouchTracker c = UiView.FindTouchTracker (b, TouchPhase.TouchPhase.Ended);

				if (c != null) {
					if (c.TargetNode is ObjectView) {
						ResourceCache.GetCurrentHandler ().ObjectTouchesEnded (new TouchEvent (new ValueFactory[] { c }));
					} else {
						c.TargetNode.TouchesEnded (new TouchEvent (new ValueFactory[] { c }));
					}
				}

				// The trackers are removed for every ended or cancelled touch, even one that had
				// no tracker.
				UiView.RemoveTouchesForTouch (b);
			}
		}

		void ProcessGamepadButtons (float _)
		{
			GamePadState a = GamePad.GetState (PlayerIndex.One);
			GamePadButtons b = a.Buttons;

			if (b.Back == ButtonState.Pressed && !isBackButtonPressed) {
				CCLog.Log (ResourceStrings.DecryptResourceString (7788));
				isBackButtonPressed = true;

				((AppDelegate)this.Window.Application.ApplicationDelegate).GetBackAction () ();
			}

			// The flag clears only once Back is released, which allows the next press to fire.
			if (isBackButtonPressed && b.Back != ButtonState.Pressed) {
				isBackButtonPressed = false;
			}
		}
	}
}
