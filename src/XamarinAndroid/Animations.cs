/*
 * Advances a beaker object by one step on each call, keeping all lasting state in the object's
 * number and bool properties and in its ingredient property bag. After running Cook and scaling
 * the background sound by fill level, it runs five timed reactions, each of which combines
 * ingredient amounts into a product once a countdown runs out. It then drains two products,
 * evaporates contents under high heat and redraws a liquid polygon. A shared state number lets a
 * reaction start only from idle (0). A shared countdown and color timer carry progress from call
 * to call, so the values written back near the end are what the next call resumes from.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using PolygonDrawing;
using Frames;
using GameObjects;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Ingredient amounts, state, countdown and timer are read once into locals here; every
        /// reaction test later in the same call uses these copies, not values a reaction has
        /// already zeroed in the bag.
        /// </summary>
        public static void Beaker(ObjectView view)
        {
            float fillLevel = (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(13792));
            Cook(view);
            if (view.BackgroundSound != null)
            {
                Audio2.SoundPlayer sound = view.BackgroundSound;
                // Multiplies the sound's current volume by the fill fraction of 90; for example, a
                // fill level of 45 halves it.
                sound.SetVolume(sound.GetVolume() * (fillLevel / 90f));
            }
            // An empty beaker stops here, so it runs no reactions, no shaking, no evaporation and
            // no redraw of the liquid.
            if (fillLevel == 0f)
                return;

            var dict = view.Object.ObjectValue(ResourceStrings.DecryptResourceString(13850)) as Dictionaries.PropertyBag;
            double ingredientA = dict[ResourceStrings.DecryptResourceString(13872)].DoubleValue();
            double ingredientB = dict[ResourceStrings.DecryptResourceString(13878)].DoubleValue();
            double ingredientC = dict[ResourceStrings.DecryptResourceString(13884)].DoubleValue();
            double ingredientD = dict[ResourceStrings.DecryptResourceString(13890)].DoubleValue();
            double mixtureDC = dict[ResourceStrings.DecryptResourceString(13896)].DoubleValue();
            double mixtureBC = dict[ResourceStrings.DecryptResourceString(13902)].DoubleValue();
            double mixtureAC = dict[ResourceStrings.DecryptResourceString(13908)].DoubleValue();
            int countdown = (int)view.Object.NumberValue(ResourceStrings.DecryptResourceString(13914));
            int state = (int)view.Object.NumberValue(ResourceStrings.DecryptResourceString(13938));
            int colorTimer = (int)view.Object.NumberValue(ResourceStrings.DecryptResourceString(13960));

            // While the color timer is nonzero, each of four current color values moves 3% of the
            // way toward its target per call: with current 0 and target 1 it becomes 0.03, then
            // 0.0591, closing in geometrically.
            if (colorTimer != 0)
            {
                double blend = 0.97;
                view.Object.NumberValue(ResourceStrings.DecryptResourceString(13976), (1d - blend) * view.Object.NumberValue(ResourceStrings.DecryptResourceString(13992)) + blend * view.Object.NumberValue(ResourceStrings.DecryptResourceString(13976)));
                view.Object.NumberValue(ResourceStrings.DecryptResourceString(14010), (1d - blend) * view.Object.NumberValue(ResourceStrings.DecryptResourceString(14026)) + blend * view.Object.NumberValue(ResourceStrings.DecryptResourceString(14010)));
                view.Object.NumberValue(ResourceStrings.DecryptResourceString(14044), (1d - blend) * view.Object.NumberValue(ResourceStrings.DecryptResourceString(14060)) + blend * view.Object.NumberValue(ResourceStrings.DecryptResourceString(14044)));
                view.Object.NumberValue(ResourceStrings.DecryptResourceString(14078), (1d - blend) * view.Object.NumberValue(ResourceStrings.DecryptResourceString(14094)) + blend * view.Object.NumberValue(ResourceStrings.DecryptResourceString(14078)));
                // Counts the timer down once per call and clamps it at zero, so blending stops
                // after as many calls as a reaction set (200 or 1000).
                colorTimer--;
                if (colorTimer < 0)
                    colorTimer = 0;
                view.Object.NumberValue(ResourceStrings.DecryptResourceString(13960), (double)colorTimer);
            }

            float heat = (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(13816));

            // Each reaction follows the same pattern. The first call that meets the condition from
            // idle sets the state and a countdown of 100, each later call decrements it, and the
            // reaction fires when it reaches zero, on the 101st call. If the condition fails
            // partway through, the state returns to idle and progress is lost.
            if (ingredientA > 20d && ingredientB > 20d && heat > 250f)
            {
                if (state == 1)
                {
                    countdown--;
                    if (countdown == 0)
                    {
                        // Firing zeroes both inputs, stores their sum under a product key, sets
                        // new color targets and restarts the color timer, spawns five smoke puffs
                        // and clears a room flag. The state stays 1 with countdown 0 until a later
                        // call sees the inputs gone and resets it.
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13872));
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13878));
                        dict[ResourceStrings.DecryptResourceString(5290)] = GameItems.ValueFactory.FromDouble(ingredientA + ingredientB);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14060), 0.95);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13992), 0.05);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14026), 1d);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14094), 1d);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13960), 200d);
                        for (int i = 0; i < 5; i++)
                            CreateSmokePuff(view);
                        view.RoomView.SetBoolValue(ResourceStrings.DecryptResourceString(14112), false);
                    }
                }
                else if (state == 0)
                {
                    state = 1;
                    countdown = 100;
                }
            }
            else if (state == 1)
            {
                state = 0;
                countdown = 0;
            }

            // Unlike the first reaction, this one needs no heat; its product is the mixtureDC
            // amount used by the next reaction.
            if (ingredientD > 20d && ingredientC > 20d)
            {
                if (state == 2)
                {
                    countdown--;
                    if (countdown == 0)
                    {
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13890));
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13884));
                        dict[ResourceStrings.DecryptResourceString(13896)] = GameItems.ValueFactory.FromDouble(ingredientD + ingredientC);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14060), 0.1);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13992), 0d);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14026), 0d);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14094), 1d);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13960), 200d);
                        for (int i = 0; i < 5; i++)
                            CreateSmokePuff(view);
                        view.RoomView.SetBoolValue(ResourceStrings.DecryptResourceString(14112), false);
                    }
                }
                else if (state == 0)
                {
                    state = 2;
                    countdown = 100;
                }
            }
            else if (state == 2)
            {
                state = 0;
                countdown = 0;
            }

            // Heating mixtureDC takes a longer countdown of 300 calls. It moves the whole
            // mixtureDC amount to another key and sets a 1000-call color timer with ten smoke
            // puffs.
            if (mixtureDC > 40d && heat > 250f)
            {
                if (state == 3)
                {
                    countdown--;
                    if (countdown == 0)
                    {
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13896));
                        dict[ResourceStrings.DecryptResourceString(8820)] = GameItems.ValueFactory.FromDouble(mixtureDC);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14060), 0.9);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13992), 0.9);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14026), 0.7);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14094), 0.75);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13960), 1000d);
                        for (int i = 0; i < 10; i++)
                            CreateSmokePuff(view);
                        view.RoomView.SetBoolValue(ResourceStrings.DecryptResourceString(14112), false);
                    }
                }
                else if (state == 0)
                {
                    state = 3;
                    countdown = 300;
                }
            }
            else if (state == 3)
            {
                state = 0;
                countdown = 0;
            }

            // Produces mixtureBC, which the step after this one drains away over later calls.
            if (ingredientB > 20d && ingredientC > 20d)
            {
                if (state == 4)
                {
                    countdown--;
                    if (countdown == 0)
                    {
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13878));
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13884));
                        dict[ResourceStrings.DecryptResourceString(13902)] = GameItems.ValueFactory.FromDouble(ingredientB + ingredientC);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14060), 0.8);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13992), 0.8);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14026), 0.2);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14094), 1d);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13960), 200d);
                        for (int i = 0; i < 3; i++)
                            CreateSmokePuff(view);
                        view.RoomView.SetBoolValue(ResourceStrings.DecryptResourceString(14112), false);
                    }
                }
                else if (state == 0)
                {
                    state = 4;
                    countdown = 100;
                }
            }
            else if (state == 4)
            {
                state = 0;
                countdown = 0;
            }

            // While mixtureBC is positive, its flag stays on and each call removes 0.1 from both
            // mixtureBC and the fill level; for example, 2.0 lasts about 20 calls. The last step
            // can leave mixtureBC slightly negative, which ends the drain.
            if (mixtureBC > 0d)
            {
                view.Object.BoolValue(ResourceStrings.DecryptResourceString(14136), true);
                dict[ResourceStrings.DecryptResourceString(13902)] = GameItems.ValueFactory.FromDouble(mixtureBC - 0.1);
                fillLevel -= 0.1f;
                view.Object.NumberValue(ResourceStrings.DecryptResourceString(13792), (double)fillLevel);
            }
            else
            {
                view.Object.BoolValue(ResourceStrings.DecryptResourceString(14136), false);
            }

            // Combines ingredients A and C into mixtureAC with no heat requirement; it can only
            // start while no other reaction holds the state.
            if (ingredientA > 20d && ingredientC > 20d)
            {
                if (state == 5)
                {
                    countdown--;
                    if (countdown == 0)
                    {
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13872));
                        dict.SetValueForKey(GameItems.ValueFactory.FromLong(0L), ResourceStrings.DecryptResourceString(13884));
                        dict[ResourceStrings.DecryptResourceString(13908)] = GameItems.ValueFactory.FromDouble(ingredientA + ingredientC);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14060), 0.1);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13992), 0.9);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14026), 0.8);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(14094), 1d);
                        view.Object.NumberValue(ResourceStrings.DecryptResourceString(13960), 200d);
                        for (int i = 0; i < 3; i++)
                            CreateSmokePuff(view);
                        view.RoomView.SetBoolValue(ResourceStrings.DecryptResourceString(14112), false);
                    }
                }
                else if (state == 0)
                {
                    state = 5;
                    countdown = 100;
                }
            }
            else if (state == 5)
            {
                state = 0;
                countdown = 0;
            }

            // Same drain as mixtureBC. When both mixtures are positive in one call, the fill level
            // drops by 0.2.
            if (mixtureAC > 0d)
            {
                view.Object.BoolValue(ResourceStrings.DecryptResourceString(14154), true);
                dict[ResourceStrings.DecryptResourceString(13908)] = GameItems.ValueFactory.FromDouble(mixtureAC - 0.1);
                fillLevel -= 0.1f;
                view.Object.NumberValue(ResourceStrings.DecryptResourceString(13792), (double)fillLevel);
            }
            else
            {
                view.Object.BoolValue(ResourceStrings.DecryptResourceString(14154), false);
            }

            // Persists state and countdown so the next call continues any running reaction.
            view.Object.NumberValue(ResourceStrings.DecryptResourceString(13938), (double)state);
            view.Object.NumberValue(ResourceStrings.DecryptResourceString(13914), (double)countdown);
            // The beaker shakes while a countdown is running; for a non-negative random value the
            // rotation is a whole number from -3 to 2.
            if (countdown != 0)
            {
                view.PlaySound();
                view.SetRotationValue(Randomness.AppUtilities.NextRandomNumber() % 6 - 3f);
            }
            else if (!view.Object.Moving)
            {
                // The beaker is only straightened and silenced when the object isn't moving, so
                // motion elsewhere keeps its rotation and sound.
                view.SetRotationValue(0f);
                view.StopSound();
            }

            PolygonDrawNode liquidNode = null;
            // If several polygon nodes are present, the last one found in the descendant list is
            // used.
            foreach (object child in view.CollectDescendants())
            {
                if (child is PolygonDrawNode)
                    liquidNode = child as PolygonDrawNode;
            }
            // The overlay is built on the first drawing call only; later calls find its polygon
            // node among the descendants and skip this block.
            if (liquidNode == null)
            {
                var overlay = new UiView(view.GetContentRect());
                overlay.SetOpacityValue(0.8f);
                view.AddSubview(overlay);
                liquidNode = new PolygonDrawNode(view.GetContentRect());
                overlay.AddSubview(liquidNode);
                var maskFrame = new FrameNode();
                var maskSprite = SpriteCache.Create(ResourceStrings.DecryptResourceString(14170));
                maskFrame.SetBoundingBox(CGRect.Make(0f, 0f, maskSprite.GetContentSize().Width, maskSprite.GetContentSize().Height));
                maskFrame.SetContent(maskSprite.GetSprite());
                // The sprite-sized frame is set as the overlay's master frame, which the overlay
                // presumably uses to mask the liquid to the beaker's shape.
                overlay.attachment.SetMasterFrame(maskFrame);
                view.AttachOverlay(overlay);
            }

            // For a uniform non-negative random value, only 19 out of 0 to 19 passes, so a bubble
            // appears on about one call in twenty when the beaker is warm and more than 10 full.
            if (heat > 150f && fillLevel > 10d && Randomness.AppUtilities.NextRandomNumber() % 20 > 18)
            {
                DHObject bubble = CreateSmokePuff(view);
                bubble.BoolValue(ResourceStrings.DecryptResourceString(14204), true);
            }

            if (heat > 250f)
            {
                // Evaporation starts from the local fill level, which already includes this call's
                // drains, so the write below keeps both reductions.
                double level = fillLevel;
                double evaporation = 0.01;
                // Evaporation stops once it would take the level to 1 or below.
                if (level - evaporation > 1d)
                {
                    var contents = view.Object.ObjectValue(ResourceStrings.DecryptResourceString(13850)) as Dictionaries.PropertyBag;
                    // Keys are copied first because entries are replaced while iterating.
                    foreach (string key in new List<string>(contents.Keys))
                    {
                        double amount = contents[key].DoubleValue();
                        // Each entry loses a share of 0.01 in proportion to its amount; at level
                        // 50, an amount of 20 loses 0.004. The total drops by 0.01 when the
                        // amounts sum to the level.
                        amount -= evaporation * (amount / level);
                        contents[key] = GameItems.ValueFactory.FromDouble(amount);
                    }
                    view.Object.NumberValue(ResourceStrings.DecryptResourceString(13792), level - evaporation);
                }
            }

            liquidNode.FindSuperview().MarkForRedraw();
            // Under heat the liquid height randomly rises by 0 or 1/36 of full, which is 0 or 1
            // unit of the 36-unit height, making the surface flicker.
            float proportion = fillLevel / 90f;
            if (heat > 150f)
                proportion += Randomness.AppUtilities.NextRandomNumber() % 2 / 36f;
            // Axis-aligned rectangle from x -11.5 to 14.5 with its bottom at -23; a full level of
            // 90 puts the top at 13. The height is not clamped.
            var points = new CCPoint[]
            {
                new CCPoint(-11.5f, -23f),
                new CCPoint(14.5f, -23f),
                new CCPoint(14.5f, -23f + 36f * proportion),
                new CCPoint(-11.5f, -23f + 36f * proportion)
            };
            liquidNode.SetPoints(points);
            // Color channels are stored inverted, so a stored value of 0.05 draws as 0.95. Only
            // the first three blended values feed the color, and alpha is fixed at 0.9.
            liquidNode.SetFillColor(new CCColor4F(
                1f - (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(13976)),
                1f - (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(14010)),
                1f - (float)view.Object.NumberValue(ResourceStrings.DecryptResourceString(14044)),
                0.9f));
            // The polygon is still recomputed at low levels but is hidden unless the fill level is
            // above 4.
            liquidNode.Visible = fillLevel > 4d;
        }
    }
}
