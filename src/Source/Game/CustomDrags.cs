/*
 * Touch-drag handlers for specific game objects, each taking a TouchTracker and switching on its
 * phase to act on the touched ObjectView, its model object and the room view. Oxygen_mask and
 * Otoscope drag a Box2D body by moving a mouse joint's target to the touch converted into physics
 * units. The X-ray handlers write click and target values into the object's value store for other
 * code to read. Dogbasket, Plasticcup and Pizza reparent, restyle or copy objects when a touch
 * begins or ends.
 */
using System;
using System.Collections.Generic;
using Box2D.Dynamics;
using CocosSharp;
using Box2D.Dynamics.Joints;
using Box2D.Common;
using Nodes;
using Input.Touch;
using Localization;

namespace BriroVia {
    partial class CustomDrags {
        /// <summary>
        /// Shared static map from string keys to handlers with the same signature as the methods
        /// below; every caller sees the same instance.
        /// </summary>
        public static Dictionary<string, Func<TouchTracker, bool>> DelegateCache = new Dictionary<string, Func<TouchTracker, bool>>();
        /// <summary>
        /// Returns true after TouchBegan and false after TouchMoved, TouchEnded or TouchCancelled;
        /// it also returns false at once when the view has no physics body.
        /// </summary>
        public static bool Oxygen_mask(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;
            Box2D.Dynamics.b2Body objbody = sender.B2Body;
            if (objbody == null) return false;

            CCPoint newPoint = touch.GetLocalTouchPoint(sender.RoomView);

            switch(touch.State()){
                case(TouchPhase.TouchPhase.TouchBegan):
                    sender.Object.StartMoving();
                    if (sender.Object.Held){
                        sender.StartMoving();
                    }

                    objbody.SetAwake(true);

                    // The mouse joint is looked up from the model object's temp objects on every
                    // phase, so it must already exist under this key before the first touch.
                    Box2D.Dynamics.Joints.b2MouseJoint mouseJoint2 = (Box2D.Dynamics.Joints.b2MouseJoint) sender.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                    mouseJoint2.SetMaxForce(100f);
                    // Converts pixels to physics units at 90 per unit and flips Y with a 40 pixel
                    // offset: with content height 768 and touch (180, 300), the target is (2,
                    // 508/90 ≈ 5.64).
                    float startx = newPoint.X / 90;
                    float starty = (sender.RoomView.GetContentRect().Size.Height - newPoint.Y + 40)/90;
                    Box2D.Common.b2Vec2 start = new Box2D.Common.b2Vec2(startx, starty);
                    mouseJoint2.SetTarget(start);

                    // Locking rotation and zeroing the angle keeps the body upright for as long as
                    // the joint pulls it.
                    objbody.SetFixedRotation(true);
                    objbody.SetTransform(objbody.Position, 0);
                    break;
                case(TouchPhase.TouchPhase.TouchMoved):
                    Box2D.Dynamics.Joints.b2MouseJoint mouseJoint = (Box2D.Dynamics.Joints.b2MouseJoint) sender.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                    float posx = newPoint.X / 90;
                    float posy = (sender.RoomView.GetContentRect().Size.Height - newPoint.Y + 40)/90;
                    Box2D.Common.b2Vec2 temp = new Box2D.Common.b2Vec2(posx, posy);
                    mouseJoint.SetTarget(temp);
                    return false;
                case(TouchPhase.TouchPhase.TouchCancelled):
                case(TouchPhase.TouchPhase.TouchEnded):
                    Box2D.Dynamics.Joints.b2MouseJoint mouseJoint3 = (Box2D.Dynamics.Joints.b2MouseJoint) sender.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                    // A max force of zero leaves the joint in place but stops it pulling, and the
                    // body may rotate again.
                    mouseJoint3.SetMaxForce(0f);
                    objbody.SetFixedRotation(false);
                    sender.Object.StopMoving();
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same joint-drag pattern as Oxygen_mask, but with a stronger pull and extra
        /// work on release.
        /// </summary>
        public static bool Otoscope(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;
            Box2D.Dynamics.b2Body body = sender.B2Body;
            if (body == null) return false;

            CCPoint newPoint = touch.GetLocalTouchPoint(sender.RoomView);

            switch (touch.State()){
                case(TouchPhase.TouchPhase.TouchBegan):
                    sender.Object.StartMoving();
                    if (sender.Object.Held){
                        sender.StartMoving();
                    }

                    body.SetAwake(true);

                    Box2D.Dynamics.Joints.b2MouseJoint mouseJoint = (Box2D.Dynamics.Joints.b2MouseJoint)sender.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                    // Triples the pull of Oxygen_mask (300 against 100), so this body follows the
                    // finger harder.
                    mouseJoint.SetMaxForce(300f);
                    float startx = newPoint.X / 90;
                    float starty = (sender.RoomView.GetContentRect().Size.Height - newPoint.Y + 40) / 90;
                    Box2D.Common.b2Vec2 start = new Box2D.Common.b2Vec2(startx, starty);
                    mouseJoint.SetTarget(start);

                    body.SetFixedRotation(true);
                    body.SetTransform(body.Position, 0);
                    break;
                case(TouchPhase.TouchPhase.TouchMoved):
                    Box2D.Dynamics.Joints.b2MouseJoint mouseJoint2 = (Box2D.Dynamics.Joints.b2MouseJoint)sender.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                    float posx = newPoint.X / 90;
                    float posy = (sender.RoomView.GetContentRect().Size.Height - newPoint.Y + 40) / 90;
                    Box2D.Common.b2Vec2 temp = new Box2D.Common.b2Vec2(posx, posy);
                    mouseJoint2.SetTarget(temp);
                    return false;
                case(TouchPhase.TouchPhase.TouchCancelled):
                case(TouchPhase.TouchPhase.TouchEnded):
                    Box2D.Dynamics.Joints.b2MouseJoint mouseJoint3 = (Box2D.Dynamics.Joints.b2MouseJoint)sender.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                    mouseJoint3.SetMaxForce(0f);
                    body.SetFixedRotation(false);

                    // Only a release with the view's Y position below 500 runs this block; at 500
                    // or above the object is just dropped.
                    if (sender.GetPositionValue().Y < 500)
                    {
                        // Collects every room object named after this one plus " hands", then adds
                        // this object itself so it goes through the same loop.
                        string hands = sender.Object.Name + (" hands");
                        List<DHObject> handlist = sender.Object.Room.GetObjectsOfName(hands);
                        handlist.Add(sender.Object);
                        foreach (DHObject i in handlist) {
                            ObjectView humanObject = sender.RoomView.FindViewForObject(i);
                            Box2D.Dynamics.b2Fixture fixture = humanObject.B2Body.FixtureList;
                            // Walks the body's linked fixture list, so all of its fixtures become
                            // solid and none stay sensors.
                            while (fixture != null) {
                                fixture.IsSensor = false;
                                fixture = fixture.Next;
                            }
                            i.Z = 450;
                            // The draw depth is 200 times Z, so Z of 450 gives an attachment depth
                            // of 90000.
                            humanObject.attachment.SetZPosition(200 * (int)i.Z);
                        }
                    }

                    sender.Object.StopMoving();
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Drives a separate screen view stored as a temp object; the horizontal axis is the only
        /// one that follows the touch.
        /// </summary>
        public static bool Xray_machine_top(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;
            ObjectView screen = sender.Object.TempObject("touchglass1") as ObjectView;
            switch(touch.State()){
                case(TouchPhase.TouchPhase.TouchBegan):
                    // Stores the grab offset from the screen's horizontal centre: width 200 and
                    // local X 150 give click_x 50.
                    screen.Object.ValueValue("click_x", touch.GetLocalTouchPoint(screen).X - screen.Object.Width/2d);
                    // Zeroing the Y values keeps this control to horizontal motion only.
                    screen.Object.ValueValue("click_y", 0);
                    screen.Object.ValueValue("target_y", 0);
                    return true;
                case(TouchPhase.TouchPhase.TouchMoved):
                    // The target is read in the superview's coordinates, unlike the click offset,
                    // which is local to the screen.
                    screen.Object.ValueValue("target_x", (double)touch.GetLocalTouchPoint(screen.GetSuperview()).X);
                    break;
                case(TouchPhase.TouchPhase.TouchCancelled):
                case(TouchPhase.TouchPhase.TouchEnded):
                    screen.Object.ValueValue("target_x", 0);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Like Xray_machine_top but on both axes, and it acts on the touched view itself.
        /// </summary>
        public static bool Xray_machine(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;
            switch(touch.State()){
                case(TouchPhase.TouchPhase.TouchBegan):
                    sender.Object.ValueValue("click_x", touch.GetLocalTouchPoint(sender).X-sender.Object.Width/2d);
                    sender.Object.ValueValue("click_y", touch.GetLocalTouchPoint(sender).Y-sender.Object.Height/2d);
                    return true;
                case(TouchPhase.TouchPhase.TouchMoved):
                    sender.Object.ValueValue("target_x", (double)touch.GetLocalTouchPoint(sender.GetSuperview()).X);
                    sender.Object.ValueValue("target_y", (double)touch.GetLocalTouchPoint(sender.GetSuperview()).Y);
                    break;
                case(TouchPhase.TouchPhase.TouchCancelled):
                case(TouchPhase.TouchPhase.TouchEnded):
                    sender.Object.ValueValue("target_x", 0);
                    // On release the sound plays only if rotate was positive; rotate is then reset
                    // and the background sound muted, so a later release with no rotation stays
                    // silent.
                    if (sender.Object.Value("rotate") > 0) {
                        sender.RoomView.GetOrLoadSound(ResourceStrings.DecryptResourceString(25700), true).PlayAtVolume(0.5f);
                    }
                    sender.Object.ValueValue("rotate", 0);
                    sender.BackgroundSound.SetVolume(0f);
                    break;
            }
            return true;
        }

        /// <summary>
        /// The press toggles b_xraybutton45 once per touch and raises bwaiting; the release or
        /// cancel only lowers bwaiting, so the toggle persists.
        /// </summary>
        public static bool Xray_bed_button(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;
            switch(touch.State()){
                case(TouchPhase.TouchPhase.TouchBegan):
                    // The machine is found by its view name, so this button acts only in a room
                    // that contains a view named "50_Xray_machine".
                    ObjectView ViewObject = sender.RoomView.GetViewByName("50_Xray_machine");
                    ViewObject.Object.BoolValue("bwaiting",true);
                    ViewObject.Object.BoolValue("b_xraybutton45",!ViewObject.Object.Bool("b_xraybutton45"));
                    break;
                case(TouchPhase.TouchPhase.TouchEnded):
                case(TouchPhase.TouchPhase.TouchCancelled):
                    ObjectView ViewObject2 = sender.RoomView.GetViewByName("50_Xray_machine");
                    ViewObject2.Object.BoolValue("bwaiting",false);
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// Returns false for every phase and acts only on release.
        /// </summary>
        public static bool Plasticcup(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;

            switch(touch.State()){
                case(TouchPhase.TouchPhase.TouchEnded):
                case(TouchPhase.TouchPhase.TouchCancelled):
                    // The threshold is strict: strawpercent 10 gives "Plasticcup", 11 gives
                    // "StrawPlasticcup".
                    if (sender.Object.Value("strawpercent") > 10){
                        sender.Object.StringValue("state", "StrawPlasticcup");
                    }else{
                        sender.Object.StringValue("state", "Plasticcup");
                    }
                    break;
            }

            return false;
        }

        public static bool Dogbasket(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;
            // If a ghost view exists, all further work uses it instead of the touched view.
            if (sender.Ghost != null){
                sender = sender.Ghost;
            }
            DHObject holder = sender.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792));

            if (touch.State() == TouchPhase.TouchPhase.TouchBegan)
            {
                // Without a holder object, the touch is refused on both begin and end.
                if (holder == null) return false;

                UiView currentRoomView = sender.GetSuperview();
                // Removing and re-adding the view under the same parent makes it the last subview.
                sender.RemoveFromSuperview();
                currentRoomView.AddSubview(sender);
            }
            else if (touch.State() == TouchPhase.TouchPhase.TouchEnded || touch.State() == TouchPhase.TouchPhase.TouchCancelled)
            {
                if (holder == null) return false;

                UiView currentRoomView = sender.GetSuperview();
                sender.RemoveFromSuperview();
                currentRoomView.AddSubview(sender);
                sender.Object.StopMoving();
                sender.UpdateImage();

                // Takes the new X from where the view currently sits but keeps the model's Y, then
                // places the model there and syncs the view's position.
                sender.Object.Center = new CCPoint(sender.GetPositionValue().X, sender.Object.Center.Y);
                sender.Object.PlaceAt(sender.Object.Center);
                sender.UpdatePosition();
                sender.PlayDropSound();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Dispenses one copy per TouchBegan from a counter kept on the parent view's object.
        /// </summary>
        public static bool Pizza(TouchTracker touch){
            ObjectView sender = (ObjectView)touch.TargetNode;
            if (sender.Object.Moving)
            {
                return false;
            }

            ObjectView parentView = sender.GetSuperview() as ObjectView;
            if (parentView == null){ 
                return false; 
            }

            // Only proceeds when the holder is of the required type; any other holder makes it
            // return false.
            if (!sender.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(34654))) return false;

            int count = (int)parentView.Object.Value(ResourceStrings.DecryptResourceString(27338));
            // An empty counter returns true for any phase, before the phase is checked.
            if (count == 0) return true;

            if (touch.State() != TouchPhase.TouchPhase.TouchBegan) return false;

            // Place a copy of this object
            count--;
            // The count goes back both as a value and as the parent's state string, so a count of
            // 3 becomes 2 and the state becomes "2".
            parentView.Object.ValueValue(ResourceStrings.DecryptResourceString(27338), (double)count);
            parentView.Object.State = count.ToString();
            parentView.UpdateImage();

            // The copy gets its own view, goes into both the room view and the room model, and is
            // then held by the parent.
            DHObject dhObject = sender.Object.Copy();
            ObjectView newView = new ObjectView(dhObject);
            parentView.RoomView.AddChildView(newView);
            parentView.RoomView.Model.AddObject(dhObject);
            parentView.Hold(newView, ResourceStrings.DecryptResourceString(34676));

            // Clearing the state and refreshing the image changes how the original looks once a
            // copy has been taken.
            sender.Object.State = "";
            sender.UpdateImage();
            sender.RoomView.GetOrLoadSound(ResourceStrings.DecryptResourceString(34690), false);
            return false;
        }

    }
}
