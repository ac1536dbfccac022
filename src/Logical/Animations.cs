/*
 * Sets up a vehicle view's child parts and provides a toggle for a holder's flag. Ambulance_init
 * removes the view when a global flag is off. Otherwise, on first setup only, it resets a stored
 * list and may flip the view. It then starts a muted looping sound and centres one named child.
 * Named descendants are placed at fixed coordinates, scales and z-orders, several are recorded as
 * temp objects on the car, and two are moved under the centred child. When a keyed bool on the car
 * is set, those two trade position, scale and z-order. Toggle_siren flips a bool on the holding
 * object under the same key that names the looping sound.
 */
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Localization;
using GameData;

namespace BriroVia
{
	internal partial class Animations
	{
		public static void Ambulance_init(ObjectView car)
		{
			// When the cached flag is missing, the default false applies, so the view is detached
			// and nothing else runs.
			if (!ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(5530), false))
			{
				car.RemoveFromSuperview();
				return;
			}

			// This temp slot is filled further down, so the list reset and the possible flip below
			// happen only before the first placement pass on this object.
			if (car.Object.TempObject(ResourceStrings.DecryptResourceString(14806)) == null)
			{
				object list = car.Object.ObjectValue(ResourceStrings.DecryptResourceString(14820));
				// An Items.Bread in this slot is replaced by a new ObjectList built with 51 and
				// stored back under the same key. Any other value is treated as an ObjectList and
				// emptied.
				if (list is Items.Bread)
				{
					list = new Collections2.ObjectList(51);
					car.Object.ObjectValue(ResourceStrings.DecryptResourceString(14820), list);
				}
				else
				{
					((Collections2.ObjectList)list).Clear();
				}

				// Only objects centred above Y = 500 get the keyed value set to 1 and an X scale
				// of 1. Lower objects keep their current scale.
				if (car.Object.Center.Y > 500f)
				{
					car.Object.ValueValue(ResourceStrings.DecryptResourceString(8220), 1d);
					car.SetScaleXValue(1f);
				}
			}

			var siren = car.RoomView.PlaySound(ResourceStrings.DecryptResourceString(15522), true);
			// The sound starts looping at zero volume, so it is silent until something else raises
			// its volume.
			siren.Volume = 0f;

			ObjectView objectView = null;
			// Only direct children are checked here. If several children match the name, each is
			// centred, but the last one wins as the parent used below.
			foreach (var subview in car.GetSubviewList())
			{
				var view = (ObjectView)(object)subview;
				if (view == null)
				{
					continue;
				}

				if (!MyExtensions.IsEqualToString(view.Object.Name, ResourceStrings.DecryptResourceString(15536)))
				{
					continue;
				}

				// The child is centred horizontally on the car's width and sits with its bottom at
				// Y = 0. For example, a car 400 wide and a child 60 high give (200, 30).
				view.Object.Center = new CCPoint(car.Object.Width / 2f, view.Object.Height / 2f);
				objectView = view;
				view.ApplyPosition(view.Object.Center);
				view.SetCascade(true);
			}

			// The descendants are copied into a new list before the walk, so moving views with
			// AddSubview inside the loop doesn't change the sequence being enumerated.
			foreach (var node in new List<Nodes.UiView>(car.CollectDescendants()))
			{
				if (!(node is ObjectView))
				{
					continue;
				}

				var view = node as ObjectView;
				var name = view.Object.Name;

				// Each branch matches one name, places the view at fixed coordinates in its
				// parent's space, and sets its scale and z-order. Z-orders of 800000 and above
				// draw over the 170–190 group, and 800800 is the highest used.
				if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15568)))
				{
					view.Object.Center = new CCPoint(360f, 260f);
					view.ApplyPosition(view.Object.Center);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(14806), view);
					view.SetScaleXValue(0.9f);
					view.attachment.SetZOrder(190);
					// Only this view and the next branch's view are moved under the child centred
					// earlier. The other matched views stay with their current parents.
					objectView.AddSubview(view);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15604)))
				{
					view.Object.Center = new CCPoint(405f, 215f);
					view.ApplyPosition(view.Object.Center);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(14938), view);
					view.SetScaleXValue(0.8f);
					view.attachment.SetZOrder(170);
					objectView.AddSubview(view);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15640)))
				{
					view.Object.Center = new CCPoint(210f, 167f);
					view.ApplyPosition(view.Object.Center);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15686), view);
					((CCNode)view).ScaleY = 0.7f;
					((CCNode)view).ScaleX = -0.7f;
					view.attachment.SetZOrder(170);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15696)))
				{
					view.Object.Center = new CCPoint(222f, 160f);
					view.ApplyPosition(view.Object.Center);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15734), view);
					view.attachment.SetZOrder(180);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15752)))
				{
					view.Object.Center = new CCPoint(170f, 100f);
					view.ApplyPosition(view.Object.Center);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15106), view);
					view.SetScaleXValue(0.85f);
					view.attachment.SetZOrder(181);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15784)))
				{
					view.Object.Center = new CCPoint(98f, 301f);
					view.ApplyPosition(view.Object.Center);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15150), view);
					view.attachment.SetZOrder(800000);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15822)))
				{
					view.Object.Center = new CCPoint(440f, 305f);
					view.ApplyPosition(view.Object.Center);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15192), view);
					view.attachment.SetZOrder(800000);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15208)))
				{
					view.Object.Center = new CCPoint(65f, 127f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800000);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15230)))
				{
					view.Object.Center = new CCPoint(375f, 120f);
					view.ApplyPosition(view.Object.Center);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15250)))
				{
					view.Object.Center = new CCPoint(34f, 110f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800000);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15276), view);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15860)))
				{
					view.Object.Center = new CCPoint(375f, 41f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800200);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15860), view);
					view.SetScaleXValue(1.5f);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15876)))
				{
					view.Object.Center = new CCPoint(406f, 21f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800000);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15876), view);
					view.SetScaleXValue(1.5f);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15892)))
				{
					view.Object.Center = new CCPoint(128f, 41f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800000);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15892), view);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15908)))
				{
					view.Object.Center = new CCPoint(315f, 39f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800000);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15908), view);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15924)))
				{
					view.Object.Center = new CCPoint(410f, 60f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800400);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15924), view);
					view.SetScaleXValue(0.8f);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15940)))
				{
					view.Object.Center = new CCPoint(426f, 46f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800200);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15940), view);
					view.SetScaleXValue(0.8f);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15956)))
				{
					view.Object.Center = new CCPoint(156f, 38f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800200);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15956), view);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15972)))
				{
					view.Object.Center = new CCPoint(294f, 40f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800200);
					car.Object.TempObject(ResourceStrings.DecryptResourceString(15972), view);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(15988)))
				{
					view.Object.Center = new CCPoint(345f, 40f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800800);
				}
				else if (MyExtensions.IsEqualToString(name, ResourceStrings.DecryptResourceString(16028)))
				{
					view.Object.Center = new CCPoint(140f, 40f);
					view.ApplyPosition(view.Object.Center);
					view.attachment.SetZOrder(800800);
				}
			}

			// Without the keyed bool, setup ends with the default layout. With it, the two parts
			// moved earlier trade places.
			if (!car.Object.Bool(ResourceStrings.DecryptResourceString(13322)))
			{
				return;
			}

			// These are the views stored at the first two branches of the loop above.
			var first = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(14806));
			var second = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(14938));
			// The first view's state is saved before it is overwritten, then given to the second.
			// For example, first at (360, 260), z 190, scale 0.9 and second at (405, 215), z 170,
			// scale 0.8 end with first at (405, 215), z 170, scale 0.8 and second at (360, 260), z
			// 190, scale 0.9.
			float zOrder = first.attachment.GetZOrder();
			var center = first.GetPositionValue();
			var scaleX = first.GetScaleXValue();
			first.ApplyPosition(second.GetPositionValue());
			first.SetScaleXValue(second.GetScaleXValue());
			first.attachment.SetZOrder(second.attachment.GetZOrder());
			second.ApplyPosition(center);
			second.attachment.SetZOrder((int)zOrder);
			second.SetScaleXValue(scaleX);
		}

		public static void Toggle_siren(ObjectView siren)
		{
			// The bool lives on the object holding this one, not on the siren's own object, so
			// each call flips the holder's state. Two calls restore the value.
			var held_by = siren.Object.held_by;

			held_by.BoolValue(
				ResourceStrings.DecryptResourceString(15522),
				!held_by.Bool(ResourceStrings.DecryptResourceString(15522)));
		}
	}
}
