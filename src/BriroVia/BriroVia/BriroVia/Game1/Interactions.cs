/*
 * Game rules for the straw, till, scoop, ice-cream cone and straw bag, each called with the views
 * of the two objects that met and returning whether the interaction was accepted. Methods taking
 * DHObject pairs are side-effect-free tests; methods taking ObjectView pairs check the same
 * conditions again before moving views between holders. Ic_scoop creates a content object inside
 * the scoop and suspends nothing, Ic_scoop_stop suspends the scoop's control while it holds
 * content, and Ic_fill_cone moves that content onto a cone and lifts the suspension again. Pay,
 * Ic_fill_cone and Ic_put_straw_back hand their follow-up animation to small private closure
 * classes.
 */
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using Serilog;
using System;

namespace BriroVia
{
    partial class Interactions
    {
        public static bool Ic_straw_in_cup(ObjectView cup, ObjectView straw)
        {
            // A cup holds at most one straw, so any object already held as "Straw" rejects the new
            // one.
            if (((Collections2.ObjectList)cup.Object.GetObjectsOn("Straw")).Count > 0)
            {
                return false;
            }

            // A cup held by an object named "Bag" takes no straw.
            if (cup.Object.Held)
            {
                if (cup.Object.Held_by.Name.IsEqualToString("Bag"))
                {
                    return false;
                }
            }

            // Holding comes first so the straw is attached before it is hidden and Holders.Straw
            // lays it out against the cup.
            cup.Hold(straw, "Straw");
            straw.Object.BoolValue("Hidden", true);
            Holders.Straw(cup);
            return true;
        }


        /// <summary>
        /// Pure test with no side effects; it checks the same two conditions that Ic_straw_on_cup
        /// checks before it acts.
        /// </summary>
        public static bool Ic_straw_on_cup_test(DHObject straw, DHObject cup)
        {
            if (straw.Name.IsEqualToString("Straw"))
            {
                if (((Collections2.ObjectList)cup.GetObjectsOn("Straw")).Count > 0)
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool Ic_straw_on_cup(ObjectView straw, ObjectView cup)
        {
            if (!straw.Object.Name.IsEqualToString("Straw"))
            {
                return false;
            }
            if (((Collections2.ObjectList)cup.Object.GetObjectsOn("Straw")).Count > 0)
            {
                return false;
            }
            // The roles are swapped for Ic_straw_in_cup, which takes the cup first.
            Ic_straw_in_cup(cup, straw);
            // Stores the straw's current view position as its model Center after it has been
            // attached.
            straw.Object.Center = straw.GetPositionValue();
            return true;
        }


        public static bool Pay(ObjectView till, ObjectView money)
        {
            var closure = new PayClosure();
            closure.Target = money;
            closure.Subject = till;
            // Raising Z by 5 above the till keeps the money drawn in front of the till while it
            // moves.
            money.Object.Z = till.Object.Z + 5f;
            closure.Source = till.RoomView.FindObjectView("Cash");
            var done = till.Object.Bool("Doors_opened");
            // With the till doors open, the money first slides to the "Cash" view for 0.5;
            // PlayAnimationAndTween then rings the till and starts the same fade used in the
            // closed-door branch.
            if (done)
            {
                UiView.AnimateInternal(0.5, 0.0, AnimationOptions.EaseType.A00000002, closure.MoveTargetToSource, closure.PlayAnimationAndTween);
            }
            else
            {
                // Closed doors: the till animation plays at once and the money fades straight to
                // the cash position.
                Animations.Ps_till(till);
                UiView.AnimateInternal(1.0, 0.3, AnimationOptions.EaseType.A00000002, closure.FadeTargetToSource, closure.DestroyTargetOnFade);
            }
            return true;
        }

        public static bool Ic_scoop(ObjectView Object, ObjectView subject)
        {
            // The scoop's position is converted from its parent's coordinates into room
            // coordinates before the 440 threshold is applied; a Y below it rejects the scoop.
            if (Object.GetSuperview().ConvertPointBetweenViews(Object.GetPositionValue(), subject.RoomView).Y < 440f)
            {
                return false;
            }

            // The scoop's local origin is converted into the subject's coordinates, and a negative
            // X there rejects the scoop.
            if (Object.ConvertPointBetweenViews(new CCPoint(0, 0), subject).X < 0)
            {
                return false;
            }

            // Only a Vector_y in the range (0, 4] goes on to create content; for example 2
            // proceeds, while 0 or 5 returns true with nothing built.
            if (Object.Object.Vector_y <= 0)
            {
                return true;
            }

            if (Object.Object.Vector_y > 4)
            {
                return true;
            }

            // A scoop that already has a subview keeps its existing content, and no second one is
            // made.
            if (Object.GetSubviewList().Count != 0)
            {
                return true;
            }

            // Property bag from which the new content DHObject is built; several image names in it
            // embed the subject's string property, so the content's look follows the subject it
            // was scooped from.
            Dictionaries.PropertyBag dictionary = new Dictionaries.PropertyBag();
            dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(31010) + subject.Object.String(ResourceStrings.DecryptResourceString(31042)), ResourceStrings.DecryptResourceString(14232));
            dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(28496), ResourceStrings.DecryptResourceString(2658));
            dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(31062) + subject.Object.String(ResourceStrings.DecryptResourceString(31042)) + ResourceStrings.DecryptResourceString(31100), ResourceStrings.DecryptResourceString(5206));
            dictionary.SetObjectForKey(ResourceStrings.DecryptResourceString(29350), ResourceStrings.DecryptResourceString(29380));
            dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), "Hidden");
            dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(5866));
            dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(10714));
            dictionary.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(28568));
            dictionary.SetValueForKey(GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5290));
            dictionary.SetValueForKey(GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5296));

            // Images keyed by state; "away" is the state Ic_fill_cone sets once the content sits
            // on a cone.
            Dictionaries.PropertyBag stateImages = new Dictionaries.PropertyBag();
            stateImages.SetObjectForKey(ResourceStrings.DecryptResourceString(31062) + subject.Object.String(ResourceStrings.DecryptResourceString(31042)) + ResourceStrings.DecryptResourceString(11860), "away");
            stateImages.SetObjectForKey(ResourceStrings.DecryptResourceString(31062) + subject.Object.String(ResourceStrings.DecryptResourceString(31042)) + ResourceStrings.DecryptResourceString(31140), ResourceStrings.DecryptResourceString(23094));
            stateImages.SetObjectForKey(ResourceStrings.DecryptResourceString(31062) + subject.Object.String(ResourceStrings.DecryptResourceString(31042)) + ResourceStrings.DecryptResourceString(31156), ResourceStrings.DecryptResourceString(23050));
            stateImages.SetObjectForKey(ResourceStrings.DecryptResourceString(31062) + subject.Object.String(ResourceStrings.DecryptResourceString(31042)) + ResourceStrings.DecryptResourceString(31172), ResourceStrings.DecryptResourceString(22518));
            dictionary.SetObjectForKey(stateImages, ResourceStrings.DecryptResourceString(29480));

            // One-entry list of nested settings that names "Cup".
            Dictionaries.PropertyBag dictionary3 = new Dictionaries.PropertyBag();
            dictionary3.SetObjectForKey(ResourceStrings.DecryptResourceString(31188), ResourceStrings.DecryptResourceString(5908));
            dictionary3.SetObjectForKey("Cup", ResourceStrings.DecryptResourceString(6018));
            dictionary3.SetValueForKey(GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(5942));
            Collections2.ObjectList dictionaries = new Collections2.ObjectList(1);
            dictionaries.Add(dictionary3);
            dictionary.SetObjectForKey(dictionaries, ResourceStrings.DecryptResourceString(31198));

            // The object is registered in the scoop's room before its view is made, so the room
            // owns it when the view hierarchy adds it.
            DHObject litem = new DHObject(dictionary, Object.Object.Room);
            Object.Object.Room.AddObject(litem);
            litem.StringValue(ResourceStrings.DecryptResourceString(31042), subject.Object.String(ResourceStrings.DecryptResourceString(31042)));
            var item = new ObjectView(litem);
            Object.RoomView.AddSubview(item);
            // Places the content at (0, Height - 4) in the scoop's own coordinates, converted into
            // the room, so it sits 4 units below the scoop's height.
            item.ApplyPosition(Object.RoomView.ConvertPointFromView(new CCPoint(0, Object.Object.Height - 4f), Object));
            // Holding it as "Content" makes it the scoop's subview that Ic_scoop_stop and
            // Ic_fill_cone count and take.
            Object.Hold(item, "Content");
            Object.UpdateImage();
            item.UpdatePosition();
            Object.Object.BoolValue(ResourceStrings.DecryptResourceString(30432), true);
            // Views named "fillingWater" are removed from the room once the scoop is filled.
            Object.RoomView.RemoveViewsNamed("fillingWater", false);
            return true;
        }



        /// <summary>
        /// Control is suspended only while the scoop holds content; Ic_fill_cone clears the flag
        /// after handing the content over. "Fixed" is cleared in both cases.
        /// </summary>
        public static bool Ic_scoop_stop(ObjectView Object)
        {
            if (Object.GetSubviewList().Count > 0)
            {
                Object.Object.BoolValue("Control_suspended", true);
            }

            Object.Object.BoolValue("Fixed", false);
            return true;
        }

        public static bool Ic_scoop_rest_test(DHObject Object, DHObject subject)
        {
            if (!Object.IsType("dustpan_place"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts exactly the objects that Ic_scoop_rest_test accepts, without acting on them.
        /// </summary>
        public static bool Ic_scoop_rest(ObjectView Object, ObjectView subject)
        {
            if (Object.Object.IsType("dustpan_place"))
            {
                return true;
            }

            return false;
        }


        public static bool Ic_fill_cone(ObjectView cone, ObjectView scoop)
        {
            var closure = new FillConeClosure();
            closure.Target = scoop;
            // The originally touched view is kept for the intersection test, even if cone is
            // replaced by its parent below.
            var item = cone;
            // A view of this resource-string type that is not held by this scoop stands for the
            // cone that holds it, so the cone's parent view is used instead.
            if (cone.Object.IsType(ResourceStrings.DecryptResourceString(28496)) && cone.GetSuperview() != closure.Target)
            {
                cone = (ObjectView)cone.GetSuperview();
            }

            if (!cone.Object.IsType("icecreamcone"))
            {
                return false;
            }
            if (!cone.GetUserInteractionEnabled())
            {
                return false;
            }
            if (scoop.GetSubviewList().Count == 0)
            {
                return false;
            }
            // A cone with 4 or more subviews is full; with 3 it can still take more.
            if (cone.GetSubviewList().Count > 3)
            {
                return false;
            }

            // The scoop must be moving slowly, at speed 80 or less, and have a Vector_y of at
            // least 1.
            if (scoop.Object.MovingSpeed() > 80)
                return false;
            if (scoop.Object.Vector_y < 1)
                return false;

            var content = scoop.GetSubviewList()[0] as ObjectView;
            // Both positions are compared in room coordinates; the drop is refused when the cone's
            // Y is below the content's Y.
            if (cone.GetSuperview().ConvertPointBetweenViews(cone.GetPositionValue(), cone.RoomView).Y < content.GetSuperview().ConvertPointBetweenViews(content.GetPositionValue(), cone.RoomView).Y)
                return false;
            if (!content.IntersectsWith(item))
                return false;
            // Only a cone whose State is empty accepts content; the same rule applies when
            // returning a cone to its holder.
            if (!cone.Object.State.IsEqualToString(""))
                return false;

            // The content is dropped from the scoop, placed at its stored Center and then held by
            // the cone, so it changes parents without jumping.
            scoop.Drop(content);
            content.ApplyPosition(content.Object.Center);
            cone.Hold(content, "icecreamcone");
            content.Object.State = "away";
            content.UpdateImage();
            // The scoop is flipped to ScaleY -1 for 0.1 and set back to 1 at the end, a visual
            // tip-out only.
            UiView.AnimateInternal(0.1, 0, AnimationOptions.EaseType.A00030002, closure.FlipTargetVertically, closure.FlipTargetAfterTween);

            // If a Cup holds the cone, that cup is flagged for a fetcher update.
            DHObject parent = cone.Object.GetHolderOfType("Cup");
            if (parent != null)
            {
                parent.NeedsFetcherUpdate = true;
            }
            scoop.Object.BoolValue("Control_suspended", false);
            return true;
        }

        public static bool Ic_return_cone(ObjectView cone, ObjectView holder)
        {
            // Only the last object held by the holder under this key is checked for a cone already
            // on it.
            Collections2.ObjectList objectsOn = holder.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(19260)) as Collections2.ObjectList;
            DHObject Object = null;
            if (objectsOn != null)
            {
                if (objectsOn.Count > 0)
                {
                    Object = objectsOn[objectsOn.Count - 1] as DHObject;
                }
            }
            if (!cone.Object.IsType("icecreamcone"))
            {
                return false;
            }
            if (Object != null)
            {
                if ((Object.GetObjectsOn("icecreamcone") as Collections2.ObjectList).Count > 0)
                {
                    return false;
                }
            }

            if (!cone.Object.State.IsEqualToString(""))
            {
                return false;
            }

            // Holders.Coneholder lays the cone out after it is held, and its position is then
            // stored as Center.
            holder.Hold(cone, ResourceStrings.DecryptResourceString(19260));
            Holders.Coneholder(cone);
            cone.Object.Center = cone.GetPositionValue();
            return true;
        }

        public static bool Ic_put_straw_back(ObjectView bag, ObjectView dispenser)
        {
            var closure = new PutBackClosure();
            closure.Target = bag;
            closure.Anchor = dispenser;
            // The bag is set to "positioned" and its image refreshed before it fades toward the
            // dispenser and is destroyed.
            bag.Object.Position_state = "positioned";
            bag.UpdateImage();
            UiView.AnimateInternal(0.3, 0, AnimationOptions.EaseType.A00000002, closure.FadeTargetInAndFollowAnchor, closure.DestroyTargetAfterTween);
            return true;
        }

        /// <summary>
        /// Only "it_straw" items pass, and never into a bag held by a "cashier".
        /// </summary>
        public static bool Cs_put_in_bag_test(DHObject item, DHObject bag)
        {
            if (!item.IsType("it_straw"))
            {
                return false;
            }
            if (bag.Held)
            {
                if (bag.Held_by.IsType("cashier"))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The money goes to the cash drawer; the till rings it up and the money fades away there.</summary>
        private sealed class PayClosure
        {
            /// <summary>
            /// Money view that moves and is destroyed.
            /// </summary>
            public ObjectView Target;
            /// <summary>
            /// The till, used again for its animation in the door-open path.
            /// </summary>
            public ObjectView Subject;
            /// <summary>
            /// The "Cash" view whose position is the destination.
            /// </summary>
            public ObjectView Source;

            internal void MoveTargetToSource()
            {
                // Source's position is converted from its own parent into Target's parent's
                // coordinates, because the two views may sit under different parents.
                Target.ApplyPosition(Target.GetSuperview().ConvertPointFromView(Source.GetPositionValue(), Source.GetSuperview()));
            }

            internal void PlayAnimationAndTween(bool f)
            {
                Animations.Ps_till(Subject);
                // Same fade and destroy as the closed-door branch of Pay, started only after the
                // slide has finished.
                UiView.AnimateInternal(1.0, 0.3, AnimationOptions.EaseType.A00000002, FadeTargetToSource, DestroyTargetOnFade);
            }

            internal void FadeTargetToSource()
            {
                Target.ApplyPosition(Target.GetSuperview().ConvertPointFromView(Source.GetPositionValue(), Source.GetSuperview()));
                Target.SetOpacityValue(0f);
            }

            internal void DestroyTargetOnFade(bool f)
            {
                Target.Destroy();
            }
        }

        /// <summary>The scoop turns upside down to drop its ice cream on the cone, then turns back.</summary>
        private sealed class FillConeClosure
        {
            public ObjectView Target;

            internal void FlipTargetVertically()
            {
                // ScaleY -1 mirrors the scoop vertically; FlipTargetAfterTween restores it to 1.
                Target.ScaleY = -1f;
            }

            internal void FlipTargetAfterTween(bool f)
            {
                Target.ScaleY = 1f;
            }
        }

        /// <summary>The straw bag goes back into the dispenser, fading as it goes, and is removed.</summary>
        private sealed class PutBackClosure
        {
            public ObjectView Target;
            public ObjectView Anchor;

            internal void FadeTargetInAndFollowAnchor()
            {
                // The dispenser's position is converted into the bag's parent's coordinates while
                // the opacity goes to 0, so the bag moves and fades together before
                // DestroyTargetAfterTween removes it.
                Target.ApplyPosition(Target.GetSuperview().ConvertPointFromView(Anchor.GetPositionValue(), Anchor.GetSuperview()));
                Target.SetOpacityValue(0f);
            }

            internal void DestroyTargetAfterTween(bool f)
            {
                Target.Destroy();
            }
        }
    }
}
