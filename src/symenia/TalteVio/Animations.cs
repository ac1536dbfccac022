/*
 * Sets up a car view: it removes the car unless a global flag is set, resets a per-car list on
 * first setup, and starts a muted sound. It then finds a holder subview and offsets it by (-20,
 * -80). Named descendant parts are placed at fixed points, moved into the holder, given a scale
 * and z-order, and stored on the car as temporary objects under per-part keys. Those keys are read
 * back at the end, so placement must run before the optional swap that exchanges the two rows of
 * three parts.
 */
using System;
using System.Collections.Generic;

using CocosControls;
using CocosSharp;
using ExtensionMethods;
using Nodes;
using Localization;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Schoolbus_init(ObjectView car)
        {
            ObjectView holder, obj, bbox_1, bbox_2, bbox_3, bbox_4, bbox_5, bbox_6;
            float offsetX;
            float offsetY;
            GameItems.ValueFactory extObj;
            Audio.AudioPlayer sound;

            // A missing flag counts as false, so the car is removed from its parent view unless
            // the flag was set.
            if (!GameData.ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(5138), false))
            {
                car.RemoveFromSuperview();
                return;
            }

            // The key checked here is the one the first row-one part is stored under below, so
            // this block runs only while that part has not been stored yet.
            if (car.Object.TempObject(ResourceStrings.DecryptResourceString(14806)) == null)
            {
                // When the stored value is the type tested below, it is replaced with a new list
                // created with the argument 51; otherwise the existing value is cast to a list and
                // emptied for reuse.
                extObj = car.Object.ObjectValue(ResourceStrings.DecryptResourceString(14820));
                if (extObj is Items.Bread)
                {
                    extObj = new Collections2.ObjectList(51);
                    car.Object.ObjectValue(ResourceStrings.DecryptResourceString(14820), (object)extObj);
                }
                else
                {
                    ((Collections2.ObjectList)(object)extObj).Clear();
                }

                // Cars whose center lies above 500 on Y get a value of 1.0 and a horizontal scale
                // of 1.
                if (car.Object.Center.Y > 500f)
                {
                    car.Object.ValueValue(ResourceStrings.DecryptResourceString(8220), 1.0);
                    car.SetScaleXValue(1f);
                }
            }

            sound = car.RoomView.PlaySound(ResourceStrings.DecryptResourceString(12708), true);
            // Volume is set to 0 right after the sound starts, so it plays silently until changed
            // elsewhere.
            sound.Volume = 0f;

            holder = null;
            offsetX = -20f;
            offsetY = -80f;
            // If several subviews match, holder ends up as the last one. If none match, holder
            // stays null and the parts stay in their current parent.
            foreach (ObjectView subview in car.GetSubviewList())
            {
                if (subview != null && subview.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(15414)))
                {
                    // With offsets of -20 and -80, the holder center becomes (width/2 + 20,
                    // height/2 + 80), which the later part shift of (-20, -80) works against.
                    subview.Object.Center = new CCPoint(subview.Object.Width / 2f - offsetX, subview.Object.Height / 2f - offsetY);
                    holder = subview;
                    subview.ApplyPosition(subview.Object.Center);
                    subview.SetCascade(true);
                }
            }

            // A copy is walked because PlaceSchoolbusPart moves views into the holder while the
            // loop runs.
            foreach (UiView o in new List<UiView>(car.CollectDescendants()))
            {
                if (!(o is ObjectView))
                {
                    continue;
                }
                obj = (ObjectView)o;

                if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(14852)))
                {
                    // Row one has three parts at y 225 with scale 0.8 and z-order 190. Row two
                    // uses y 180, scale 0.75 and z-order 170.
                    PlaceSchoolbusPart(car, holder, obj, new CCPoint(60f, 225f), offsetX, offsetY, ResourceStrings.DecryptResourceString(14806), 0.8f, 190);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(14876)))
                {
                    PlaceSchoolbusPart(car, holder, obj, new CCPoint(150f, 225f), offsetX, offsetY, ResourceStrings.DecryptResourceString(14900), 0.8f, 190);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(14914)))
                {
                    PlaceSchoolbusPart(car, holder, obj, new CCPoint(250f, 225f), offsetX, offsetY, ResourceStrings.DecryptResourceString(14938), 0.8f, 190);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(14952)))
                {
                    PlaceSchoolbusPart(car, holder, obj, new CCPoint(80f, 180f), offsetX, offsetY, ResourceStrings.DecryptResourceString(14976), 0.75f, 170);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(15446)))
                {
                    PlaceSchoolbusPart(car, holder, obj, new CCPoint(180f, 180f), offsetX, offsetY, ResourceStrings.DecryptResourceString(15470), 0.75f, 170);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(15484)))
                {
                    PlaceSchoolbusPart(car, holder, obj, new CCPoint(280f, 180f), offsetX, offsetY, ResourceStrings.DecryptResourceString(15508), 0.75f, 170);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(15124)))
                {
                    obj.Object.Center = new CCPoint(125f, 325f);
                    obj.ApplyPosition(obj.Object.Center);
                    car.Object.TempObject(ResourceStrings.DecryptResourceString(15150), (object)obj);
                    obj.SetScaleXValue(1.15f);
                    // The z-order of 800000 keeps this part drawn above both rows of parts.
                    obj.attachment.SetZOrder(800000);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(15166)))
                {
                    obj.Object.Center = new CCPoint(505f, 334f);
                    obj.ApplyPosition(obj.Object.Center);
                    car.Object.TempObject(ResourceStrings.DecryptResourceString(15192), (object)obj);
                    obj.attachment.SetZOrder(800000);
                }
                else if (obj.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(15230)))
                {
                    // This part is only moved. It is not stored on the car or given a scale or
                    // z-order.
                    obj.Object.Center = new CCPoint(525f, 120f);
                    obj.ApplyPosition(obj.Object.Center);
                }
            }

            // Without this flag, the rows keep their default placement.
            if (!car.Object.Bool(ResourceStrings.DecryptResourceString(13322)))
            {
                return;
            }

            bbox_1 = car.Object.TempObject(ResourceStrings.DecryptResourceString(14806)) as ObjectView;
            bbox_2 = car.Object.TempObject(ResourceStrings.DecryptResourceString(14900)) as ObjectView;
            bbox_3 = car.Object.TempObject(ResourceStrings.DecryptResourceString(14938)) as ObjectView;
            bbox_4 = car.Object.TempObject(ResourceStrings.DecryptResourceString(14976)) as ObjectView;
            bbox_5 = car.Object.TempObject(ResourceStrings.DecryptResourceString(15470)) as ObjectView;
            bbox_6 = car.Object.TempObject(ResourceStrings.DecryptResourceString(15508)) as ObjectView;

            // The pairs 1-4, 2-5 and 3-6 swap row one with row two. For example, bbox_1 takes
            // bbox_4's position, scale 0.75 and z-order 170, and bbox_4 takes bbox_1's.
            SwapPlacement(bbox_1, bbox_4);
            SwapPlacement(bbox_2, bbox_5);
            SwapPlacement(bbox_3, bbox_6);
        }

        /// <summary>
        /// Sets the part center and, when a holder exists, reparents the part into it and shifts
        /// its position by the offsets. It then records the part on the car under key and applies
        /// the scale and z-order. For a center of (60, 225) whose position reads back unchanged,
        /// the shift gives (40, 145).
        /// </summary>
        private static void PlaceSchoolbusPart(ObjectView car, ObjectView holder, ObjectView part, CCPoint center, float offsetX, float offsetY, string key, float scale, int zOrder)
        {
            part.Object.Center = center;
            part.ApplyPosition(part.Object.Center);
            if (holder != null)
            {
                holder.AddSubview(part);
                part.ApplyPosition(new CCPoint(part.GetPositionValue().X + offsetX, part.GetPositionValue().Y + offsetY));
            }
            // Storing happens whether or not a holder exists, so the final swap can find the part
            // either way.
            car.Object.TempObject(key, (object)part);
            part.SetScaleXValue(scale);
            part.attachment.SetZOrder(zOrder);
        }

        /// <summary>
        /// Exchanges the position, horizontal scale and z-order of two views. The first view's
        /// values are saved before being overwritten so the second can receive them, so z-orders of
        /// 190 and 170 become 170 and 190.
        /// </summary>
        private static void SwapPlacement(ObjectView first, ObjectView second)
        {
            int zOrder = first.attachment.GetZOrder();
            CCPoint position = first.GetPositionValue();
            float scale = first.GetScaleXValue();

            first.ApplyPosition(second.GetPositionValue());
            first.SetScaleXValue(second.GetScaleXValue());
            first.attachment.SetZOrder(second.attachment.GetZOrder());

            second.ApplyPosition(position);
            second.attachment.SetZOrder(zOrder);
            second.SetScaleXValue(scale);
        }
    }
}
