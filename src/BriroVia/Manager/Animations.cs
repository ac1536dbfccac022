/*
 * Static helpers that move, rotate, fade, scale, hide and re-flag ObjectView instances in a
 * CocosSharp scene, mostly through Nodes.UiView animation calls. Each call takes one or two
 * delegates, and a step only starts once the previous call reaches its second delegate, which is
 * how a chain of poses is kept in order. Calls issued one after another in the same method body,
 * rather than nested, are not ordered by any callback. Views share state through boolean flags on
 * their Object, keyed by strings from Localization.ResourceStrings.DecryptResourceString, and one
 * helper reuses another to finish a bob.
 */
using CocosSharp;
using TalteVio;
using System;
using System.Collections.Generic;

namespace BriroVia
{
    internal partial class Animations
    {
        /// <summary>
        /// Resets face and ball rotation, then chains two more steps: one brings the ball to the
        /// front and plays "throw1", and the next turns the face to 70 and shifts the ball 310
        /// units left of its object's stored center, for example from (400, 200) to (90, 200),
        /// before a nested call plays "bounce2".
        /// </summary>
        public static void ball_appear_toss_anim(ObjectView ball, ObjectView face, MyGame game)
        {
            Nodes.UiView.Animate(0.05, delegate
            {
                face.SetRotationValue(0f);
                ball.SetRotationValue(0f);
                // The first delegate brings the ball to the front and plays the throw sound. The
                // second delegate, which only runs after that, does the move and leads on to the
                // bounce sound.
                Nodes.UiView.AnimateInternal(0.05, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                {
                    ball.BringToFront();
                    game.SoundPlayer.Play("throw1", 1);
                }, delegate
                {
                    face.SetRotationValue(70f);
                    // The offset is taken from ball.Object.Center, not from the view's current
                    // position, so calling this twice does not stack two 310-unit shifts.
                    ball.ApplyPosition(ball.Object.Center - new CCPoint(310, 0f));
                    Nodes.UiView.Animate(0.6, delegate
                    {
                        // The first delegate is null, so this call changes nothing itself. It only
                        // serves to run the bounce sound from its second delegate.
                        Nodes.UiView.AnimateInternal(0.15, 0.3, AnimationOptions.EaseType.CurveEaseInOut, null, delegate
                        {
                            game.SoundPlayer.Play("bounce2", 1);
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Sets the bubble's opacity to 1 and the person's X scale to 1.1. Both changes sit in the
        /// second delegate, because the first is null.
        /// </summary>
        public static void bubble_appear_anim(ObjectView bubble, ObjectView person)
        {
            Nodes.UiView.AnimateInternal(0.02, 0.03, AnimationOptions.EaseType.CurveEaseInOut, null, delegate
            {
                bubble.SetOpacityValue(1f);
                person.SetScaleXValue(1.1f);
            });
        }

        /// <summary>
        /// Returns the person's X scale to 1 and sets the bubble's rotation to 0. Bubble opacity is
        /// left as it is.
        /// </summary>
        public static void bubble_disappear_anim(ObjectView bubble, ObjectView person)
        {
            Nodes.UiView.AnimateInternal(0.05, 0.0, AnimationOptions.EaseType.CurveEaseInOut, null, delegate
            {
                bubble.SetRotationValue(0f);
                person.SetScaleXValue(1f);
            });
        }

        /// <summary>
        /// Bobs the view up 8 units over one call and back down 8 over the next, so its net
        /// position does not change. It then clears the flag under resource string 5942 on the
        /// view's object. what_the_jump_sound_anim also reuses this helper for its sound view.
        /// </summary>
        public static void Ps_ride_van_anim(ObjectView van)
        {
            Nodes.UiView.AnimateInternal(1.1, 0.0, AnimationOptions.EaseType.AllowUserInteraction, delegate
            {
                // Each offset is read from GetPositionValue at the moment the delegate runs. The
                // +8 here and the -8 in the nested step cancel only if nothing else moves the van
                // in between.
                van.ApplyPosition(new CCPoint(van.GetPositionValue().X, van.GetPositionValue().Y + 8f));
            }, delegate(bool finished)
            {
                Nodes.UiView.AnimateInternal(1.3, 0.0, AnimationOptions.EaseType.AllowUserInteraction, delegate
                {
                    van.ApplyPosition(new CCPoint(van.GetPositionValue().X, van.GetPositionValue().Y - 8f));

                }, delegate
                {
                    // The clear runs last in the chain, so the flag stays set for the whole
                    // up-and-down move.
                    van.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(5942), false);
                });
            });
        }

        /// <summary>
        /// Hides the van at once and stops any running animations on the three children. An empty
        /// 1.1 call then acts as a timer, and when it ends the children are hidden too.
        /// </summary>
        public static void Children_ride_van_anim(ObjectView child_white, ObjectView child_asian, ObjectView child_mexican, ObjectView van)
        {
            van.SetHidden(true);
            child_white.ClearAnimations();
            child_asian.ClearAnimations();
            child_mexican.ClearAnimations();
            // The first delegate is empty, so this call only delays the hiding that its second
            // delegate performs.
            Nodes.UiView.AnimateInternal(1.1, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
            {
            }, delegate
            {
                child_white.SetHidden(true);
                child_asian.SetHidden(true);
                child_mexican.SetHidden(true);
                // Only child_asian and child_mexican have the flag under resource string 5940
                // cleared. child_white is hidden but its flag is not touched.
                child_asian.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(5940), false);
                child_mexican.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(5940), false);

            });
        }

        /// <summary>
        /// Starts two chains at once. One tips the baby to rotation 70 and back to 0. The other
        /// steps the eyes, mouth, eyeClose and mouthOpen through a fixed run of rotations. faceType
        /// chooses the last pose, and skintype sets the eye rotation outside both chains.
        /// </summary>
        public static void Baby_sleep_anim(ObjectView baby, ObjectView eyes, ObjectView mouth, ObjectView eyeClose, ObjectView mouthOpen, int faceType, int skintype, ObjectView eyesposition)
        {

            // This first chain gives the body a single tilt lasting two 0.5 steps. It is not
            // linked to the face chain issued just after it.
            Nodes.UiView.AnimateInternal(0.5, 0.0, AnimationOptions.EaseType.LayoutSubviews, delegate
            {
                baby.SetRotationValue(70f);
            }, delegate (bool finished)
            {
                Nodes.UiView.AnimateInternal(0.5, 0.0, AnimationOptions.EaseType.LayoutSubviews, delegate
                {
                    baby.SetRotationValue(0f);
                }, null);
            });
            // The face chain runs a 1.5 step, then a 0.9 step, then eight 0.04 steps, and ends
            // with a 0.6 step. Every step after the first is started only from the previous step's
            // second delegate, so none of them overlap.
            Nodes.UiView.AnimateInternal(1.5, 2.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
            {
                eyes.SetRotationValue(0f);
                mouth.SetRotationValue(18f);
                eyeClose.SetRotationValue(2f);
                mouthOpen.SetRotationValue(0f);
            }, delegate (bool finished)
            {
                Nodes.UiView.AnimateInternal(0.9, 2.0, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                {
                    eyes.SetRotationValue(18f);
                    mouth.SetRotationValue(18f);
                    eyeClose.SetRotationValue(2f);
                    mouthOpen.SetRotationValue(0f);
                }, delegate(bool f2)
                {
                    Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                    {
                        eyes.SetRotationValue(18f);
                        mouth.SetRotationValue(0f);
                        eyeClose.SetRotationValue(2f);
                        mouthOpen.SetRotationValue(0f);
                    }, delegate(bool f)
                    {
                        Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                        {
                            eyes.SetRotationValue(0f);
                            mouth.SetRotationValue(0f);
                            eyeClose.SetRotationValue(2f);
                            mouthOpen.SetRotationValue(0f);
                        }, delegate(bool f3)
                        {
                            Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                            {
                                eyes.SetRotationValue(0f);
                                mouth.SetRotationValue(0f);
                                eyeClose.SetRotationValue(2f);
                                // mouthOpen goes to 20 here and again at the third 0.04 step after
                                // this one, with a 0 between them. That gives two short open-close
                                // cycles.
                                mouthOpen.SetRotationValue(20f);
                            }, delegate
                            {
                                Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                                {
                                    eyes.SetRotationValue(0f);
                                    mouth.SetRotationValue(0f);
                                    eyeClose.SetRotationValue(2f);
                                    mouthOpen.SetRotationValue(0f);
                                }, delegate
                                {
                                    Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                                    {
                                        eyes.SetRotationValue(0f);
                                        mouth.SetRotationValue(0f);
                                        eyeClose.SetRotationValue(2f);
                                        mouthOpen.SetRotationValue(0f);
                                    }, delegate
                                    {
                                        Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                                        {
                                            eyes.SetRotationValue(0f);
                                            mouth.SetRotationValue(0f);
                                            eyeClose.SetRotationValue(2f);
                                            mouthOpen.SetRotationValue(20f);
                                        }, delegate
                                        {
                                            Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                                            {
                                                eyes.SetRotationValue(0f);
                                                mouth.SetRotationValue(0f);
                                                eyeClose.SetRotationValue(2f);
                                                mouthOpen.SetRotationValue(0f);
                                            }, delegate
                                            {
                                                Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                                                {
                                                    eyes.SetRotationValue(0f);
                                                    mouth.SetRotationValue(18f);
                                                    eyeClose.SetRotationValue(2f);
                                                    mouthOpen.SetRotationValue(0f);
                                                }, delegate
                                                {
                                                    Nodes.UiView.AnimateInternal(0.6, 0.0, AnimationOptions.EaseType.LayoutSubviews, delegate
                                                    {
                                                        eyeClose.SetRotationValue(2f);
                                                        // Just before this block the eyes are at 0 and the
                                                        // mouth is at 18. For faceType 1 or 2 those values
                                                        // are written again unchanged. For 3 or 4 they are
                                                        // swapped. Any other value leaves them as they are.
                                                        if (faceType == 1 || faceType == 2)
                                                        {
                                                            mouth.SetRotationValue(18f);
                                                            eyes.SetRotationValue(0f);
                                                        }
                                                        else if (faceType == 3 || faceType == 4)
                                                        {
                                                            mouth.SetRotationValue(0f);
                                                            eyes.SetRotationValue(18f);
                                                        }
                                                        // eyeClose is set to 2 at the top of this block and
                                                        // to 0 here, so within this delegate the last value
                                                        // written is 0.
                                                        eyeClose.SetRotationValue(0f);
                                                    }, null);
                                                });
                                            });
                                        });
                                    });
                                });
                            });
                        });
                    });
                });
            });
            // These lines sit after both calls and outside every callback. A skintype of 1 gives
            // rotation 0, and any other value gives 2. The eyes are then placed at the center
            // stored on eyesposition's object.
            if (skintype == 1)
            {
                eyes.SetRotationValue(0f);
            }
            else
            {
                eyes.SetRotationValue(2f);
            }
            eyes.ApplyPosition(eyesposition.Object.Center);
        }

        /// <summary>
        /// Reads five entries from tools, so the array needs at least five elements even when
        /// animType is not 2. Only animType 2 animates anything: it spreads the first two boxes 140
        /// units apart, plays "clacking1", shows the fifth box and moves it onto the second, and
        /// fades out the first box.
        /// </summary>
        public static void toy_appear_toss_anim(ObjectView[] tools, int animType, MyGame game)
        {

            var first_box = tools[0];
            var second_box = tools[1];
            var third_box = tools[2];
            var fourth_box = tools[3];
            var fifth_box = tools[4];
            if (animType == 2)
            {
                // The first box moves right by 70 and the second moves left by 70. That opens a
                // gap of 140 units between where they stood before.
                first_box.ApplyPosition(new CCPoint(first_box.GetPositionValue().X + 70, first_box.GetPositionValue().Y));
                second_box.ApplyPosition(new CCPoint(second_box.GetPositionValue().X - 70, second_box.GetPositionValue().Y));
                game.SoundPlayer.Play("clacking1", 1);

                fifth_box.SetHidden(false);
                first_box.SetOpacityValue(1f);

                Nodes.UiView.AnimateInternal(2.0, 0.8, AnimationOptions.EaseType.CurveLinear, delegate
                {
                    // Reads second_box.Object.Center after the shift above. This assumes
                    // ApplyPosition and Object.Center are kept the same, which the shown code does
                    // not prove.
                    fifth_box.ApplyPosition(second_box.Object.Center);
                    fifth_box.SetScaleXValue(0.9f);
                    fifth_box.SetRotationValue(4f);
                }, delegate(bool f2)
                {
                    // Interaction on the fifth box is turned on only after the toss finishes, so
                    // it cannot be touched while it moves.
                    fifth_box.SetUserInteractionEnabled(true);
                    Nodes.UiView.AnimateInternal(0.1, 0.0, AnimationOptions.EaseType.CurveEaseIn, delegate
                    {
                        // Pins the second box's stored center to (125, 19) and snaps the fifth box
                        // there with its rotation reset. The fifth box therefore ends at that
                        // fixed point and not at its place from before.
                        second_box.Object.Center = new CCPoint(125f, 19f);
                        fifth_box.ApplyPosition(second_box.Object.Center);
                        fifth_box.SetRotationValue(0f);
                    }, null);
                });

                // This fade runs beside the toss chain, not after it. The first box is set to
                // hidden only from this call's second delegate, once it has faded to 0.
                Nodes.UiView.AnimateInternal(0.3, 0.0, AnimationOptions.EaseType.CurveLinear, delegate
                {
                    first_box.SetOpacityValue(0f);
                }, delegate(bool f3)
                {
                    first_box.SetHidden(true);
                });
                return;
            }


        }

        /// <summary>
        /// Sets a repeat count of 53 on Nodes.UiView inside the first delegate. It then swings
        /// object_radius1 to 18 and object_wide_radius1 to 2, and a chained step returns both to 0.
        /// Only these two views are changed.
        /// </summary>
        public static void high_five_anim(ObjectView arm, ObjectView object_radius1, ObjectView object_wide_radius1, ObjectView bulb_appear)
        {
            Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
            {
                // The repeat count is set inside the animation delegate, so it applies to this
                // step's changes. Whether it also affects the chained step depends on
                // Nodes.UiView.
                Nodes.UiView.SetRepeatCount(53u);
                object_radius1.SetRotationValue(18f);
                object_wide_radius1.SetRotationValue(2f);
            }, delegate(bool finished)
            {
                Nodes.UiView.AnimateInternal(0.04, 0.1, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                {
                    object_radius1.SetRotationValue(0f);
                    object_wide_radius1.SetRotationValue(0f);
                }, delegate
                {
                });
            });
        }

        /// <summary>
        /// Runs a fixed flush sequence. Both views start at rotation 0, then the flush turns to 70,
        /// then the door turns to 70, then the flush returns to 0, and last the door returns to 0.
        /// Each step is nested in the previous one's second delegate.
        /// </summary>
        public static void flush_anim(ObjectView flush, ObjectView flush_door)
        {
            Nodes.UiView.Animate(0.05, delegate
            {
                flush_door.SetRotationValue(0f);
                flush.SetRotationValue(0f);
                // Sets the same zero rotations again as the wrapping call just did. The step acts
                // as a 0.25 pause before the flush turns.
                Nodes.UiView.AnimateInternal(0.25, 0.0, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                {
                    flush_door.SetRotationValue(0f);
                    flush.SetRotationValue(0f);
                }, delegate(bool finished)
                {
                    Nodes.UiView.AnimateInternal(0.25, 0.0, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                    {
                        flush_door.SetRotationValue(0f);
                        flush.SetRotationValue(70f);
                    }, delegate
                    {
                        Nodes.UiView.AnimateInternal(0.07, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                        {
                            flush_door.SetRotationValue(70f);
                        }, delegate
                        {
                            Nodes.UiView.AnimateInternal(0.05, 0.0, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                            {
                                flush.SetRotationValue(0f);
                            }, delegate
                            {
                                Nodes.UiView.AnimateInternal(0.3, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                                {
                                    flush_door.SetRotationValue(0f);
                                }, null);
                            });
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Two calls are issued side by side. One sets the pan's rotation to 0 and the flag view's
        /// rotation to 1. The other has no animation delegate and destroys panAppearFlag from its
        /// second delegate. The flag view must not be used after that.
        /// </summary>
        public static void pan_appear_anim(ObjectView panAppearFlag, ObjectView pan)
        {
            Nodes.UiView.AnimateInternal(0.05, 0.0, AnimationOptions.EaseType.CurveEaseIn, delegate
            {
                pan.SetRotationValue(0f);
                panAppearFlag.SetRotationValue(1f);
            }, delegate
            {
            });
            Nodes.UiView.AnimateInternal(0.85, 0.0, AnimationOptions.EaseType.CurveEaseIn, null, delegate
            {
                panAppearFlag.DestroyObjectView();
            });
        }

        /// <summary>
        /// Shows the character jumping by swapping sprites. For cha_pose 1 it alternates between
        /// char2.png and char1.png, and for 0 between char2.png and char.png. Every frame uses the
        /// rect (71, 144, 133, 134) and the anchor (71, 139). Any other cha_pose does nothing.
        /// </summary>
        public static void jump_anim(ObjectView char_pose, int cha_pose, MyGame game)
        {
            if (cha_pose == 1)
            {
                // The 0.2 call and the 0.4 call below are issued together. Only the 0.1 and 0.4
                // steps after them are chained through the 0.4 call's second delegate.
                Nodes.UiView.AnimateInternal(0.2, 0.0, AnimationOptions.EaseType.CurveLinear, delegate
                {
                    // The anchor is set again after every SetSprite, so the character keeps the
                    // same pivot whichever frame is showing.
                    char_pose.SetSprite("character/char2.png", new CCRect(71f, 144f, 133f, 134f), false);
                    char_pose.SetAnchor(71f, 139f);
                }, null);
                Nodes.UiView.AnimateInternal(0.4, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                {
                    char_pose.SetSprite("character/char1.png", new CCRect(71f, 144f, 133f, 134f), false);
                    char_pose.SetAnchor(71f, 139f);
                }, delegate(bool finished)
                {
                    Nodes.UiView.AnimateInternal(0.1, 0.0, AnimationOptions.EaseType.CurveLinear, delegate
                    {
                        char_pose.SetSprite("character/char2.png", new CCRect(71f, 144f, 133f, 134f), false);
                        char_pose.SetAnchor(71f, 139f);
                    }, delegate
                    {
                        Nodes.UiView.AnimateInternal(0.4, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                        {
                            char_pose.SetSprite("character/char1.png", new CCRect(71f, 144f, 133f, 134f), false);
                            char_pose.SetAnchor(71f, 139f);
                        }, null);
                    });
                });
            }
            else if (cha_pose == 0)
            {
                // Same frame pattern as the cha_pose 1 branch, except that this first call uses
                // LayoutSubviews in place of CurveLinear and the rest frame is char.png.
                Nodes.UiView.AnimateInternal(0.2, 0.0, AnimationOptions.EaseType.LayoutSubviews, delegate
                {
                    char_pose.SetSprite("character/char2.png", new CCRect(71f, 144f, 133f, 134f), false);
                    char_pose.SetAnchor(71f, 139f);
                }, null);
                Nodes.UiView.AnimateInternal(0.4, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                {
                    char_pose.SetSprite("character/char.png", new CCRect(71f, 144f, 133f, 134f), false);
                    char_pose.SetAnchor(71f, 139f);
                }, delegate(bool finished)
                {
                    Nodes.UiView.AnimateInternal(0.1, 0.0, AnimationOptions.EaseType.CurveLinear, delegate
                    {
                        char_pose.SetSprite("character/char2.png", new CCRect(71f, 144f, 133f, 134f), false);
                        char_pose.SetAnchor(71f, 139f);
                    }, delegate
                    {
                        Nodes.UiView.AnimateInternal(0.4, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                        {
                            char_pose.SetSprite("character/char.png", new CCRect(71f, 144f, 133f, 134f), false);
                            char_pose.SetAnchor(71f, 139f);
                        }, null);
                    });
                });
            }
        }

        /// <summary>
        /// Sets the chosen items' rotation to 0 and the four alternatives' rotation to 1. Once a
        /// 3.1 call finishes, it raises the chosen cloth 150 units and drops each alternative on
        /// it. Both arrays need at least four non-null entries, because indices 0 to 3 are used
        /// without a null check.
        /// </summary>
        public static void what_the_jump_appear_anim(ObjectView chosen_cloth, ObjectView chosen_text_lb, ObjectView[] cloth, ObjectView[] text_lb)
        {
            chosen_cloth.SetRotationValue(0f);
            chosen_text_lb.SetRotationValue(0f);
            for (var i = 0; i <= 3; i++)
            {
                cloth[i].SetRotationValue(1f);
                text_lb[i].SetRotationValue(1f);
            }

            Nodes.UiView.AnimateInternal(3.1, 0.0, AnimationOptions.EaseType.CurveEaseInOut, null, delegate
            {
                // Only the chosen cloth is raised. The chosen label keeps its position.
                chosen_cloth.ApplyPosition(new CCPoint(chosen_cloth.GetPositionValue().X, chosen_cloth.GetPositionValue().Y + 150f));
                for (var i = 0; i <= 3; i++)
                {
                    cloth[i].Drop(chosen_cloth);
                    text_lb[i].Drop(chosen_cloth);
                }
            });
        }

        /// <summary>
        /// Raises clothes 150 units after a 0.9 call. It then drops indices 0 to 3 of cloth and
        /// text_lb1 on it, and shrinks the pair at index j to an X scale of 0.1. If j is outside 0
        /// to 3, nothing shrinks.
        /// </summary>
        public static void what_the_jump_pick_anim(ObjectView clothes, ObjectView text_lb, ObjectView[] cloth, ObjectView[] text_lb1, int j)
        {
            Nodes.UiView.AnimateInternal(0.9, 0.0, AnimationOptions.EaseType.AllowUserInteraction, null, delegate
            {
                clothes.ApplyPosition(new CCPoint(clothes.GetPositionValue().X, clothes.GetPositionValue().Y + 150f));
                for (var i = 0; i <= 3; i++)
                {
                    // A null cloth entry skips its index entirely, so text_lb1 at that index is
                    // only used when the cloth entry is present.
                    if (cloth[i] == null)
                    {
                        continue;
                    }

                    cloth[i].Drop(clothes);
                    text_lb1[i].Drop(clothes);
                    if (i == j)
                    {
                        cloth[i].SetScaleXValue(0.1f);
                        text_lb1[i].SetScaleXValue(0.1f);
                    }
                }
            });
        }

        /// <summary>
        /// Rocks the sound view between +3.4377468 and -3.4377468 rotation, then chooses how to
        /// settle it. If its sound has stopped, or the flag under 22572 is already set, it resets
        /// the transform, lifts the view 8 units and clears that flag. Otherwise it hands the view
        /// to Ps_ride_van_anim to bob.
        /// </summary>
        public static void what_the_jump_sound_anim(ObjectView sound_jump)
        {
            // If the flag under resource string 22592 is set, the view is first lowered 8 units
            // and the flag is cleared. The lowering therefore happens at most once for each time
            // that flag is set.
            if (sound_jump.Object.Bool(Localization.ResourceStrings.DecryptResourceString(22592)))
            {
                sound_jump.ApplyPosition(new CCPoint(sound_jump.GetPositionValue().X, sound_jump.GetPositionValue().Y - 8f));
                sound_jump.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(22592), false);
            }

            sound_jump.SetRotationValue(3.4377468f);
            Nodes.UiView.AnimateInternal(1.1, 0.0, AnimationOptions.EaseType.AllowUserInteraction, delegate
            {
                sound_jump.SetRotationValue(-3.4377468f);
            }, delegate(bool f2)
            {
                // When SoundPlaying is false, this sets 22572, so the branch below is always taken
                // in that case. Ps_ride_van_anim is reached only while the sound is playing and
                // 22572 was not already set.
                if (!sound_jump.SoundPlaying)
                {
                    sound_jump.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(22572), true);
                    sound_jump.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(5942), false);
                }

                if (sound_jump.Object.Bool(Localization.ResourceStrings.DecryptResourceString(22572)))
                {
                    Nodes.UiView.AnimateInternal(1.3, 0.0, AnimationOptions.EaseType.AllowUserInteraction, delegate
                    {
                        // The transform is reset before the view is lifted. This drops the rocking
                        // rotation while the 8-unit lift undoes the earlier lowering.
                        sound_jump.ResetTransform();
                        sound_jump.ApplyPosition(new CCPoint(sound_jump.GetPositionValue().X, sound_jump.GetPositionValue().Y + 8f));
                    }, delegate(bool f3)
                    {
                        sound_jump.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(22572), false);
                    });
                    return;
                }

                // This reuse bobs the view up and down 8 units and clears the 5942 flag, the same
                // flag the branch above clears when the sound has stopped.
                Ps_ride_van_anim(sound_jump);
            });
        }
        /// <summary>
        /// Places the colander at its own object's stored center and clears the 5942 flag on the
        /// box. No animation call is made.
        /// </summary>
        public static void tools_improvisation_box_position_anim(ObjectView colander, ObjectView box)
        {
            colander.ApplyPosition(colander.Object.Center);
            box.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(5942), false);
        }

        /// <summary>
        /// Does the same as tools_improvisation_box_position_anim, with the two parameters given in
        /// the opposite order.
        /// </summary>
        public static void tools_improvisation_colander_position_anim(ObjectView box, ObjectView colander)
        {

            colander.ApplyPosition(colander.Object.Center);
            box.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(5942), false);
        }

        /// <summary>
        /// Shows alien11 at (32, 160). After a 0.25 call it may move a tracked object, then steps
        /// alien11 to (32, 168) and enables its interaction. The object is moved only when
        /// object_move1_directionLeft_row4 is non-null and not Moving, and when alien2 can find an
        /// attached view for it.
        /// </summary>
        public static void aliens_animation1(ObjectView alien11, ObjectView alien12, ObjectView alien2, ObjectView sound_girl1, ObjectView sound_boy1, ObjectView ambulance, DHObject object_move1_directionLeft_row4, Queue<ObjectView> queue)
        {
            alien11.SetHidden(false);
            alien11.ApplyPosition(new CCPoint(32f, 160f));
            Nodes.UiView.AnimateInternal(0.25, 0d, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.AllowUserInteraction, null, delegate(bool f)
            {
                if (object_move1_directionLeft_row4 != null && !object_move1_directionLeft_row4.Moving)
                {
                    var objectView = alien2.FindObjectView(object_move1_directionLeft_row4);
                    if (objectView != null && objectView.FindSuperview() != null)
                    {
                        alien2.Drop(objectView);
                        objectView.ApplyPosition(objectView.Object.Center);
                        // Gives the object a random stored center. For a non-negative random
                        // value, X falls in 340 to 359 and Y in 632 to 641.
                        objectView.Object.Center = new CCPoint(340 + Randomness.AppUtilities.NextRandomNumber() % 20, 632 + Randomness.AppUtilities.NextRandomNumber() % 10);
                        objectView.Object.Z = objectView.Object.Center.Y + 5f;
                        // The cast applies to Z before the multiplication. For example, Y = 635.6
                        // gives Z = 640.6, which truncates to 640 and gives a Z order of 128000.
                        // Lower objects on screen therefore draw above higher ones.
                        objectView.attachment.SetZOrder((int)objectView.Object.Z * 200);
                        objectView.UpdatePosition();
                    }
                }

                // alien11 becomes interactive only after its 8-unit rise completes.
                Nodes.UiView.AnimateInternal(0.25, 0d, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.AllowUserInteraction, delegate
                {
                    alien11.ApplyPosition(new CCPoint(32f, 168f));
                }, delegate(bool f2)
                {
                    alien11.SetUserInteractionEnabled(true);
                });
            });
        }

        /// <summary>
        /// Hides alien11, then waits on a 0.75 call. If the tracked object is null or not Moving,
        /// alien12 is dropped under alien2 and given a 70-to-0 wobble before it becomes
        /// interactive. Otherwise the sound view is reparented and given a Z order, the ambulance
        /// is given a random center, and the alien and sound view may be sent to Y = -100.
        /// </summary>
        public static void aliens_animation2(ObjectView alien11, ObjectView alien12, ObjectView alien2, ObjectView sound_girl1, ObjectView sound_boy1, ObjectView ambulance, DHObject object_move1_directionLeft_row4, Queue<ObjectView> queue)
        {
            Nodes.UiView.AnimateInternal(0.05, 0d, AnimationOptions.EaseType.CurveEaseIn, delegate
            {
                alien11.SetHidden(true);
            }, delegate
            {
                Nodes.UiView.AnimateInternal(0.75, 0d, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.AllowUserInteraction, null, delegate(bool f)
                {
                    if (object_move1_directionLeft_row4 == null || !object_move1_directionLeft_row4.Moving)
                    {
                        // This loop ends only once alien2 reports no superview, so it depends on
                        // Drop detaching alien2 at some point.
                        while (alien2.FindSuperview() != null)
                        {
                            alien2.Drop(alien12);
                        }

                        Nodes.UiView.AnimateInternal(0.15, 0.0, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                        {
                            alien12.ResetTransform();
                            alien12.SetRotationValue(70f);
                        }, delegate(bool finished)
                        {
                            Nodes.UiView.AnimateInternal(0.15, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                            {
                                alien12.SetRotationValue(0f);
                            }, delegate
                            {
                                alien12.SetUserInteractionEnabled(true);
                            });
                        });
                        return;
                    }

                    if (sound_girl1 != null)
                    {
                        sound_girl1.Drop(alien2);
                    }

                    if (sound_boy1 != null)
                    {
                        sound_boy1.Drop(alien2);
                    }

                    // When both sound views are given, sound_girl1 is the one that gets the Z
                    // order. It is also the one looked up and moved further down.
                    var objectView = sound_girl1 ?? sound_boy1;
                    if (objectView != null)
                    {
                        objectView.Object.Z = objectView.Object.Center.Y + 5f;
                        objectView.ApplyPosition(objectView.Object.Center);
                        objectView.attachment.SetZOrder((int)objectView.Object.Z * 200);
                        objectView.UpdatePosition();
                    }

                    // Uses the same random range as aliens_animation1: X is 340 to 359 and Y is
                    // 632 to 641 for non-negative random values.
                    ambulance.Object.Center = new CCPoint(340 + Randomness.AppUtilities.NextRandomNumber() % 20, 632 + Randomness.AppUtilities.NextRandomNumber() % 10);
                    while (alien2.FindSuperview() != null)
                    {
                        alien2.Drop(alien12);
                    }
                    var objectView2 = sound_girl1 ?? sound_boy1;
                    // Assigning to the parameter changes only the copy captured by this closure,
                    // not the caller's variable. The value is used only for the null test below.
                    object_move1_directionLeft_row4 = objectView2 == null ? null : queue.FindObjectView(objectView2.Object);
                    alien2.Drop(alien12);
                    // If no sound view was given, the lookup is skipped and the value stays null,
                    // so returning here also means objectView2 is never null on the lines that
                    // follow.
                    if (object_move1_directionLeft_row4 == null)
                    {
                        return;
                    }

                    // Y = -100 places both views below the origin. In CocosSharp's bottom-left
                    // coordinates that is below the visible area.
                    alien2.ApplyPosition(new CCPoint(alien2.GetPositionValue().X, -100f));
                    objectView2 = sound_girl1 ?? sound_boy1;
                    objectView2.ApplyPosition(new CCPoint(objectView2.GetPositionValue().X, -100f));
                });
            });
        }

        /// <summary>
        /// Its body is the same as aliens_animation2's, so any change to one has to be copied to
        /// the other for them to stay alike.
        /// </summary>
        public static void aliens_animation3(ObjectView alien11, ObjectView alien12, ObjectView alien2, ObjectView sound_girl1, ObjectView sound_boy1, ObjectView ambulance, DHObject object_move1_directionLeft_row4, Queue<ObjectView> queue)
        {
            Nodes.UiView.AnimateInternal(0.05, 0d, AnimationOptions.EaseType.CurveEaseIn, delegate
            {
                alien11.SetHidden(true);
            }, delegate
            {
                Nodes.UiView.AnimateInternal(0.75, 0d, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.AllowUserInteraction, null, delegate(bool f)
                {
                    if (object_move1_directionLeft_row4 == null || !object_move1_directionLeft_row4.Moving)
                    {
                        while (alien2.FindSuperview() != null)
                        {
                            alien2.Drop(alien12);
                        }

                        Nodes.UiView.AnimateInternal(0.15, 0.0, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                        {
                            alien12.ResetTransform();
                            alien12.SetRotationValue(70f);
                        }, delegate(bool finished)
                        {
                            Nodes.UiView.AnimateInternal(0.15, 0.0, AnimationOptions.EaseType.CurveEaseInOut, delegate
                            {
                                alien12.SetRotationValue(0f);
                            }, delegate
                            {
                                alien12.SetUserInteractionEnabled(true);
                            });
                        });
                        return;
                    }

                    if (sound_girl1 != null)
                    {
                        sound_girl1.Drop(alien2);
                    }

                    if (sound_boy1 != null)
                    {
                        sound_boy1.Drop(alien2);
                    }
                    var objectView = sound_girl1 ?? sound_boy1;
                    if (objectView != null)
                    {
                        objectView.Object.Z = objectView.Object.Center.Y + 5f;
                        objectView.ApplyPosition(objectView.Object.Center);
                        objectView.attachment.SetZOrder((int)objectView.Object.Z * 200);
                        objectView.UpdatePosition();
                    }

                    ambulance.Object.Center = new CCPoint(340 + Randomness.AppUtilities.NextRandomNumber() % 20, 632 + Randomness.AppUtilities.NextRandomNumber() % 10);
                    while (alien2.FindSuperview() != null)
                    {
                        alien2.Drop(alien12);
                    }
                    var objectView2 = sound_girl1 ?? sound_boy1;
                    object_move1_directionLeft_row4 = objectView2 == null ? null : queue.FindObjectView(objectView2.Object);
                    alien2.Drop(alien12);
                    if (object_move1_directionLeft_row4 == null)
                    {
                        return;
                    }

                    alien2.ApplyPosition(new CCPoint(alien2.GetPositionValue().X, -100f));
                    objectView2 = sound_girl1 ?? sound_boy1;
                    objectView2.ApplyPosition(new CCPoint(objectView2.GetPositionValue().X, -100f));
                });
            });
        }

        /// <summary>
        /// Disables interaction on the non-null entries of tools[0] to tools[3]. Two calls issued
        /// side by side then move the box down 10 units and back up 10, so the net offset is zero.
        /// Within this document, only tools_boxes_names_position_Y turns that interaction back on.
        /// </summary>
        public static void tools_fixbug_names(ObjectView[] tools, int Y, ObjectView box, int animType)
        {

            for (var i = 0; i <= 3; i++)
            {
                if (tools[i] != null)
                {
                    tools[i].SetInteractive(false);
                }
            }

            Nodes.UiView.AnimateInternal(0.05, 0.5, AnimationOptions.EaseType.CurveEaseIn, null, delegate
            {
                // Each offset is read when its delegate runs, so the down and up moves cancel only
                // if nothing else moves the box in between.
                box.ApplyPosition(new CCPoint(box.GetPositionValue().X, box.GetPositionValue().Y - 10f));
            });
            Nodes.UiView.AnimateInternal(0.1, 0.55, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, null, delegate
            {
                box.ApplyPosition(new CCPoint(box.GetPositionValue().X, box.GetPositionValue().Y + 10f));
            });
        }

        /// <summary>
        /// Sets the box's Y to the given value and keeps its X. It then re-enables interaction on
        /// the non-null entries of tools[0] to tools[3], undoing tools_fixbug_names.
        /// </summary>
        public static void tools_boxes_names_position_Y(ObjectView[] tools, ObjectView box, int Y)
        {
            box.ApplyPosition(new CCPoint(box.GetPositionValue().X, Y));
            for (var i = 0; i <= 3; i++)
            {
                if (tools[i] == null)
                {
                    continue;
                }

                tools[i].SetInteractive(true);
            }
        }

        /// <summary>
        /// Disables tools1 to tools3 and nudges their three boxes by 15 units and back, so the net
        /// offset is zero. With direct == 2 the boxes go down first and then up. With any other
        /// value they go up first and then down. None of the shown code here turns interaction back
        /// on.
        /// </summary>
        public static void tools_improvisation_change_action_anim(ObjectView tools, ObjectView toolsBox, ObjectView tools1, ObjectView tools1Box, ObjectView tools2, ObjectView tools2Box, ObjectView tools3, ObjectView tools3Box, int animType, int X, int pin, int direct)
        {
            tools1.SetInteractive(false);
            tools2.SetInteractive(false);
            tools3.SetInteractive(false);
            Nodes.UiView.AnimateInternal(0.05, 0.5, AnimationOptions.EaseType.CurveEaseIn, null, delegate
            {
                // The early return ends only this delegate, so the other direction's moves are
                // skipped.
                if (direct == 2)
                {
                    tools1Box.ApplyPosition(new CCPoint(tools1Box.GetPositionValue().X, tools1Box.GetPositionValue().Y - 15f));
                    tools2Box.ApplyPosition(new CCPoint(tools2Box.GetPositionValue().X, tools2Box.GetPositionValue().Y - 15f));
                    tools3Box.ApplyPosition(new CCPoint(tools3Box.GetPositionValue().X, tools3Box.GetPositionValue().Y - 15f));
                    return;
                }

                tools1Box.ApplyPosition(new CCPoint(tools1Box.GetPositionValue().X, tools1Box.GetPositionValue().Y + 15f));
                tools2Box.ApplyPosition(new CCPoint(tools2Box.GetPositionValue().X, tools2Box.GetPositionValue().Y + 15f));
                tools3Box.ApplyPosition(new CCPoint(tools3Box.GetPositionValue().X, tools3Box.GetPositionValue().Y + 15f));
            });
            Nodes.UiView.AnimateInternal(0.1, 0.55, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, null, delegate
            {
                if (direct == 2)
                {
                    tools1Box.ApplyPosition(new CCPoint(tools1Box.GetPositionValue().X, tools1Box.GetPositionValue().Y + 15f));
                    tools2Box.ApplyPosition(new CCPoint(tools2Box.GetPositionValue().X, tools2Box.GetPositionValue().Y + 15f));
                    tools3Box.ApplyPosition(new CCPoint(tools3Box.GetPositionValue().X, tools3Box.GetPositionValue().Y + 15f));
                    return;
                }

                tools1Box.ApplyPosition(new CCPoint(tools1Box.GetPositionValue().X, tools1Box.GetPositionValue().Y - 15f));
                tools2Box.ApplyPosition(new CCPoint(tools2Box.GetPositionValue().X, tools2Box.GetPositionValue().Y - 15f));
                tools3Box.ApplyPosition(new CCPoint(tools3Box.GetPositionValue().X, tools3Box.GetPositionValue().Y - 15f));
            });
        }

        /// <summary>
        /// Two calls with the same arguments are issued together. One raises the view by 8 and the
        /// other lowers it by 8, so the net offset is zero.
        /// </summary>
        public static void bounce_exit_anim(ObjectView object_baby)
        {
            Nodes.UiView.AnimateInternal(0.1, 0.2, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.LayoutSubviews, null, delegate
            {
                object_baby.ApplyPosition(new CCPoint(object_baby.GetPositionValue().X, object_baby.GetPositionValue().Y + 8));
            });
            Nodes.UiView.AnimateInternal(0.1, 0.2, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.LayoutSubviews, null, delegate
            {
                object_baby.ApplyPosition(new CCPoint(object_baby.GetPositionValue().X, object_baby.GetPositionValue().Y - 8));
            });
        }

        /// <summary>
        /// After issuing the call, and outside any callback, places n and sound at (61, 131) and
        /// sets sound's rotation to 1. The animation moves sound to saund_name_object.Center. Its
        /// second delegate then sets the rotation back to 0 and shows n.
        /// </summary>
        public static void squish_name_anim(ObjectView n, ObjectView sound, DHObject saund_name_object)
        {
            Nodes.UiView.AnimateInternal(1.5, 0.0, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.LayoutSubviews, delegate
            {
                // The target is the DHObject's Center as read when this delegate runs.
                sound.ApplyPosition(saund_name_object.Center);
            }, delegate
            {
                sound.SetRotationValue(0f);
                n.SetHidden(false);
            });
            n.ApplyPosition(new CCPoint(61f, 131f));
            sound.ApplyPosition(new CCPoint(61f, 131f));
            sound.SetRotationValue(1f);
        }

        /// <summary>
        /// Runs one cycle in which the square rises 2 units while the triangle and circle drop 2,
        /// then all three move back. The method does not call itself, so each further cycle needs
        /// another call.
        /// </summary>
        public static void shape_match_loop_anim(ObjectView square, ObjectView triangle, ObjectView circle)
        {
            Nodes.UiView.AnimateInternal(0.75, 0.25, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
            {
                square.ApplyPosition(new CCPoint(square.GetPositionValue().X, square.GetPositionValue().Y + 2f));
                triangle.ApplyPosition(new CCPoint(triangle.GetPositionValue().X, triangle.GetPositionValue().Y - 2f));
                circle.ApplyPosition(new CCPoint(circle.GetPositionValue().X, circle.GetPositionValue().Y - 2f));
            }, delegate
            {
                Nodes.UiView.AnimateInternal(0.75, 0.25, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, delegate
                {
                    square.ApplyPosition(new CCPoint(square.GetPositionValue().X, square.GetPositionValue().Y - 2f));
                    triangle.ApplyPosition(new CCPoint(triangle.GetPositionValue().X, triangle.GetPositionValue().Y + 2f));
                    circle.ApplyPosition(new CCPoint(circle.GetPositionValue().X, circle.GetPositionValue().Y + 2f));
                }, null);
            });
        }

        /// <summary>
        /// Fades the bow to opacity 0 using CurveEaseInOut, with 0.4 as the second argument.
        /// </summary>
        public static void apecialist_bow_anim(ObjectView bow)
        {
            Nodes.UiView.AnimateInternal(0.5, 0.4, AnimationOptions.EaseType.CurveEaseInOut, delegate
            {
                bow.SetOpacityValue(0f);
            }, null);
        }

        /// <summary>
        /// Brings the bow to opacity 1 using LayoutSubviews, with the same 0.5 and 0.4 arguments as
        /// the fade above.
        /// </summary>
        public static void chef_bow_anim(ObjectView bow)
        {
            Nodes.UiView.AnimateInternal(0.5, 0.4, AnimationOptions.EaseType.LayoutSubviews, delegate
            {
                bow.SetOpacityValue(1f);
            }, null);
        }

        /// <summary>
        /// Same fade to opacity 0 as apecialist_bow_anim, except that the second argument is 0.5.
        /// </summary>
        public static void policeman_bow_anim(ObjectView bow)
        {
            Nodes.UiView.AnimateInternal(0.5, 0.5, AnimationOptions.EaseType.CurveEaseInOut, delegate
            {
                bow.SetOpacityValue(0f);
            }, null);
        }

        /// <summary>
        /// Makes the character fully opaque and fades hoho1 to opacity 0, then hides hoho1 once the
        /// call ends.
        /// </summary>
        public static void teachers_eye_anim(ObjectView characterView, ObjectView hoho1)
        {
            Nodes.UiView.AnimateInternal(0.05, 0.0, AnimationOptions.EaseType.LayoutSubviews, delegate
            {
                characterView.SetOpacityValue(1f);
                hoho1.SetOpacityValue(0f);
            }, delegate(bool finished)
            {
                hoho1.SetHidden(true);
            });
        }

        /// <summary>
        /// Makes the same opacity changes as teachers_eye_anim, but leaves hoho1 shown at opacity
        /// 0.
        /// </summary>
        public static void doctor_eye_anim(ObjectView characterView, ObjectView hoho1)
        {
            Nodes.UiView.AnimateInternal(0.05, 0.0, AnimationOptions.EaseType.LayoutSubviews, delegate
            {
                hoho1.SetOpacityValue(0f);
                characterView.SetOpacityValue(1f);
            }, null);
        }

        /// <summary>
        /// Fades the eye view to opacity 0.
        /// </summary>
        public static void politcion_eye_anim(ObjectView eye)
        {
            Nodes.UiView.AnimateInternal(0.4, 0.4, AnimationOptions.EaseType.CurveEaseInOut, delegate
            {
                eye.SetOpacityValue(0f);
            }, null);
        }

        /// <summary>
        /// Does the same as politcion_eye_anim.
        /// </summary>
        public static void firefighter_eye_anim(ObjectView eye)
        {
            Nodes.UiView.AnimateInternal(0.4, 0.4, AnimationOptions.EaseType.CurveEaseInOut, delegate
            {

                eye.SetOpacityValue(0f);

            }, null);
        }

        /// <summary>
        /// After AnimateDelayed's 0.05 argument, issues several Animate calls back to back. They
        /// blink the broom's opacity, slide it right and then left by 70 units, and bob eparctor up
        /// and down 15 units. These calls are not chained through callbacks.
        /// </summary>
        public static void cleaning_tools_broom_move(ObjectView broom, ObjectView eparctor)
        {
            Nodes.UiView.AnimateDelayed(0.05, delegate
            {
                Nodes.UiView.Animate(0.1, delegate
                {
                    broom.SetOpacityValue(0f);
                    // This call is nested inside the fade-out delegate, so it is issued while that
                    // delegate runs and not when the fade finishes.
                    Nodes.UiView.Animate(0.1, delegate
                    {
                        broom.SetOpacityValue(1f);
                    }
                    );
                });
                Nodes.UiView.Animate(0.1, delegate
                {
                    broom.ApplyPosition(new CCPoint(broom.GetPositionValue().X + 70f, broom.GetPositionValue().Y));
                }
                );

                Nodes.UiView.Animate(0.1, delegate
                {
                    broom.ApplyPosition(new CCPoint(broom.GetPositionValue().X - 70f, broom.GetPositionValue().Y));
                }
                );

                Nodes.UiView.Animate(0.3, delegate
                {
                    // Interaction on eparctor is turned off here and back on in the last call
                    // below, which also sets the broom's opacity to 0.
                    eparctor.SetUserInteractionEnabled(false);

                }
                );

                Nodes.UiView.Animate(0.1, delegate
                {
                    // The +15 here and the -15 in the next call cancel out, so eparctor ends where
                    // it started unless it is moved elsewhere.
                    eparctor.ApplyPosition(new CCPoint(eparctor.GetPositionValue().X, eparctor.GetPositionValue().Y + 15));

                }
                );
                Nodes.UiView.Animate(0.1, delegate
                {
                    eparctor.ApplyPosition(new CCPoint(eparctor.GetPositionValue().X, eparctor.GetPositionValue().Y - 15));
                    eparctor.SetUserInteractionEnabled(true);
                    broom.SetOpacityValue(0f);
                }
                );



            });
        }
    }
}
