/*
 * Static touch handlers for individual draggable room objects, each taking a TouchTracker and
 * switching on its phase. Each handler works on the ObjectView under the touch. State that must
 * last from one phase to the next is kept on the view's Object, for example the "on_surface" flag
 * or the "DragJoint" temp object, because every call starts with fresh locals. Began sets that
 * state up and Moved reads it. Ended or Cancelled then settles or clears it.
 */
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using CocosSharp;
using Input.Touch;
using Localization;
using Music;
using Nodes;

namespace BriroVia
{
	internal partial class CustomDrags
	{
		public static bool Clerk(TouchTracker touch)
		{
			ObjectView ov = (ObjectView)touch.TargetNode;
			switch (touch.State())
			{
				case TouchPhase.TouchPhase.Began:
					ov.Object.StartMoving();
					return true;
				case TouchPhase.TouchPhase.Moved:
					{
						ObjectViewLayer layer = (ObjectViewLayer)ov.RoomView.GetSuperview();
						CCPoint touchPoint = touch.GetLocalTouchPoint(layer);
						CCPoint startPoint = touch.GetPreviousLocalPoint(layer);
						// Movement is the change from the previous touch point, not from where the
						// touch began, so each Moved event adds only its own step.
						float diff_x = touchPoint.X - startPoint.X;
						float diff_y = touchPoint.Y - startPoint.Y;
						ov.ApplyPosition(new CCPoint(ov.GetPositionValue().X + diff_x, ov.GetPositionValue().Y + diff_y));
						ov.Object.Center = ov.GetPositionValue();
						ov.Object.Vector_x = diff_x;
						ov.Object.Vector_y = diff_y;
						// The position is saved before MoveToSurface because that call may change
						// Center. The adjusted Y is read into r, and then the dragged position is
						// put back.
						CCPoint n = ov.GetPositionValue();
						ov.Object.MoveToSurface(ov.Object.Value(ResourceStrings.DecryptResourceString(16324)));
						float r = ov.Object.Center.Y;
						ov.Object.Center = n;
						// Z order grows with the surface-adjusted top edge. For example, r = 100
						// and Height = 40 give 200 * 120 = 24000.
						ov.attachment.SetZOrder((int)(200f * (r + ov.Object.Height / 2f)));
						return true;
					}
			}
			return false;
		}

		public static bool Po_drawer(TouchTracker touch)
		{
			ObjectView ov = (ObjectView)touch.TargetNode;
			// If the touched view is not on layer 0, the handler uses the sibling on layer 0
			// instead. When several siblings are on layer 0, the last one in the list wins.
			if (ov.attachment.GetLayerIndex() != 0)
			{
				foreach (UiView node in ov.GetSuperview().GetSubviewList())
				{
					ObjectView oiv = (ObjectView)node;
					if (oiv.attachment.GetLayerIndex() == 0)
						ov = oiv;
				}
			}
			CCPoint touchPoint = touch.GetLocalTouchPoint(ov.RoomView);
			CCPoint startPoint = touch.GetPreviousLocalPoint(ov.RoomView);
			switch (touch.State())
			{
				case TouchPhase.TouchPhase.Began:
					ov.Object.StartMoving();
					// The flag stays true only if no Moved event follows, so Ended can tell a tap
					// from a drag.
					ov.Object.BoolValue("on_surface", true);
					return true;
				case TouchPhase.TouchPhase.Moved:
					{
						ov.Object.BoolValue("on_surface", false);
						float diff_y = touchPoint.Y - startPoint.Y;
						float new_y = ov.Object.Center.Y + diff_y;
						// The drawer slides on a diagonal: when the touch goes up by some amount,
						// the drawer moves left by the same amount.
						float new_x = ov.Object.Center.X - diff_y;
						// The travel runs from max_y to max_y + 18. For example, position_y = 100
						// and Height = 40 give max_y = 120, so the range is 120 to 138. At either
						// end, x snaps to the matching end position.
						int max_y = (int)(ov.Object.Value("position_y") + ov.Object.Height / 2f);
						if (new_y < max_y)
						{
							new_y = max_y;
							new_x = ov.Object.Value("position_x") + ov.Object.Width / 2f;
						}
						if (new_y > max_y + 18)
						{
							new_y = max_y + 18;
							new_x = ov.Object.Value("position_x") + ov.Object.Width / 2f - 18f;
						}
						ov.Object.Center = new CCPoint(new_x, new_y);
						ov.ApplyPosition(ov.Object.Center);
						return true;
					}
				case TouchPhase.TouchPhase.Ended:
				case TouchPhase.TouchPhase.Cancelled:
					if (ov.Object.Bool("on_surface"))
					{
						int max_y = (int)(ov.Object.Value("position_y") + ov.Object.Height / 2f);
						int min_y;
						int new_x;
						// On a tap the drawer toggles. Within 7 units of max_y it counts as closed
						// and jumps open, 18 up and 18 left. Otherwise it snaps closed.
						if (ov.Object.Center.Y - max_y < 7f)
						{
							min_y = max_y + 18;
							new_x = (int)(ov.Object.Value("position_x") + ov.Object.Width / 2f) - 18;
						}
						else
						{
							min_y = max_y;
							new_x = (int)(ov.Object.Value("position_x") + ov.Object.Width / 2f);
						}
						ov.Object.Center = new CCPoint(new_x, min_y);
						ov.UpdatePosition();
					}
					return false;
			}
			return false;
		}

		public static bool Drinking_fountain(TouchTracker touch)
		{
			ObjectView ov = (ObjectView)touch.TargetNode;
			ParticleEmitter emitter = null;
			ObjectView server = ov.RoomView.FindObjectView("ціль");
			// If the found view has more than one ParticleEmitter child, the last one is used.
			foreach (UiView node in server.GetSubviewList())
			{
				if (node is ParticleEmitter pe)
				{
					emitter = pe;
				}
			}
			switch (touch.State())
			{
				case TouchPhase.TouchPhase.Began:
					emitter.Start();
					break;
				case TouchPhase.TouchPhase.Ended:
				case TouchPhase.TouchPhase.Cancelled:
					emitter.Stop();
					break;
			}
			return true;
		}

		public static bool Seesaw(TouchTracker touch)
		{
			var lo_seesaw = new CustomDrags.DragState3();
			lo_seesaw.View = (ObjectView)touch.TargetNode;
			ObjectView holdee = lo_seesaw.View.GetSuperview().GetSuperview() as ObjectView;
			// The handler only works while the view's grandparent is an object named "oatMilk".
			// Otherwise it clears the drag bookkeeping and reports false.
			if (holdee == null || !ExtensionMethods.MyExtensions.IsEqualToString(holdee.Object.Name, "oatMilk"))
			{
				lo_seesaw.View.Object.Drop_position_state = "";
				lo_seesaw.View.Object.TempObject("DragJoint", null);
				lo_seesaw.View.Object.StringValue("drag_start", null);
				return false;
			}
			b2Body holderBody = holdee.B2Body;
			b2World world = holderBody.World;
			// Touch points are changed to physics units by dividing by 90. Y is flipped against
			// the room height because the Box2D world's Y axis runs the other way.
			lo_seesaw.Point = touch.GetLocalTouchPoint(lo_seesaw.View.RoomView);
			switch (touch.State())
			{
				case TouchPhase.TouchPhase.Began:
					{
						lo_seesaw.View.Object.StartMoving();
						lo_seesaw.View.Object.Position_state = "laptop_offMiddle" + ((ObjectView)lo_seesaw.View.GetSuperview()).Object.String("start_end");
						lo_seesaw.View.UpdateImage();
						// The new body uses a default b2BodyDef, which Box2D makes static, so it
						// serves as the fixed body of the mouse joint. The joint pulls the holder
						// body toward the touch with at most 350 units of force.
						b2Body anchor = world.CreateBody(new b2BodyDef());
						b2MouseJointDef mouseJointDef = new b2MouseJointDef();
						mouseJointDef.BodyA = anchor;
						mouseJointDef.BodyB = holderBody;
						mouseJointDef.target.Set(lo_seesaw.Point.X / 90f, (lo_seesaw.View.RoomView.GetContentRect().Size.Height - lo_seesaw.Point.Y) / 90f);
						mouseJointDef.maxForce = 350f;
						mouseJointDef.frequencyHz = 60f;
						b2MouseJoint draggedJoint = (b2MouseJoint)world.CreateJoint(mouseJointDef);
						lo_seesaw.View.Object.TempObject("DragJoint", draggedJoint);
						return true;
					}
				case TouchPhase.TouchPhase.Moved:
					{
						// The joint created in Began is read back here, so this phase relies on
						// Began having run first.
						b2MouseJoint draggedJoint = (b2MouseJoint)lo_seesaw.View.Object.TempObject("DragJoint");
						draggedJoint.SetTarget(new b2Vec2(lo_seesaw.Point.X / 90f, (lo_seesaw.View.RoomView.GetContentRect().Size.Height - lo_seesaw.Point.Y) / 90f));
						CCPoint point = lo_seesaw.View.GetSuperview().ConvertPointBetweenViews(lo_seesaw.View.GetPositionValue(), lo_seesaw.View.RoomView);
						float diff_x = point.X - lo_seesaw.Point.X;
						float diff_y = point.Y - lo_seesaw.Point.Y;
						// Once the view's position is more than about 141 points from the touch
						// (141² ≈ 20000), the object breaks free. Its joint is removed and the
						// holder drops it. It is moved into the room at the same on-screen point,
						// raised to z 200000 and animated over 0.3 s through SetPosition.
						if (diff_x * diff_x + diff_y * diff_y > 20000f)
						{
							world.DestroyJoint(draggedJoint);
							lo_seesaw.View.Object.Held_by.Drop(lo_seesaw.View.Object);
							lo_seesaw.View.Object.StartMoving();
							lo_seesaw.View.ApplyPosition(lo_seesaw.View.RoomView.ConvertPointFromView(lo_seesaw.View.GetPositionValue(), lo_seesaw.View.GetSuperview()));
							lo_seesaw.View.RoomView.AddObjectView(lo_seesaw.View);
							lo_seesaw.View.attachment.SetZOrder(200000);
							UiView.Animate(0.3, lo_seesaw.SetPosition);
							lo_seesaw.View.Object.Drop_position_state = "";
							lo_seesaw.View.Object.TempObject("DragJoint", null);
							lo_seesaw.View.Object.StringValue("drag_start", null);
						}
						return true;
					}
				case TouchPhase.TouchPhase.Ended:
				case TouchPhase.TouchPhase.Cancelled:
					{
						b2MouseJoint draggedJoint = (b2MouseJoint)lo_seesaw.View.Object.TempObject("DragJoint");
						// The joint is destroyed and its reference cleared, so a later Moved
						// cannot reach the old joint.
						world.DestroyJoint(draggedJoint);
						lo_seesaw.View.Object.TempObject("DragJoint", null);
						lo_seesaw.View.Object.StopMoving();
						return true;
					}
			}
			return true;
		}
	}
}
