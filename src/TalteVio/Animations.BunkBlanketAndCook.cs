/*
 * Two per-frame animation handlers that read and write values on the view's game object.
 * Blanket_top_bunk looks through the room of the first subview's object for blankets that are not
 * moving, have position state "bed" and zero vertical vector. From those it sets the bunk object's
 * state and the view's vertical scale, and it rebuilds the displayed frame only when that state
 * changes. Cook keeps a level between 0 and 300 in "time_on_current_image", moves it by
 * "time_direction", and turns it into background sound volume.
 */
using CocosSharp;
using Frames;
using GameObjects;
using System;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Blanket_top_bunk(ObjectView view)
        {
            // These flags record whether a qualifying blanket has Z 585 (red) or Z 586 (blue);
            // blankets with any other Z are ignored.
            bool red = false;
            bool blue = false;
            if (view.GetSubviewList().Count == 0)
            {
                return;
            }
            // Only the first subview is treated as the bunk whose state and image are driven here.
            ObjectView bunk_object_view = (ObjectView)view.GetSubviewList()[0];
            if (bunk_object_view == null)
            {
                return;
            }
            foreach (DHObject o in bunk_object_view.Object.Room.Objects)
            {
                if (!o.IsType("blanket"))
                {
                    continue;
                }
                if (o.Moving)
                {
                    continue;
                }
                if (!o.Position_state.Equals("bed"))
                {
                    continue;
                }
                if (o.Vector_y != 0)
                {
                    continue;
                }
                if (o.Z == 585)
                {
                    red = true;
                }
                else if (o.Z == 586)
                {
                    blue = true;
                }
            }
            // The old state is kept so the costly rebuild below runs only when the state changes,
            // not on every frame.
            string remember_state = bunk_object_view.Object.State.ToString();
            if (red || blue)
            {
                bunk_object_view.Object.State = "gonnaBeBusy";
            }
            else
            {
                bunk_object_view.Object.State = "";
            }
            // Scale 0.8 applies only when a 586 blanket is present without a 585 one; both or
            // neither give 1.
            if (blue && !red)
            {
                ((CCNode)view).ScaleY = 0.8f;
            }
            else
            {
                ((CCNode)view).ScaleY = 1;
            }
            if (remember_state.Equals(bunk_object_view.Object.State))
            {
                return;
            }
            // The bunk image is refreshed, its file name is copied to this view's object, and a
            // new frame sized to the sprite replaces the master frame.
            bunk_object_view.UpdateImage();
            view.Object.StringValue("image_file", bunk_object_view.Object.CurrentImageFile());
            SpriteCache sprite = SpriteCache.Create(bunk_object_view.Object.CurrentImageFile());
            FrameNode frame = new FrameNode();
            frame.SetBoundingBox(CGRect.Make(0f, 0f, sprite.GetSize().Width, sprite.GetSize().Height));
            frame.SetContent(sprite.GetSprite());
            view.attachment.SetMasterFrame(frame);
        }

        public static void Cook(ObjectView view)
        {
            float opacity = (float)view.Object.NumberValue("time_on_current_image");
            float previous = opacity;
            if (opacity > 0.0f)
            {
                if (view.Object.StringValue("current_image_file") != null)
                {
                    view.PlayBackgroundSound(
                            view.Object.StringValue(
                                    "current_image_file"))
                        .SetVolume(0.1f);
                }
                // Setting previous to -1 forces the level to be stored again below even if it does
                // not change.
                previous = -1f;
            }
            opacity += (float)view.Object.NumberValue("time_direction");
            // The direction resets to -1.5 after each use, so with no new input the level falls by
            // 1.5 per call: from 300 it reaches 0 after 200 calls.
            view.Object.NumberValue("time_direction", -1.5);
            if (opacity > 300)
            {
                opacity = 300;
            }
            if (opacity < 0)
            {
                opacity = 0;
            }
            // The write is skipped when the level was 0 and stayed 0.
            if (opacity != previous)
            {
                view.Object.NumberValue("time_on_current_image",
                    (double)opacity);
            }
            if (view.BackgroundSound == null)
            {
                return;
            }
            // Volume scales linearly with the level, so a level of 150 gives 0.5.
            view.BackgroundSound.SetVolume(opacity / 300.0f);
            if (!view.Object.IsHeld)
            {
                return;
            }
            string currently_holding = view.Object.held_by.StringValue("current_image_file");
            if (currently_holding == null)
            {
                return;
            }
            // The sound is muted when the holder's current image file equals this object's.
            if (currently_holding.IsEqualToString(view.Object.StringValue("current_image_file")))
            {
                view.BackgroundSound.SetVolume(0f);
            }
        }
    }
}
