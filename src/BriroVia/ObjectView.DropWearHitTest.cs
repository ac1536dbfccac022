/*
 * Lets an object view drop a held item into the room, preview clothing by fading it, commit or
 * remove worn items, and decide which view a touch lands on. Drop settles any moving items still
 * held by the dropped object, moves it into room coordinates and the room view, releases it from
 * this object's slot, and then calls a Holders method named after that slot through reflection.
 * TryOn and StopTryingOn add and remove the same TryWearing key, and Wear clears every preview.
 * Hit testing recurses into child object views, then widens the touch into a tolerance rectangle
 * and probes nearby points against a quarter-resolution opacity mask that is built on first use
 * and kept in TransparencyData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ExtensionMethods;
using CocosSharp;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using Color = Microsoft.Xna.Framework.Color;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using Box2D.Dynamics.Contacts;
using Box2D.Collision;
using Box2D.Collision.Shapes;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Numerics;
using AnimationOptions;
using Bags;
using GameData;
using Collections2;
using Dictionaries;
using Game;
using GameItems;
using GameObjects;
using Localization;
using Nodes;
using Notifications;
using Randomness;

namespace BriroVia
{
    internal partial class ObjectView : UiView
    {
        // This handles objects being held.
        public void Drop(ObjectView thingview)
        {
            // Slot name under which this view's object holds the dropped one; it is reused for
            // DropFrom and to pick a Holders method, and a null value skips that call.
            string result = Object.WhereHolding(thingview.Object);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(41692) + result);

            if (thingview.Object.Holding != null)
            {
                foreach (string key in thingview.Object.Holding.Keys)
                {
                    ValueFactory value = thingview.Object.Holding.ValueForKey(key);
                    // Starts empty, so a slot value that is neither a DHObject nor an ObjectList
                    // gives no iterations.
                    ObjectList tran_objects = new ObjectList(Array.Empty<ValueFactory>());
                    if (value is DHObject)
                        tran_objects.Add(value);
                    else if (value is ObjectList list)
                        tran_objects = list.Copy();

                    foreach (object item in tran_objects)
                    {
                        // The cast throws if the list holds anything but DHObject.
                        DHObject current_tran = (DHObject) item;

                        // Only items still in motion are settled; resting ones keep their current
                        // state.
                        if (!current_tran.Moving)
                            continue;

                        // Dropping and then holding again under the same key re-seats the item
                        // before its motion is stopped.
                        thingview.Object.DropFrom(current_tran, key);
                        thingview.Object.HoldOn(current_tran, key);
                        current_tran.StopMoving();
                        ObjectView original_view = thingview.FindObjectView(current_tran);
                        original_view.AssignNameTags();
                        // For a hidden original view, the room's view for the item also has its
                        // ghost detached.
                        if (original_view.GetHidden())
                        {
                            ObjectView ghost_view = thingview.RoomView.FindViewForObject(current_tran);
                            ghost_view.Ghost.GhostOf = null;
                            ghost_view.Ghost.RemoveFromSuperview();
                            ghost_view.Ghost = null;
                        }

                        original_view.ApplyPosition(current_tran.Center);
                        original_view.Ghost.GhostOf = null;
                        original_view.Ghost.RemoveFromSuperview();
                        original_view.Ghost = null;
                        // The settled item becomes visible and touchable again.
                        original_view.SetHidden(false);
                        original_view.SetUserInteractionEnabled(true);
                    }
                }
            }

            // Converts from the current superview into room space, so it must run before
            // AddChildView changes the superview.
            thingview.Object.Center = thingview.RoomView.ConvertPointFromView(thingview.GetPositionValue(), thingview.FindSuperview());

            // Only views with a physics body need that body moved to the new center.
            if (thingview.B2Body != null)
                thingview.ApplyPosition(thingview.Object.Center);

            if (RoomView != null)
                RoomView.AddChildView(thingview);
            // The transform is reset, and a nonzero stored number then restores the X scale; zero
            // keeps the reset scale.
            thingview.ResetTransform();

            if (thingview.Object.NumberValue(ResourceStrings.DecryptResourceString(8220)) != 0)
                thingview.SetScaleXValue((float) thingview.Object.NumberValue(ResourceStrings.DecryptResourceString(8220)));

            Object.DropFrom(thingview.Object, result);
            thingview.UpdateImage();

            if (result != null)
            {
                // The slot name with its first letter capitalised names a static Holders method (a
                // slot "hand" would look up "Hand"), called with this view; if no such method
                // exists, nothing is called.
                MethodInfo method = typeof(Holders).GetMethod(result.Substring(0, 1).ToUpper() + result.Substring(1));
                if (method != null)
                    method.Invoke(null, new ObjectView[] { this });
            }

            // Queues this view's own object, not the dropped one.
            RoomLayer.Instance.QueueObject(Object);
        }

        public void TryOn(ObjectView thingview)
        {
            HalfScaleAction action = new HalfScaleAction();
            action.Target = thingview;
            // Target was just set to thingview, so this returns only when thingview is null.
            if (action.Target == null)
                return;

            // The PropertyBag's entry under a second resource key, turned into a string, is the
            // TryWearing key; StopTryingOn derives the same key to undo this.
            PropertyBag relatable = action.Target.Object.ObjectValue(ResourceStrings.DecryptResourceString(28156)) as PropertyBag;
            ExtensionMethods.MyExtensions.SetObjectForKey(TryWearing,
                action.Target.Object,
                relatable.ValueForKey(ResourceStrings.DecryptResourceString(2658)).ToString());
            MarkNeedsLayout();
            EventRelay.NotifyEventStarted(this);
            // Fades the tried item to half opacity over 0.3 seconds with ease-out.
            UiView.AnimateInternal(0.3, 0d, EaseType.EaseOut, new Action(action.ApplyHalfScale), null);
        }

        public void StopTryingOn(ObjectView thingview)
        {
            FullScaleUpdater action = new FullScaleUpdater();
            action.Target = thingview;
            if (action.Target == null)
                return;

            PropertyBag relatable = action.Target.Object.ObjectValue(ResourceStrings.DecryptResourceString(28156)) as PropertyBag;
            // Removes the entry TryOn stored under the same derived key.
            TryWearing.Remove(relatable.ValueForKey(ResourceStrings.DecryptResourceString(2658)).ToString());
            MarkNeedsLayout();
            EventRelay.NotifyEventStarted(this);
            // Restores full opacity with the same 0.3-second timing.
            UiView.AnimateInternal(0.3, 0d, EaseType.EaseOut, new Action(action.ApplyFullScaleUpdate), null);
        }

        public void Wear(ObjectView thingview)
        {
            // Every preview is cleared before the real wear is committed.
            ExtensionMethods.MyExtensions.RemoveAllObjects(TryWearing);
            // Wear may return a DHObject; when it does, that object is placed at this view's
            // position in room space.
            DHObject dhObject = this.Object.Wear(thingview.Object);

            if (dhObject != null)
            {
                dhObject.Center = this.FindSuperview().ConvertPointBetweenViews(this.GetPositionValue(), this.RoomView);
                // Sits 25 above the wearer, capped at the model's height or animation height; for
                // example, wearer Z 90 with a cap of 100 gives 115, clamped to 100.
                dhObject.Z = this.Object.Z + 25f;
                float heightOrAnimationHeight = this.RoomView.Model.GetHeightOrAnimationHeight();
                if (dhObject.Z > heightOrAnimationHeight)
                    dhObject.Z = heightOrAnimationHeight;

                // A sound is loaded only when the object has a string under this resource key.
                if (dhObject.StringValue(ResourceStrings.DecryptResourceString(13666)) != null)
                    this.RoomView.GetOrLoadSound(dhObject.StringValue(ResourceStrings.DecryptResourceString(13666)), false);
                this.RoomView.MarkNeedsDisplay();
            }

            this.Object.Updated();
            this.MarkNeedsLayout();
            EventRelay.NotifyEventStarted(this);
            EventRelay.NotifyViewChanged(thingview);
            // The worn item's view leaves the hierarchy after the change notifications are sent.
            thingview.RemoveFromSuperview();
        }

        public void Takeoff(DHObject thing)
        {
            this.Object.Takeoff(thing);
            this.RoomView.MarkNeedsDisplay();
        }

        /// <summary>
        /// Returns true for transparent or out-of-bounds points and false for opaque points or when
        /// no image data is available.
        /// </summary>
        public bool IsTransparentAtXAndY(int xx, int yy)
        {
            if (this.ForFetcher)
                return false;

            uint length = (uint) this.Object.Width;
            uint height = (uint) this.Object.Height;
            // Coordinates and size move to a grid of one cell per 4 pixels; a width of 130 becomes
            // Math.Round(32.5) = 32 (round half to even), so x = 129 maps to cell 32 and counts as
            // outside.
            xx /= 4;
            yy /= 4;
            length = (uint) Math.Round(length / 4.0);
            height = (uint) Math.Round(height / 4.0);

            if (xx >= length || yy >= height)
                return true;
            // Integer division truncates toward zero, so x or y values from -1 to -3 become 0 and
            // pass this check.
            if (xx < 0 || yy < 0)
                return true;

            // The mask is built once; an early false return leaves it null, so the next call tries
            // again.
            if (TransparencyData == null)
            {
                if (SpriteCache.Create(this.CurrentImage) == null)
                    return false;

                CCSprite sprite = SpriteCache.CreateSprite(this.CurrentImage);
                if (sprite.ContentSize.Width == 0.0f)
                    return false;
                if (sprite.Texture.XNATexture == null)
                    return false;

                Color[] pixel_data = new Color[sprite.Texture.PixelsHigh * sprite.Texture.PixelsWide];
                // A true cell means opaque; cells never set stay false and read as transparent.
                TransparencyData = new bool[(int) (length * height)];
                sprite.Texture.XNATexture.GetData<Color>(pixel_data);
                // Samples every fourth texel on each axis and stops at whichever is smaller, the
                // texture or the mask.
                for (int u = 0, y = 0; u < sprite.Texture.PixelsHigh && y < height; u += 4, y++)
                {
                    for (int v = 0, x = 0; v < sprite.Texture.PixelsWide && x < length; v += 4, x++)
                    {
                        // Alpha above 128 counts as opaque.
                        if (pixel_data[u * sprite.Texture.PixelsWide + v].A > 128)
                            TransparencyData[y * length + x] = true;
                    }
                }
            }

            // The mask stores opacity, so its value is negated; indexes beyond it count as
            // transparent.
            if (yy * length + xx < TransparencyData.Length)
                return !this.TransparencyData[yy * length + xx];
            return true;
        }

    // Makes it hard to miss when touching, ignoring transparent parts
    public override UiView HitTest(CCPoint point) { return HitTestWithRadius(point, 30f); }

    /// <summary>
    /// Returns the hit view, possibly a child view, or null; HitTest calls this with radius 30.
    /// </summary>
    public UiView HitTestWithRadius(CCPoint point, float radius)
    {
        if (!this.GetUserInteractionEnabled() || this.GetHidden())
        {
            return null;
        }

        if (this.Object.Hidden) return null;
        // Set when the object is held and its holder has a particular flag; this makes a child hit
        // return this view instead.
        bool flag = this.Object.Held && this.Object.Held_by.Bool(ResourceStrings.DecryptResourceString(41716));
        UiView hit;
        bool allowed = true;

        // Check holding rules first
        if (this.Object.StringValue(ResourceStrings.DecryptResourceString(41750)) != null)
        {
            string holding_rule = this.Object.StringValue(ResourceStrings.DecryptResourceString(41750));
            // The rule string, capitalised, names a static Interactions method that receives this
            // view and the point; a missing method leaves the touch allowed.
            MethodInfo method = typeof(Interactions).GetMethod(holding_rule.Substring(0, 1).ToUpper() + holding_rule.Substring(1));
            if (method != null) allowed = (bool) method.Invoke(null, new object[] {this, point});
        }

        if (allowed)
        {
            ObjectView imageView1 = null;
            float num1 = 0.0f;
            // Walks the subviews from last to first, converting the point into each child's local
            // space.
            for (int index = this.GetSubviewList().Count; index > 0; --index)
            {
                if (this.GetSubviewList()[index - 1] is ObjectView objectView)
                {
                    UiView imageView2 = objectView.HitTestWithRadius(this.GetSubviewList()[index - 1].ConvertPointToLocal(point), radius);
                    if (imageView2 != null)
                    {
                        // When the flag is set or the grandparent is the RoomLayer, a hit on any
                        // child is reported as this view.
                        if (flag || this.FindSuperview().FindSuperview() is RoomLayer)
                            return this;
                        if (!(this.GetSubviewList()[index - 1] is ObjectView))
                        {
                            return this;
                        }

                        // Otherwise the hit from the child with the highest attachment Z index
                        // wins; on a tie the first one found, later in the list, is kept.
                        if (imageView1 == null || num1 < objectView.attachment.GetZIndex())
                        {
                            imageView1 = (ObjectView) imageView2;
                            num1 = objectView.attachment.GetZIndex();
                        }
                    }
                }
            }

            if (imageView1 != null)
            {
                return imageView1;
            }
        }

        // This flag makes the object itself untouchable, though a child hit above still returns.
        if (this.Object.BoolValue(ResourceStrings.DecryptResourceString(29408)))
        {
            return null;
        }

        CGRect cgRect;
        if (!ResourceCache.IsReady())
        {
            // With radius 30, the rectangle is 30 wide centered on X and spans Y from 45 below to
            // 15 above the point; doors use a 15 by 15 square centered on the point.
            cgRect = CGRect.Make(point.X - radius / 2f, point.Y - radius * 1.5f, radius, radius * 2f);
            if (this.Object.door)
            {
                cgRect = CGRect.Make(point.X - radius / 4f, point.Y - radius / 4f, radius / 2f, radius / 2f);
            }
        }
        else
        {
            // With a ready cache, the rectangle narrows to 15 wide and keeps the same vertical
            // extent.
            cgRect = CGRect.Make(point.X - radius / 4f, point.Y - radius * 1.5f, radius / 2f, radius * 2f);
        }

        if (CGRect.IntersectsRect(cgRect, this.GetContentRect()))
        {
            // Objects without this flag count any overlap as a hit and skip the per-pixel probes.
            if (!this.Object.BoolValue(ResourceStrings.DecryptResourceString(11136)))
                return this;

            float x = point.X;
            float y = point.Y;
            // Probes the point, then the points one radius to the left, right and below, then two
            // diagonal points, and the first opaque one wins.
            hit = this.HitTestPoint(point);
            if (hit != null)
                return hit;
            hit = this.HitTestPoint(new CCPoint(x - radius, y));
            if (hit != null)
                return hit;
            hit = this.HitTestPoint(new CCPoint(x + radius, y));
            if (hit != null)
                return hit;
            hit = this.HitTestPoint(new CCPoint(x, y - radius));
            if (hit != null)
                return hit;
            // For radius 30 this gives about 17.6, so the diagonal probes lie near (X ± 17.6, Y −
            // 35.3).
            radius /= 1.7f;
            hit = this.HitTestPoint(new CCPoint(x + radius, y - radius - radius));
            if (hit != null)
                return hit;
            hit = this.HitTestPoint(new CCPoint(x - radius, y - radius - radius));
            if (hit != null)
                return hit;
        }

        return null;
    }

    /// <summary>
    /// Tests one exact point; the transparency mask is consulted only for objects with the same
    /// flag as above.
    /// </summary>
    public UiView HitTestPoint(CCPoint point)
    {
        if (!CGRect.ContainsPoint(this.GetContentRect(), point))
        {
            return null;
        }

        if (!this.Object.BoolValue(ResourceStrings.DecryptResourceString(11136)))
            return this;

        return !this.IsTransparentAtXAndY((int) point.X, (int) point.Y)
            ? (UiView) this
            : null;
    }

    /// <summary>
    /// Stricter than HitTestPoint: it also rejects a hidden view and objects with one more flag
    /// set.
    /// </summary>
    public UiView HitTestPointVisible(CCPoint point)
    {
        if (this.GetHidden())
        {
            return null;
        }

        return CGRect.ContainsPoint(this.GetContentRect(), point) &&
               !this.Object.BoolValue(ResourceStrings.DecryptResourceString(26982)) &&
               !(this.Object.BoolValue(ResourceStrings.DecryptResourceString(11136)) &&
                 this.IsTransparentAtXAndY((int) point.X, (int) point.Y))
            ? (UiView) this
            : null;
    }

    /// <summary>The clothes tried on are shown faded while the person wears them in preview.</summary>
    private sealed class HalfScaleAction
    {
        /// <summary>
        /// Set before the animation runs; the animation's delegate reads it when applying the fade.
        /// </summary>
        public ObjectView Target;

        internal void ApplyHalfScale()
        {
            Target.SetOpacityValue(0.5f);
        }
    }

    private sealed class FullScaleUpdater
    {
        public ObjectView Target;

        internal void ApplyFullScaleUpdate()
        {
            Target.SetOpacityValue(1f);
        }
    }
    }
}
