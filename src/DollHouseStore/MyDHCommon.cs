/*
 * Hosts the root view in a CocosSharp layer and turns CocosSharp touch batches into the fake
 * touches and handlers of that view tree. GameScene builds the scene and flips and scales the root
 * view. The constructor wires the touch callbacks and a per-frame back-button poll. A touch that
 * begins is mapped into the first subview's coordinates, hit-tested and registered with DHView.
 * Later move and end events look up that registration and go either to the shared controller, for
 * object views, or to the view that was hit.
 */
using Claunia.PropertyList;
using CocosSharp;
using Java.IO;
using Microsoft.AppCenter.Analytics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xamarin.Essentials;
using Utils = Randomness.AppUtilities;
using DHHouse = GameData.ResourceCache;
using DHView = Nodes.UiView;
using DHButton = TouchInput.TouchSprite;
using FakeTouch = Input.Touch.TouchTracker;
using UITouchPhase = TouchPhase.TouchPhase;
using NSSet = Input3.TouchEvent;

namespace BriroVia
{
    internal class StageLayer : CCLayer
    {
        public DHView View { get; private set; }

        private CCEventListenerTouchAllAtOnce touchListener;

        public static CCScene GameScene(CCWindow mainWindow)
        {
            var scene = new CCScene(mainWindow);
            CCSize winSize = mainWindow.WindowSizeInPixels;
            var layer = new StageLayer();
            scene.AddChild(layer);
            layer.View = new DHView(CGRect.Make(0, 0, layer.BoundingBox.Size.Width, layer.BoundingBox.Size.Height));
            
            Utils.Log("bounding box " + layer.BoundingBox.Size.Width);
            // This flip is replaced further down, where ScaleY is set again together with the
            // scale factor.
            layer.View.ScaleY = -1;

            layer.AddChild(layer.View);
            layer.View.AnchorPoint = new CCPoint(0,0);
            float width = winSize.Width;
            float height = winSize.Height;

            // height ends up as the shorter window side whatever the orientation. For a 2340 by
            // 1080 window the scale is 1080/768 = 1.40625, negated on Y so the view stays flipped.
            if (width < height)
            {
                width = height;
                height = winSize.Width;
            }
            layer.View.ScaleX = height / 768.0f;
            layer.View.ScaleY = -height / 768.0f;
            return scene;
        }

        public StageLayer()
        {

            touchListener = new CCEventListenerTouchAllAtOnce();
            touchListener.OnTouchesBegan = OnTouchesBegan;
            touchListener.OnTouchesMoved = OnTouchesMoved;
            touchListener.OnTouchesEnded = OnTouchesEnded;
            // Cancelled touches take the same path as ended ones, so their registrations are
            // released as well.
            touchListener.OnTouchesCancelled = OnTouchesEnded;
            this.AddEventListener(touchListener);

            // Polled every frame. _backbuttondown makes the delegate's BackButton action run once
            // per press rather than on every frame the key is held, and it is cleared only after
            // the key is released.
            this.Schedule((dt) => {
                ButtonState backkey = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).Buttons.Back;
                if ((backkey == ButtonState.Pressed) && (!_backbuttondown))
                {
                    CCLog.Log("back button pressed");
                    _backbuttondown = true;
                    ((BriroViaAppDelegate)Window.Application.ApplicationDelegate).BackButton();
                }
                if ((_backbuttondown)&&(backkey != ButtonState.Pressed))
                {
                    _backbuttondown = false;
                }
            });
        }
        bool _backbuttondown;

        public void OnTouchesBegan(System.Collections.Generic.List<CCTouch> touches, CCEvent theEvent)
        {
            Utils.Log("OnTouchesBegan");
            if (touches.Count > 1)
            {
                Utils.Log("multiple touches");
            }
            foreach (CCTouch touch in touches)
            {
                // New touches are dropped while the room is moving and the app view accepts input.
                if ((DHHouse.Controller.IsRoomMoving())
                    && (DHHouse.Controller.StartViewController.Appview.UserInteractionEnabled))
                {
                    Utils.Log("Abandoning touch");
                    continue;
                }

                // A touch that already has a fake touch is skipped, so it is not registered or
                // dispatched a second time.
                if (DHView.GetFakeTouch(touch, UITouchPhase.Began) != null)
                {
                    continue;
                }
                CCPoint touchpoint = touch.LocationOnScreen;

                touchpoint = View.WorldToParentspace(touchpoint);
                float centrex = View.Subviews[0].Center.X;
                // X is shifted by how far the first subview's centre sits from 512, and Y is
                // negated to undo the flipped scale. With the centre at 612, a touch at X 700
                // becomes 600.
                float offset = (( centrex - 512f));
                touchpoint = new CCPoint((touchpoint.X - offset), -touchpoint.Y);
                DHView target = View.Subviews[0].HitTest(touchpoint);
                if (target != null)
                {
                    DHView targetView = target;
                    // For a tag-23 touch sprite, the sprite is made non-interactive for a moment
                    // so that hit-testing the root view can find what lies beneath it. An
                    // ObjectView found there takes the touch, and anything else leaves the touch
                    // on the button. The button's interaction is turned back on in either case.
                    if (targetView.Tag == 23) // This is a button
                    {
                        if (targetView is DHButton)
                        {
                            DHView originalTarget = targetView;
                            originalTarget.UserInteractionEnabled = false;
                            targetView = View.HitTest(touchpoint);
                            originalTarget.UserInteractionEnabled = true;
                            if (!(targetView is ObjectView))
                            {
                                targetView = originalTarget;
                            }
                        }
                    }
                    target = targetView;

                        Utils.Log("found touch view " + target.ToString());

                    // A touch is dispatched only if RegisterTouchView accepts it. Object views are
                    // routed to the shared controller, and every other view handles its own
                    // TouchesBegan.
                    if (DHView.RegisterTouchView(touch, target))
                    {
                        if (target is ObjectView)
                        {
                            DHHouse.Controller.TouchesBegan(new NSSet(DHView.GetFakeTouch(touch, UITouchPhase.Began)));
                        }
                        else
                        {
                            target.TouchesBegan(new NSSet(DHView.GetFakeTouch(touch, UITouchPhase.Began)));
                        }
                    }
                }
            }
        }

        void OnTouchesMoved(System.Collections.Generic.List<CCTouch> touches, CCEvent theEvent)
        {
            foreach (CCTouch touch in touches)
            {
                // Touches without a fake touch are ignored. The rest are routed the same way as in
                // OnTouchesBegan.
                FakeTouch fakeTouch = DHView.GetFakeTouch(touch, UITouchPhase.Moved);
                if (fakeTouch != null)
                {

                    if (fakeTouch.View is ObjectView)
                    {
                        DHHouse.Controller.DHTouchesMoved(new NSSet(fakeTouch));
                    } 
                    else
                    {
                        fakeTouch.View.TouchesMoved(new NSSet(fakeTouch));
                    }
                }
            }
        }

        void OnTouchesEnded(System.Collections.Generic.List<CCTouch> touches, CCEvent theEvent)
        {
            foreach (CCTouch touch in touches)
            {
                FakeTouch fakeTouch = DHView.GetFakeTouch(touch, UITouchPhase.Ended);
                if (fakeTouch != null)
                {

                    if (fakeTouch.View is ObjectView)
                    {
                        DHHouse.Controller.DHTouchesEnded(new NSSet(fakeTouch));

                    } else
                    {
                        fakeTouch.View.TouchesEnded(new NSSet(fakeTouch));
                    }
                }
                // DHView.TouchEnded is called for every ended or cancelled touch, whether or not
                // it had a fake touch, and only after the handlers have seen it.
                DHView.TouchEnded(touch);
            }
        }
    }
}
