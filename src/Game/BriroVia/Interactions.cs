/*
 * Static handlers for interactions between objects in a room, each taking the views or objects
 * involved and changing their position, rotation, stored values, sound or drawing. Pouring comes
 * in pairs: Fill_beaker and Pour_beaker_in_sink change the tilt and the stored liquid amounts by a
 * fixed step on each call, and their _stop partners animate the tilted view back to zero rotation.
 * Erase keeps the eraser's last board point in a temporary value, so the stroke drawn on each call
 * joins the one before it. The small nested classes hold a target view, so a parameterless method
 * can be handed to UiView.Animate.
 */
using System;
using System.Collections.Generic;
using Audio;
using Box2D.Dynamics.Contacts;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Models;
using Nodes;

namespace BriroVia
{
    partial class Interactions
    {
        public static void Cradle_ball(ObjectView ball, b2Contact contact, float impulse)
        {
            // The sound's volume is set from the contact impulse, and the value left when the
            // method ends is impulse / 20, so an impulse of 10 gives a volume of 0.5.
            AudioPlayer sound = ball.PlaySound();
            sound.Volume = impulse / 4f;

            sound.Volume = impulse / 20f;
        }


        public static bool Hang_schoolbag(ObjectView bag, ObjectView hook)
        {
            // The hook's slot is read under the same resource key that the bag is held under at
            // the end, so a bag already on the hook is taken off before the new one goes on.
            Collections2.ObjectList objectsOn = (Collections2.ObjectList)hook.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(27826));
            if (objectsOn != null && objectsOn.Count > 0)
            {
                CenterAndRefreshAction refresh = new CenterAndRefreshAction();
                // Only the first held object is moved off; the list is not looped over.
                DHObject notebook = (DHObject)objectsOn[0];
                refresh.TargetView = hook.FindObjectView(notebook);

                // The view's position is still in the hook's coordinate space here, so it is
                // converted to room space before Drop; this keeps it from jumping on screen when
                // its parent changes.
                refresh.TargetView.ApplyPosition(refresh.TargetView.RoomView.ConvertPointFromView(refresh.TargetView.GetPositionValue(), refresh.TargetView.GetSuperview()));
                hook.Drop(refresh.TargetView);
                refresh.TargetView.Object.PlaceAtMinz(refresh.TargetView.GetPositionValue(), 0f);

                // The action object carries the target view into the 0.1-second animation, which
                // moves it to its object's stored center and resets its transform.
                UiView.Animate(0.1, new Action(refresh.CenterAndRefresh));
            }

            // This runs whether or not anything was removed, and the method returns true in every
            // case.
            hook.Hold(bag, ResourceStrings.DecryptResourceString(27826));

            return true;
        }

        public static bool Fill_beaker(ObjectView beaker, ObjectView chemical_flask)
        {
            ObjectView backFlaskObject = null;
            ObjectView node = null;
            float beakerFill = 0;
            float beakerFillColorR = 0;
            float beakerFillColorG = 0;
            float beakerFillColorB = 0;
            float beakerFillAlpha = 0;


            float flaskFillColorR = 0;
            float flaskFillColorG = 0;
            float flaskFillColorB = 0;
            float flaskFillAlpha = 1;

            double pourAmount = 0.2;

            float pourColorR = 0;
            float pourColorG = 0;
            float pourColorB = 0;


            // The pour is refused when the beaker's Y in room space is smaller than the flask's;
            // both points are first converted from their own parents into room coordinates so they
            // can be compared.
            if (beaker.RoomView.ConvertPointFromView(beaker.GetPositionValue(), beaker.GetSuperview()).Y < beaker.RoomView.ConvertPointFromView(chemical_flask.GetPositionValue(), chemical_flask.FindSuperview()).Y)
                return false;

            beakerFill = beaker.Object.Value(ResourceStrings.DecryptResourceString(13792));
            // A beaker already filled past 80 takes no more, and the flask does not tilt.
            if (beakerFill > 80f)
                return false;


            // The flask's first subview is reused as the node that plays the pour sound; only when
            // the flask has no subviews is a new object built and held on the flask, so later
            // calls find and reuse it.
            if (chemical_flask.GetSubviewList().Count != 0)
            {
                node = chemical_flask.GetSubviewList()[0] as ObjectView;
            }
            else
            {
                Dictionaries.PropertyBag dict = new Dictionaries.PropertyBag();

                dict.SetObjectForKey(ResourceStrings.DecryptResourceString(27844), ResourceStrings.DecryptResourceString(14232));
                dict.SetObjectForKey(GameItems.ValueFactory.FromLong(1L), ResourceStrings.DecryptResourceString(5220));
                dict.SetObjectForKey(GameItems.ValueFactory.FromLong(1L), ResourceStrings.DecryptResourceString(5302));

                DHObject object2 = new DHObject(dict, chemical_flask.Object.Room);
                node = new ObjectView(object2);

                chemical_flask.Hold(node, ResourceStrings.DecryptResourceString(27844));
            }

            // Fill_beaker_stop stops this same sound through the flask's first subview.
            node.PlayBackgroundSound(ResourceStrings.DecryptResourceString(27858));

            // The flask tilts toward the beaker by 2 degrees per call, positive when the beaker is
            // to its right and negative otherwise. The limit is checked before the step, so a
            // rotation of 49 becomes 51 and then stays there.
            if (beaker.RoomView.ConvertPointFromView(beaker.GetPositionValue(), beaker.GetSuperview()).X > beaker.RoomView.ConvertPointFromView(chemical_flask.GetPositionValue(), chemical_flask.GetSuperview()).X)
            {
                if (chemical_flask.GetRotationValue() < 50f)
                {
                    chemical_flask.SetRotationValue(chemical_flask.GetRotationValue() + 2f);
                }
            }
            else if (chemical_flask.GetRotationValue() > -50f)
            {
                chemical_flask.SetRotationValue(chemical_flask.GetRotationValue() - 2f);
            }

            pourAmount = 0.2;
            // The flask's chemical name serves as the key into the beaker's per-chemical amounts
            // and picks the pour colour below.
            string chemical = chemical_flask.Object.StringValue(ResourceStrings.DecryptResourceString(27884));

            Dictionaries.PropertyBag chemicals = (Dictionaries.PropertyBag)beaker.Object.ObjectValue(ResourceStrings.DecryptResourceString(13850));
            double chemicalAmount = chemicals[chemical].DoubleValue();
            chemicalAmount += pourAmount;
            // Each call adds 0.2 to that chemical's tally; for example, 1.0 becomes 1.2.
            chemicals[chemical] = GameItems.ValueFactory.FromDouble(chemicalAmount);

            backFlaskObject = beaker;
            if (beakerFill > 99f)
                beakerFill = 99f;

            // The defaults are black and fully opaque, and a chemical name that matches none of
            // the branches keeps them.
            flaskFillColorR = 0f;
            flaskFillColorG = 0f;
            flaskFillColorB = 0f;
            flaskFillAlpha = 1f;

            if (chemical != null)
            {
                if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(17010)))
                {
                    flaskFillColorR = 1f;
                    flaskFillColorG = 0f;
                    flaskFillColorB = 1f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(17038)))
                {
                    flaskFillColorR = 0.76f;
                    flaskFillColorG = 1f;
                    flaskFillColorB = 0.29f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(27904)))
                {
                    flaskFillColorR = 0.29f;
                    flaskFillColorG = 0.87f;
                    flaskFillColorB = 1f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(27912)))
                {
                    flaskFillColorR = 0.19f;
                    flaskFillColorG = 0.77f;
                    flaskFillColorB = 0.8f;
                    flaskFillAlpha = 0.4f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(13872)))
                {
                    flaskFillColorR = 0.75f;
                    flaskFillColorG = 1f;
                    flaskFillColorB = 0.5f;
                    flaskFillAlpha = 0.6f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(13878)))
                {
                    flaskFillColorR = 0.7f;
                    flaskFillColorG = 0.12f;
                    flaskFillColorB = 0.8f;
                    flaskFillAlpha = 0.4f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(13884)))
                {
                    flaskFillColorR = 0.99f;
                    flaskFillColorG = 0.8f;
                    flaskFillColorB = 0.5f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(17080)))
                {
                    flaskFillColorR = 0.73f;
                    flaskFillColorG = 0.29f;
                    flaskFillColorB = 1f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(17096)))
                {
                    flaskFillColorR = 0.92f;
                    flaskFillColorG = 0.58f;
                    flaskFillColorB = 0.25f;
                }
                else if (chemical.IsEqualToString(ResourceStrings.DecryptResourceString(13890)))
                {
                    flaskFillColorR = 1f;
                    flaskFillColorG = 0.1f;
                    flaskFillColorB = 0.7f;
                }
            }

            // The colour mixed into the beaker is the complement of the flask colour; for example,
            // 0.76, 1, 0.29 gives 0.24, 0, 0.71, and the black default gives white.
            pourColorR = 1f - flaskFillColorR;
            pourColorG = 1f - flaskFillColorG;
            pourColorB = 1f - flaskFillColorB;

            // backFlaskObject is the beaker itself, so the stored colour is read and written back
            // on the same object whose fill is updated below.
            beakerFillColorR = backFlaskObject.Object.Value(ResourceStrings.DecryptResourceString(13976));
            beakerFillColorG = backFlaskObject.Object.Value(ResourceStrings.DecryptResourceString(14010));
            beakerFillColorB = backFlaskObject.Object.Value(ResourceStrings.DecryptResourceString(14044));
            beakerFillAlpha = backFlaskObject.Object.Value(ResourceStrings.DecryptResourceString(14078));

            // This is a weighted average of the old colour, weighted by the fill, and the pour
            // colour, weighted by twice the pour amount, divided by fill plus the pour amount
            // once. For example, with a fill of 10, a stored R of 0.5 and a pour R of 0: (5 + 0) /
            // 10.2 ≈ 0.49.
            beakerFillColorR = (float)(beakerFillColorR * beakerFill + pourColorR * (pourAmount * 2)) / (float)(beakerFill + pourAmount);
            beakerFillColorG = (float)(beakerFillColorG * beakerFill + pourColorG * (pourAmount * 2)) / (float)(beakerFill + pourAmount);
            beakerFillColorB = (float)(beakerFillColorB * beakerFill + pourColorB * (pourAmount * 2)) / (float)(beakerFill + pourAmount);
            // Alpha uses the flask alpha with single weight; for example, a fill of 10, a stored
            // alpha of 0.5 and a flask alpha of 1 give (5 + 0.2) / 10.2 = 0.51.
            beakerFillAlpha = (float)(beakerFillAlpha * beakerFill + flaskFillAlpha * pourAmount) / (float)(beakerFill + pourAmount);

            backFlaskObject.Object.NumberValue(ResourceStrings.DecryptResourceString(13976), (double)beakerFillColorR);
            backFlaskObject.Object.NumberValue(ResourceStrings.DecryptResourceString(14010), (double)beakerFillColorG);
            backFlaskObject.Object.NumberValue(ResourceStrings.DecryptResourceString(14044), (double)beakerFillColorB);
            backFlaskObject.Object.NumberValue(ResourceStrings.DecryptResourceString(14078), (double)beakerFillAlpha);

            // The fill rises by the same 0.2 that was added to the chemical's tally.
            beakerFill += (float)pourAmount;
            if (beakerFill > 100f)
                beakerFill = 100f;

            backFlaskObject.Object.NumberValue(ResourceStrings.DecryptResourceString(13792), (double)beakerFill);

            return true;
        }

        public static bool Fill_beaker_stop(ObjectView Object)
        {
            ResetAngleAction resetAngle = new ResetAngleAction();
            resetAngle.TargetView = Object;

            // The flask's first subview is the sound node that Fill_beaker reused or created.
            if (resetAngle.TargetView.GetSubviewList().Count != 0)
            {
                ((ObjectView)resetAngle.TargetView.GetSubviewList()[0]).StopBackgroundSound();
            }


            // Over 0.2 seconds the flask's rotation goes back to 0.
            UiView.Animate(0.2, new Action(resetAngle.ResetAngle));


            return true;
        }

        public static bool Pour_beaker_in_sink(ObjectView sink, ObjectView beaker)
        {
            // A beaker that is still held is not poured.
            if (beaker.Object.IsHeld)
                return false;

            double pourAmount = 3d;
            double beakerFill = beaker.Object.Value(ResourceStrings.DecryptResourceString(13792));

            // The tilt grows as the beaker empties: a fill of 40 gives a rotation of -50, and a
            // fill of 0 gives -90.
            beaker.SetRotationValue(-(90f - (float)beakerFill));

            // When a 3-unit step would leave less than 1, the call returns true after the tilt
            // only; for example, a fill of 3.5 stops here, and no level or amount is changed.
            if (beakerFill - pourAmount < 1d)
                return true;

            beaker.RoomView.SetLevel(ResourceStrings.DecryptResourceString(27920), true);

            Dictionaries.PropertyBag dict =
                (Dictionaries.PropertyBag)beaker.Object.ObjectValue(ResourceStrings.DecryptResourceString(13850));

            // A copy of the keys is looped over so entries can be written back while the loop
            // runs.
            foreach (string key in new List<string>(dict.Keys))
            {
                double f = dict[key].DoubleValue();
                // Each chemical loses its share of the 3 units in proportion to its part of the
                // fill; for example, with a fill of 30, a tally of 10 becomes 10 − 3 × 10/30 = 9.
                f -= pourAmount * (f / beakerFill);
                dict[key] = GameItems.ValueFactory.FromDouble(f);
            }

            // The fill is lowered by the full 3 units, matching the sum of the per-chemical
            // reductions when the tallies add up to the fill.
            beaker.Object.NumberValue(ResourceStrings.DecryptResourceString(13792), beakerFill - pourAmount);

            return true;
        }

        public static bool Pour_beaker_in_sink_stop(ObjectView obj)
        {
            ClearTiltAction clearTilt = new ClearTiltAction();
            clearTilt.TargetView = obj;

            UiView.Animate(0.2, new Action(clearTilt.ClearTilt));


            return true;
        }

        public static bool Erase(ObjectView boardView, ObjectView eraser)
        {
            // The room level is optional; when it exists, one of its values is set to 10 on each
            // erase call.
            ObjectView boardImage = boardView.RoomView.GetLevel(ResourceStrings.DecryptResourceString(27936));
            if (boardImage != null)
                boardImage.Object.NumberValue(ResourceStrings.DecryptResourceString(14294), 10d);

            SketchLayer boardObject = (SketchLayer)boardView.Object.ObjectValue(ResourceStrings.DecryptResourceString(14280));

            // For the eraser with this name, a fixed point (24, 190) in the eraser's own
            // coordinates marks where it rubs, rather than its position in its parent.
            bool usesTipOffset = eraser.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(27964));

            CCPoint? previousLocation = (CCPoint?)eraser.Object.TempObject(ResourceStrings.DecryptResourceString(27974));

            CCPoint currentLocation = boardView.ConvertPointFromView(eraser.GetPositionValue(), eraser.GetSuperview());
            if (usesTipOffset)
            {
                currentLocation = boardView.ConvertPointFromView(new CCPoint(24f, 190f), eraser);
            }

            // On the first call there is no stored point, so the segment starts and ends at the
            // same place.
            if (!previousLocation.HasValue)
                previousLocation = currentLocation;

            boardObject.DrawShadowSegment(previousLocation?.X ?? 0f, previousLocation?.Y ?? 0f, currentLocation.X, currentLocation.Y);

            // The current point is stored so the next call's segment starts where this one ended.
            eraser.Object.TempObject(ResourceStrings.DecryptResourceString(27974), currentLocation);

            // The sketch layer is rendered into a texture and shown through the board's first
            // subview, so each call updates what the player sees.
            boardView.GetSubviewList()[0].attachment.SetTexture(boardObject.GetTexture());

            // The named eraser keeps its image; other erasers change their position state and
            // redraw, and Erase_stop changes them back.
            if (eraser.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(27964)))
                return true;

            eraser.Object.Position_state = ResourceStrings.DecryptResourceString(28002);
            eraser.UpdateImage();

            return true;
        }

        public static void Erase_stop(ObjectView eraser)
        {
            if (eraser.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(27964)))
                return;


            // Clearing the position state and calling UpdateImage undoes the image change made in
            // Erase.
            eraser.Object.Position_state = "";
            eraser.UpdateImage();
        }

        public static bool School_eraser_place_test(DHObject item, DHObject shelf)
        {
            // The item may be placed only when it is of the given type, whatever the shelf is.
            if (!item.IsType(ResourceStrings.DecryptResourceString(28020)))
                return false;

            return true;
        }

        /// <summary>The notebook taken off the hook settles where it was put down.</summary>
        private sealed class CenterAndRefreshAction
        {
            /// <summary>
            /// Set before the action is passed to UiView.Animate and read when the animation runs
            /// the method.
            /// </summary>
            public ObjectView TargetView;

            internal void CenterAndRefresh()
            {
                // The view moves to its object's stored center, and its transform is then reset.
                TargetView.ApplyPosition(TargetView.Object.Center);
                TargetView.ResetTransform();
            }
        }

        /// <summary>The flask, done pouring, stands up again.</summary>
        private sealed class ResetAngleAction
        {
            /// <summary>
            /// The flask view whose rotation the animation returns to zero.
            /// </summary>
            public ObjectView TargetView;

            internal void ResetAngle()
            {
                TargetView.SetRotationValue(0f);
            }
        }

        /// <summary>The beaker, done pouring into the sink, stands up again.</summary>
        private sealed class ClearTiltAction
        {
            /// <summary>
            /// The beaker view whose rotation the animation returns to zero.
            /// </summary>
            public ObjectView TargetView;

            internal void ClearTilt()
            {
                TargetView.SetRotationValue(0f);
            }
        }
    }
}
