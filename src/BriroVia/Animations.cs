/*
 * Provides two static handlers that act on object views and their model objects. Car_init lays out
 * a car's named child views at fixed coordinates and moves several onto a frame child. It records
 * most of them on the car's model as temp objects under fixed keys. When a boolean flag is set, it
 * reads those records back and exchanges the layout of paired parts. Fuel_intake keeps a Box2D
 * mouse joint stored on a tank pulling its body toward the tank while that body is still and near.
 * Otherwise it destroys the joint and clears the tank's and body's values, so later calls return
 * early.
 */
using System.Collections.Generic;
using Audio;
using Box2D.Common;
using Box2D.Dynamics.Joints;
using CocosSharp;
using ExtensionMethods;
using Nodes;
using static Localization.ResourceStrings;

namespace BriroVia
{
    internal partial class Animations
    {

        //places the parts of the car on its frame and, when asked for, swaps the left and right side parts.
        public static void Car_init(ObjectView car)
        {
            // The reset below runs only while no view is recorded under this key, which the first
            // named part in the loop writes; after one full run, later calls skip straight to the
            // layout.
            if (car.Object.TempObject(DecryptResourceString(14806)) == null)
            {
                object parts = car.Object.ObjectValue(DecryptResourceString(14820));
                // A stored value that is not an Items.Bread is emptied in place as an ObjectList;
                // a Bread value is replaced by a new ObjectList built with 51 and written back
                // under the same key.
                if (!(parts is Items.Bread))
                    ((Collections2.ObjectList)parts).Clear();
                else
                {
                    parts = new Collections2.ObjectList(51);
                    car.Object.ObjectValue(DecryptResourceString(14820), parts);
                }
                // Only a car whose model center Y is above 500 gets this numeric value set to 1
                // and its X scale set to 1.
                if (car.Object.Center.Y > 500f)
                {
                    car.Object.ValueValue(DecryptResourceString(8220), 1d);
                    car.SetScaleXValue(1f);
                }
            }
            // The player is fetched with true and then muted by setting its volume to 0.
            AudioPlayer player = car.RoomView.GetPlayer(DecryptResourceString(12708), true);
            player.Volume = 0f;
            //get the frame the other parts are attached to
            ObjectView frame = null;
            foreach (ObjectView child_ove2 in car.GetSubviewList())
            {
                // Each direct child with this name is centered on the car's width and placed 10
                // above half its own height, e.g. car width 600 and child height 80 give (300,
                // 50); if several match, the last one becomes the frame.
                if (child_ove2 != null && child_ove2.Object.Name.IsEqualToString(DecryptResourceString(14832)))
                {
                    child_ove2.Object.Center = new CCPoint(car.Object.Width / 2f, child_ove2.Object.Height / 2f + 10f);
                    frame = child_ove2;
                    child_ove2.ApplyPosition(child_ove2.Object.Center);
                    child_ove2.SetCascade(true);
                }
            }
            // Iterating a copy of the descendants keeps the set of views fixed while AddSubview
            // re-parents some of them inside the loop.
            foreach (UiView node in new List<UiView>(car.CollectDescendants()))
            {
                ObjectView child_ove3 = node as ObjectView;
                if (child_ove3 == null)
                    continue;
                // Each branch sets a fixed center for one named part. If a frame was found, it
                // adds the part to the frame and lowers the position it reads back by 10 in Y. It
                // then records the part on the car, so the mirroring step below can find it.
                if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(14852)))
                {
                    child_ove3.Object.Center = new CCPoint(275f, 195f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    if (frame != null)
                    {
                        frame.AddSubview(child_ove3);
                        child_ove3.ApplyPosition(new CCPoint(child_ove3.GetPositionValue().X, child_ove3.GetPositionValue().Y - 10f));
                    }
                    // This key is the one checked at the top, so recording this part is what stops
                    // the reset from running again.
                    car.Object.TempObject(DecryptResourceString(14806), (object)child_ove3);
                    // Scale and z-order set the depth of each part: the first two use 0.9 and z
                    // 190, the next two 0.8 and z 170, and the last two frame parts 0.85 with z
                    // 180 or 181.
                    child_ove3.SetScaleXValue(0.9f);
                    child_ove3.attachment.SetZOrder(190);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(14876)))
                {
                    child_ove3.Object.Center = new CCPoint(140f, 200f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    if (frame != null)
                    {
                        frame.AddSubview(child_ove3);
                        child_ove3.ApplyPosition(new CCPoint(child_ove3.GetPositionValue().X, child_ove3.GetPositionValue().Y - 10f));
                    }
                    car.Object.TempObject(DecryptResourceString(14900), (object)child_ove3);
                    child_ove3.SetScaleXValue(0.9f);
                    child_ove3.attachment.SetZOrder(190);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(14914)))
                {
                    // This part and the next are the partners of the first two in the mirroring
                    // step, so the swap exchanges their 0.8 scale and z 170 with 0.9 and z 190.
                    child_ove3.Object.Center = new CCPoint(315f, 165f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    if (frame != null)
                    {
                        frame.AddSubview(child_ove3);
                        child_ove3.ApplyPosition(new CCPoint(child_ove3.GetPositionValue().X, child_ove3.GetPositionValue().Y - 10f));
                    }
                    car.Object.TempObject(DecryptResourceString(14938), (object)child_ove3);
                    child_ove3.SetScaleXValue(0.8f);
                    child_ove3.attachment.SetZOrder(170);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(14952)))
                {
                    child_ove3.Object.Center = new CCPoint(185f, 160f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    if (frame != null)
                    {
                        frame.AddSubview(child_ove3);
                        child_ove3.ApplyPosition(new CCPoint(child_ove3.GetPositionValue().X, child_ove3.GetPositionValue().Y - 10f));
                    }
                    car.Object.TempObject(DecryptResourceString(14976), (object)child_ove3);
                    child_ove3.SetScaleXValue(0.8f);
                    child_ove3.attachment.SetZOrder(170);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(14990)))
                {
                    child_ove3.Object.Center = new CCPoint(170f, 160f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    if (frame != null)
                    {
                        frame.AddSubview(child_ove3);
                        child_ove3.ApplyPosition(new CCPoint(child_ove3.GetPositionValue().X, child_ove3.GetPositionValue().Y - 10f));
                    }
                    car.Object.TempObject(DecryptResourceString(15020), (object)child_ove3);
                    child_ove3.SetScaleXValue(0.85f);
                    child_ove3.attachment.SetZOrder(180);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(15040)))
                {
                    child_ove3.Object.Center = new CCPoint(170f, 160f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    if (frame != null)
                    {
                        frame.AddSubview(child_ove3);
                        child_ove3.ApplyPosition(new CCPoint(child_ove3.GetPositionValue().X, child_ove3.GetPositionValue().Y - 10f));
                    }
                    car.Object.TempObject(DecryptResourceString(15068), (object)child_ove3);
                    child_ove3.SetScaleXValue(0.85f);
                    child_ove3.attachment.SetZOrder(180);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(15086)))
                {
                    child_ove3.Object.Center = new CCPoint(170f, 100f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    if (frame != null)
                    {
                        frame.AddSubview(child_ove3);
                        child_ove3.ApplyPosition(new CCPoint(child_ove3.GetPositionValue().X, child_ove3.GetPositionValue().Y - 10f));
                    }
                    car.Object.TempObject(DecryptResourceString(15106), (object)child_ove3);
                    child_ove3.SetScaleXValue(0.85f);
                    child_ove3.attachment.SetZOrder(181);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(15124)))
                {
                    // From here the parts stay on the car rather than the frame, and most get
                    // z-order 800000; the part at (375, 120) keeps its existing z-order and is not
                    // recorded.
                    child_ove3.Object.Center = new CCPoint(90f, 228f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    car.Object.TempObject(DecryptResourceString(15150), (object)child_ove3);
                    child_ove3.attachment.SetZOrder(800000);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(15166)))
                {
                    child_ove3.Object.Center = new CCPoint(481f, 227f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    car.Object.TempObject(DecryptResourceString(15192), (object)child_ove3);
                    child_ove3.attachment.SetZOrder(800000);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(15208)))
                {
                    child_ove3.Object.Center = new CCPoint(65f, 127f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    child_ove3.attachment.SetZOrder(800000);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(15230)))
                {
                    child_ove3.Object.Center = new CCPoint(375f, 120f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                }
                else if (child_ove3.Object.Name.IsEqualToString(DecryptResourceString(15250)))
                {
                    child_ove3.Object.Center = new CCPoint(34f, 110f);
                    child_ove3.ApplyPosition(child_ove3.Object.Center);
                    child_ove3.attachment.SetZOrder(800000);
                    car.Object.TempObject(DecryptResourceString(15276), (object)child_ove3);
                }
            }
            // Without this flag the laid-out positions are final; with it, the recorded parts are
            // mirrored below.
            if (!car.Object.Bool(DecryptResourceString(13322)))
                return;
            // These six lookups read the views stored by the loop above under the same keys.
            ObjectView part1 = car.Object.TempObject(DecryptResourceString(14806)) as ObjectView;
            ObjectView part2 = car.Object.TempObject(DecryptResourceString(14900)) as ObjectView;
            ObjectView part3 = car.Object.TempObject(DecryptResourceString(14938)) as ObjectView;
            ObjectView part4 = car.Object.TempObject(DecryptResourceString(14976)) as ObjectView;
            ObjectView part5 = car.Object.TempObject(DecryptResourceString(15020)) as ObjectView;
            ObjectView part6 = car.Object.TempObject(DecryptResourceString(15068)) as ObjectView;
            //swap the first and third part
            int zOrder = part1.attachment.GetZOrder();
            CCPoint position = part1.GetPositionValue();
            float scaleX = part1.GetScaleXValue();
            part1.ApplyPosition(part3.GetPositionValue());
            part1.SetScaleXValue(part3.GetScaleXValue());
            part1.attachment.SetZOrder(part3.attachment.GetZOrder());
            part3.ApplyPosition(position);
            part3.attachment.SetZOrder(zOrder);
            part3.SetScaleXValue(scaleX);
            //swap the second and fourth part
            zOrder = part2.attachment.GetZOrder();
            position = part2.GetPositionValue();
            scaleX = part2.GetScaleXValue();
            part2.ApplyPosition(part4.GetPositionValue());
            part2.attachment.SetZOrder(part4.attachment.GetZOrder());
            part2.SetScaleXValue(part4.GetScaleXValue());
            part4.ApplyPosition(position);
            part4.attachment.SetZOrder(zOrder);
            part4.SetScaleXValue(scaleX);
            // Parts five and six are not exchanged but both shift 20 to the left, e.g. X 170
            // becomes 150.
            part5.ApplyPosition(new CCPoint(part5.GetPositionValue().X - 20f, part5.GetPositionValue().Y));
            part6.ApplyPosition(new CCPoint(part6.GetPositionValue().X - 20f, part6.GetPositionValue().Y));
        }

        public static void Fuel_intake(ObjectView tank)
        {
            // An empty string here means nothing is attached, so the handler does nothing.
            if (tank.Object.String(DecryptResourceString(15300)).Length < 1)
                return;
            // The joint stored on the tank under this key is the one cleared below on release.
            Box2D.Dynamics.Joints.b2MouseJoint tempObject = (Box2D.Dynamics.Joints.b2MouseJoint)tank.Object.TempObject(DecryptResourceString(15312));
            if (tempObject == null)
                return;
            // The joint's second body carries the view being pulled in its user data.
            ObjectView userData = (ObjectView)((b2Joint)tempObject).GetBodyB().UserData;
            CCPoint ccPoint = tank.ConvertPointFromView(userData.GetPositionValue(), userData.GetSuperview());
            // The squared distance of the body from the tank's origin, in tank coordinates, is
            // compared with 1000, which is about 31.6 units, avoiding a square root; e.g. (20, 20)
            // gives 800 and keeps the joint, while (30, 20) gives 1300 and releases it. A moving
            // body is released regardless.
            if (!userData.Object.Moving && !(ccPoint.X * ccPoint.X + ccPoint.Y * ccPoint.Y > 1000f))
            {
                // The target is the tank's position in room coordinates, divided by 90 and with Y
                // taken from the room height; e.g. room height 900 and point (450, 300) give (5,
                // 6.67).
                CCPoint point = tank.GetSuperview().ConvertPointBetweenViews(tank.GetPositionValue(), tank.RoomView);
                tempObject.SetTarget(new b2Vec2(point.X / 90f, (tank.Object.Room.GetHeight() - point.Y) / 90f));
            }
            else
            {
                // Release destroys the joint through the body's world. It then clears the tank's
                // stored joint and string, so the next call returns at the first check, and sets
                // the body's flag to false.
                userData.B2Body.World.DestroyJoint((b2Joint)tempObject);
                tank.Object.TempObject(DecryptResourceString(15312), (object)null);
                tank.Object.StringValue(DecryptResourceString(15300), (string)null);
                userData.Object.BoolValue(DecryptResourceString(15336), false);
            }
        }
    }
}
