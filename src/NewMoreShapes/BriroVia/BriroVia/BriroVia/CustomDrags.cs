/*
 * Holds one shared CustomDrags instance and small nested classes used to order and manipulate
 * ObjectView items. DateComparer orders DHObjects by a nullable date read under a decrypted key.
 * Each other nested class pairs public fields (a view, sometimes a point or target) with a method
 * that moves, scales, fades or destroys that view, so callers must fill the fields before invoking
 * the method.
 */
using System;
using CocosSharp;
using Box2D.Collision.Shapes;
using System.Timers;
using Serilog;
using Localization;
using GameData;

namespace BriroVia
{
	partial class CustomDrags
	{
		/// <summary>
		/// Created eagerly when the type initializes, so GetInstance never returns null.
		/// </summary>
		private static CustomDrags instance = new CustomDrags();

		internal static CustomDrags GetInstance()
		{
			return instance;
		}

		[Serializable]
		private sealed class DateComparer
		{
			public static readonly CustomDrags.DateComparer Default = new CustomDrags.DateComparer();

			public static Comparison<object> ObjectComparison;

			public static Comparison<DHObject> DateComparison;

			/// <summary>
			/// Sorts dates in descending order and puts undated objects last. For example, with
			/// dates Jan 1 and Jan 2, Jan 2 comes first. Values that are not DateTime become null
			/// through the as-cast. Arguments that are not DHObject throw InvalidCastException.
			/// </summary>
			internal int CompareObjects(object b, object a)
			{
				DateTime? value = ((DHObject)a).ObjectValue(ResourceStrings.DecryptResourceString(12388)).GetUnwrapped() as DateTime?;
				DateTime? value2 = ((DHObject)b).ObjectValue(ResourceStrings.DecryptResourceString(12388)).GetUnwrapped() as DateTime?;
				bool flag = value == null;
				int result;
				if (flag)
				{
					result = (value2 == null) ? 0 : -1;
				}
				else
				{
					bool flag2 = value2 == null;
					if (flag2)
					{
						result = 1;
					}
					else
					{
						DateTime value3 = value.Value;
						result = value3.CompareTo(value2);
					}
				}
				return result;
			}

			/// <summary>
			/// Unlike CompareObjects, this sorts dates in ascending order while still putting
			/// undated objects last. The b and a parameters are read in swapped roles, so check
			/// both branches before changing either.
			/// </summary>
			internal int CompareDateValues(DHObject b, DHObject a)
			{
				DateTime? value = a.ObjectValue(ResourceStrings.DecryptResourceString(12388)).GetUnwrapped() as DateTime?;
				DateTime? value2 = b.ObjectValue(ResourceStrings.DecryptResourceString(12388)).GetUnwrapped() as DateTime?;
				bool flag = value2 == null;
				int result;
				if (flag)
				{
					result = (value == null) ? 0 : 1;
				}
				else
				{
					DateTime value3 = value2.Value;
					result = (value == null) ? -1 : value3.CompareTo(value);
				}
				return result;
			}
		}

		private sealed class DragState
		{
			internal void UpdatePosition()
			{
				// Keeps X and sets Y to 820 minus half the height. For example, a height of 100
				// gives a Y of 770.
				this.View.ApplyPosition(new CCPoint(this.View.GetPositionValue().X, 820f - this.View.Object.Height / 2f));
				// Center must be updated here because the Z calculation below reads it.
				this.View.Object.Center = this.View.GetPositionValue();
				bool flag = this.View.Object.Bool(ResourceStrings.DecryptResourceString(13322));
				if (flag)
				{
					((CCNode)this.View).ScaleX = -1f;
				}
				else
				{
					((CCNode)this.View).ScaleX = 1f;
				}
				((CCNode)this.View).ScaleY = 1f;
				// Z is the bottom of the object plus its height, so the draw layer follows the
				// object's vertical position.
				this.View.Object.Z = this.View.Object.Center.Y + this.View.Object.Height / 2f;
				this.View.attachment.SetLayerOrder((int)(200f * this.View.Object.Z));
			}

			public ObjectView View;
		}

		private sealed class CarrotState
		{
			public ObjectView View;

			public CCPoint Origin;

			internal void UpdatePosition()
			{
				bool flag = ResourceCache.IsReady();
				// The downward offset from Origin is 40 when the cache is ready and 70 otherwise.
				int num = flag ? 40 : 70;
				this.View.ApplyPosition(new CCPoint(this.Origin.X, this.Origin.Y - (float)num));
			}
		}

		private sealed class ObjectDestroyer
		{
			public ObjectView View;

			public DHObject Target;

			internal void ResetAndMarkDestroyed()
			{
				this.View.SetOpacityValue(0f);
				// This flags Target, which may be a different object from View.Object.
				this.Target.Destroyed = true;
			}

			/// <summary>
			/// The bool parameter is ignored.
			/// </summary>
			internal void DestroyView(bool c)
			{
				this.View.Destroy();
			}
		}

		private sealed class PickFlowerState
		{
			public ObjectView View;

			public CCPoint Origin;

			internal void MoveLabelDown()
			{
				this.View.ApplyPosition(new CCPoint(this.Origin.X, this.Origin.Y - 30f));
			}
		}

		private sealed class ItemDropState
		{
			public ObjectView View;

			internal void ResetAndDestroy()
			{
				this.View.SetOpacityValue(0f);
				this.View.Object.Destroyed = true;
			}

			internal void DestroyView(bool c)
			{
				this.View.Destroy();
			}
		}

		private sealed class EmptyDragState
		{
			public ObjectView View;

			internal void ShiftLabelUp()
			{
				bool flag = ResourceCache.IsReady();
				int num = flag ? 25 : 40;
				// The offset is taken from the current position, not from a stored origin, so each
				// call lowers Y by another 25 or 40.
				this.View.ApplyPosition(new CCPoint(this.View.GetPositionValue().X, this.View.GetPositionValue().Y - (float)num));
			}
		}

		private sealed class DragState3
		{
			public ObjectView View;

			public CCPoint Point;

			internal void SetPosition()
			{
				this.View.ApplyPosition(this.Point);
			}
		}

		private sealed class DestroyHandler
		{
			public ObjectView View;

			internal void ResetAndDestroyObject()
			{
				this.View.SetOpacityValue(0f);
				this.View.Object.Destroyed = true;
			}

			internal void DestroyView(bool c)
			{
				this.View.Destroy();
			}
		}

		private sealed class DragState2
		{
			public ObjectView View;

			internal void ScaleUp()
			{
				// Only X is stretched, and Y keeps its current scale.
				this.View.SetScaleXValue(1.2f);
			}
		}

		private sealed class DragContext
		{
			public ObjectView View;

			public CCPoint Point;

			internal void MoveAndScale()
			{
				this.View.ApplyPosition(this.Point);
				this.View.SetScaleXValue(1.2f);
			}
		}

		private sealed class MoveContext
		{
			public ObjectView View;

			public CCPoint Point;

			internal void MoveToPoint()
			{
				this.View.ApplyPosition(this.Point);
			}
		}

		private sealed class CenterMover
		{
			public ObjectView View;

			internal void CenterAndRefresh()
			{
				// Snaps the view back to its model's Center before resetting its transform.
				this.View.ApplyPosition(this.View.Object.Center);
				this.View.ResetTransform();
			}
		}
	}
}
