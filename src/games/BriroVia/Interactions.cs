/*
 * Interaction handlers between two object views, each returning a bool. Stick_noodles creates a
 * new object, has the chopsticks hold it and advances a counter kept in the box's state string.
 * Stick_sushi lets a moving fork pick up food under its pointer, taking it from any current holder
 * first. Chopsticks_eat hands whatever the chopsticks carry on to Eat. The cutlery surface pair
 * gates surface placement on the object's type.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using BriroVia;
namespace BriroVia
{
	internal partial class Interactions
	{
		/// <summary>
		/// Shared static lookup from a name to a handler of the same two-view, bool-returning shape
		/// as the methods below.
		/// </summary>
		public static Dictionary<string, Func<ObjectView, ObjectView, bool>> DelegateCache = new Dictionary<string, Func<ObjectView, ObjectView, bool>>();

		public static bool Stick_noodles(ObjectView box, ObjectView chopsticks)
		{
			// Chopsticks moving faster than 80 cannot pick anything up.
			bool flag = chopsticks.Object.MovingSpeed() > 80.0;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// Chopsticks that already carry a subview refuse a second item.
				bool flag2 = chopsticks.GetSubviewList().Count > 0;
				if (flag2)
				{
					result = false;
				}
				else
				{
					bool flag3 = box.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(32312));
					if (flag3)
					{
						result = false;
					}
					else
					{
						// Box states matching either of the two strings checked here refuse the
						// interaction.
						bool flag9 = box.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(32502));
						if (flag9)
						{
							return false;
						}
						// Requires a positive vertical component on the chopsticks' vector.
						bool flag4 = chopsticks.Object.Vector_y <= 0f;
						if (flag4)
						{
							result = false;
						}
						else
						{
							// The point (0, 5) in chopsticks coordinates is mapped into box space
							// and must fall inside the box's content rectangle.
							CCPoint ccpoint = new CCPoint(0f, 5f);
							CCPoint ccpoint2 = box.ConvertPointFromView(ccpoint, chopsticks);
							bool flag5 = !CGRect.ContainsPoint(box.GetContentRect(), ccpoint2);
							if (flag5)
							{
								return false;
							}
							// Capacity 10 matches the ten entries set below: four strings, four
							// true flags and two longs of -10.
							Dictionaries.PropertyBag dictionary = new Dictionaries.PropertyBag(10);
							dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(32570), ResourceStrings.DecryptResourceString(14232));
							dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(29296), ResourceStrings.DecryptResourceString(2658));
							dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(32610), ResourceStrings.DecryptResourceString(5206));
							dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(29350), ResourceStrings.DecryptResourceString(29380));
							dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(5866));
							dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(29408));
							dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(10714));
							dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(28568));
							dictionary.SetValueForKey(GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5290));
							dictionary.SetValueForKey(GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5296));
							// The object is added to the room before its string value is copied
							// from the box's value under the same key.
							DHObject dhobject = new DHObject(dictionary, chopsticks.Object.Room);
							dhobject.State = ResourceStrings.DecryptResourceString(22518);
							chopsticks.Object.Room.AddObject(dhobject);
							dhobject.StringValue(ResourceStrings.DecryptResourceString(26224), box.Object.String(ResourceStrings.DecryptResourceString(26224)));
							ObjectView newView = new ObjectView(dhobject);
							chopsticks.RoomView.AddObjectView(newView);
							// The new view is placed at (8, height - 4) in chopsticks space,
							// converted into room space.
							newView.ApplyPosition(chopsticks.RoomView.ConvertPointFromView(new CCPoint(8f, chopsticks.Object.Height - 4f), chopsticks));
							chopsticks.Hold(newView, ResourceStrings.DecryptResourceString(32654));
							chopsticks.UpdateImage();
							newView.UpdatePosition();
							box.RoomView.PlaySound(box.Object.String(ResourceStrings.DecryptResourceString(30450)), false);
							// The character at index 5 of the state must be a digit, or int.Parse
							// throws. The state is rebuilt as a prefix, then the incremented
							// count, then everything from index 6 on, so a digit of 2 becomes 3.
							int i = int.Parse(box.Object.State.Substring(5, 1));
							i++;
							box.Object.State = ResourceStrings.DecryptResourceString(23430) + i.ToString() + box.Object.State.Substring(6);
							box.UpdateImage();
							result = true;
						}
					}
				}
			}
			return result;
		}

		public static bool Stick_sushi(ObjectView food, ObjectView fork)
		{
			bool flag = fork.Object.MovingSpeed() > 80.0;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// The 'as' cast leaves objectsOn null when the result is not an ObjectList.
				Collections2.ObjectList objectsOn = ((object)fork.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(32654))) as Collections2.ObjectList;
				bool flag2 = objectsOn.Count > 0;
				if (flag2)
				{
					result = false;
				}
				else
				{
					bool moving = fork.Object.Moving;
					if (!moving)
					{
						result = false;
					}
					else
					{
						bool userInteractionEnabled = food.GetUserInteractionEnabled();
						if (!userInteractionEnabled)
						{
							return false;
						}
						// The point (5, 5) in fork coordinates must land inside the food's content
						// rectangle.
						CCPoint ccpoint = new CCPoint(5f, 5f);
						CCPoint ccpoint2 = food.ConvertPointFromView(ccpoint, fork);
						if (CGRect.ContainsPoint(food.GetContentRect(), ccpoint2))
						{
							bool held = food.Object.IsHeld;
							if (held)
							{
								// The food is dropped by its current holder so that only the fork
								// holds it.
								food.Object.Held_by.Drop(food.Object);
							}
							fork.Hold(food, ResourceStrings.DecryptResourceString(32654));
						}
						// Returns false even when the fork picked the food up.
						result = false;
					}
				}
			}
			return result;
		}

		public static bool Chopsticks_eat(ObjectView person, ObjectView chopsticks)
		{
			DHObject dhobject = chopsticks.Object.GetObjectOn(ResourceStrings.DecryptResourceString(32654));
			bool flag = dhobject != null;
			if (flag)
			{
				// Eat receives the held item's view rather than the chopsticks' view.
				return Interactions.Eat(person, chopsticks.FindObjectView(dhobject));
			}
			return false;
		}

		public static bool Cutlery_surface_test(DHObject thing, DHObject surface)
		{
			// Unlike Cutlery_surface, this check tests only the type and never calls Surface.
			return thing.IsType(ResourceStrings.DecryptResourceString(32654));
		}

		public static bool Cutlery_surface(ObjectView thing, ObjectView surface)
		{
			return thing.Object.IsType(ResourceStrings.DecryptResourceString(32654)) && Interactions.Surface(thing, surface);
		}
	}
}
