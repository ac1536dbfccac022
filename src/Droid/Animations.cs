/*
 * Runs short view animations for room screens. Burgerscreens moves each of four numbered slots to
 * a new, randomly chosen one of five views and passes the fade to UiView.AnimateInternal. Each
 * nested class keeps its views in fields, so its parameterless methods can be handed over as the
 * animation step and its bool methods as the completion callback. Several completion methods
 * detach or destroy the view that the step just hid. SortKeys holds a single shared instance and
 * static fields that keep delegates so they are built only once.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using GameData;
using Game.Rooms;
using Localization;
using Nodes;
using Randomness;

namespace BriroVia{
 internal partial class Animations {
  static System.Collections.Generic.Dictionary<string, Action<ObjectView>> DelegateCache = new System.Collections.Generic.Dictionary<string, Action<ObjectView>> ();

   /// <summary>
   /// Handles slots 1 to 4 one at a time. A slot whose flag key (base key plus slot number) is
   /// already true is skipped. Otherwise the flag is set to true before any work, so a second call
   /// does not start another fade on the same slot while this one runs.
   /// </summary>
   public static void Burgerscreens (ObjectView screen) {
      ViewHolder holder = new ViewHolder ();
      holder.View = screen;

      for (int i = 1; i < 5; i++) {
       if (holder.View.Object.Bool (ResourceStrings.DecryptResourceString (27764) + i.ToString ())) continue;

       ViewFader fader = new ViewFader ();
       fader.Holder = holder;
       fader.Holder.View.Object.BoolValue (ResourceStrings.DecryptResourceString (27764) + i.ToString (), true);
       // This is the index of the slot's current view, stored under a second key per slot. It is
       // replaced by finish further down.
       int previous = (int) fader.Holder.View.Object.Value (ResourceStrings.DecryptResourceString (27792) + i.ToString ());

       // Draws a number from 1 to 5 and draws again while it equals the previous one. For example,
       // a random value of 12 gives 12 % 5 + 1 = 3, and if previous is 3 the loop runs again.
       int finish = 0;
       do {
        finish = AppUtilities.NextRandomNumber () % 5 + 1;
       } while (finish == previous);

       ObjectView previousView = null;
       fader.View = null;
       // Hides all five candidate views for the slot, then keeps references to the previous view
       // and to the chosen view.
       for (int p = 1; p < 6; p++) {
        ObjectView pizza = fader.Holder.View.RoomView.FindView (ResourceStrings.DecryptResourceString (27792) + i.ToString () + ResourceStrings.DecryptResourceString (5028) + p.ToString ());
        pizza.SetOpacityValue (0f);

        if (p == previous) previousView = pizza;
        if (p == finish) fader.View = pizza;
       }

       // If no candidate matched finish, the slot is logged and skipped with its flag still set.
       if (fader.View == null) {
        AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (27816));
        continue;
       }

       BoolSetter setter = new BoolSetter ();
       setter.Fader = fader;
       setter.Fader.Holder.View.Object.ValueValue (ResourceStrings.DecryptResourceString (27792) + i.ToString (), finish);

       // The outgoing view stays fully visible underneath at draw order 20000. Its draw order is
       // also written to the object so that value is kept.
       if (previousView != null) {
        previousView.SetOpacityValue (1f);
        previousView.attachment.SetDrawOrder (20000);
        previousView.Object.ValueValue (ResourceStrings.DecryptResourceString (27808), previousView.attachment.GetDrawOrder ());
       }

       // The incoming view is drawn at 22000, above the outgoing view, and starts at half its
       // width through scale X.
       setter.Fader.View.attachment.SetDrawOrder (22000);
       setter.Fader.View.Object.ValueValue (ResourceStrings.DecryptResourceString (27808), setter.Fader.View.attachment.GetDrawOrder ());
       setter.Fader.View.SetScaleXValue (0.5f);
       // The setter receives the same flag key that marked the slot as busy, and its SetFlag is
       // passed as the completion callback. For a non-negative random value, the second argument
       // ranges from 4 to 10.
       setter.PropertyName = ResourceStrings.DecryptResourceString (27764) + i.ToString ();

       UiView.AnimateInternal (1.5, AppUtilities.NextRandomNumber () % 7 + 4, AnimationOptions.EaseType.Linear, new System.Action (setter.Fader.Fade), new System.Action <bool> (setter.SetFlag));
      }
   }


   #region cs1

  sealed class AnimationContext {
   public ObjectView Screen;
   public Room2 Request;
   public ObjectView Overlay;
   /// <summary>
   /// Completion callback. On a local touch, the request is passed to the current handler with a
   /// number read from the screen's object, and the overlay is left unchanged. Otherwise the
   /// overlay is shown, if there is one.
   /// </summary>
   internal void OnTouchEnded(bool f) {
    if (Screen.MPCisLocalTouch) {
     ResourceCache.GetCurrentHandler ().HandleRequest (Request, (int) Screen.Object.NumberValue (ResourceStrings.DecryptResourceString (28250)), false);
     return;
    }

    if (Overlay != null) Overlay.SetOpacityValue (1f);
   }
  }

  sealed class AnimationStep {
   public ObjectView Target;
   public Animations.AnimationContext Closer;
   /// <summary>
   /// Shows Target and hides the screen of the linked context, so Closer must be set before this
   /// runs.
   /// </summary>
   internal void HideAndFade() {
    Target.SetOpacityValue (1f);
    Closer.Screen.SetOpacityValue (0f);
   }
  }

  [Serializable]
  sealed class SortKeys {
   public static readonly SortKeys Shared = new SortKeys ();
   public static System.Action OnCompleted;
   public static Action <bool> OnFinishedA;
   public static Action <bool> OnFinishedB;
   public static Func <DHObject, object> GetValueA;
   public static Func <DHObject, object> GetValueB;
   public static Action <bool> OnFinishedC;
   public static Action <bool> OnFinishedD;
   public static Func <DHObject, object> GetValueC;
   public static Func <DHObject, object> GetValueD;
   public static Func <DHObject, object> GetValueE;
   public static Func <DHObject, object> GetValueF;
   public static Func <DHObject, object> GetValueG;
   public static Action <bool> OnFinishedE;
   public static Func <DHObject, object> GetValueH;
   public static Func <DHObject, object> GetValueI;
   internal void DoNothing () {}
   internal void OnFinishedAHandler (bool f) {}
   internal void OnFinishedFHandler (bool f3) {}
   internal object GetObjectValueA (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }

   internal object GetObjectValueB (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }

   internal void OnFinishedGHandler (bool finished2) {}
   internal void OnFinishedHHandler (bool f) {}
   internal object GetObjectValueC (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }
   internal object GetObjectValueD (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }
   internal object GetObjectValueE (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }
   internal object GetObjectValueF (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }
   internal object GetObjectValueG (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }
   internal void OnFinishedIHandler (bool f2) {}
   internal object GetObjectValueH (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }
   internal object GetObjectValueI (DHObject a) {
    return a.ObjectValue (ResourceStrings.DecryptResourceString (12388)).GetOrderKey ();
   }
  }

  sealed class SlideOutAnimator {
   public ObjectView Target;
   public DHObject Bounds;
   /// <summary>
   /// Places the target half its width past the room's right edge, keeping Y. For example, a room
   /// width of 1024 and a width of 100 give x = 1074, fully off screen.
   /// </summary>
   internal void MoveToEdge () {
    Target.ApplyPosition (new CocosSharp.CCPoint (Bounds.Room.GetWidth () + Bounds.Width / 2f, Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   internal void RemoveTarget (bool f) {
    Target.RemoveFromSuperview ();
   }

   /// <summary>
   /// Places the target at minus half its width, just past the left edge, so a width of 100 gives x
   /// = -50.
   /// </summary>
   internal void SlideOffScreen () {
    Target.ApplyPosition (new CocosSharp.CCPoint ((-Bounds.Width / 2f), Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   internal void RemoveAfterSlide (bool f) {
    Target.RemoveFromSuperview ();
   }
  }

  sealed class CarHandle {
   public ObjectView Target;
   /// <summary>
   /// Shifts X by 15 times the object's Vector_x, so a Vector_x of -1 moves the view 15 to the
   /// left. The opacity also drops to 0.
   /// </summary>
   internal void DriftRight () {
    Target.ApplyPosition (new CocosSharp.CCPoint (Target.GetPositionValue ().X + 15f * Target.Object.Vector_x, Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   internal void RemoveTarget (bool f) {
    Target.RemoveFromSuperview ();
   }

   internal void DriftRightAndReset () {
    Target.ApplyPosition (new CocosSharp.CCPoint (Target.GetPositionValue ().X + 15f * Target.Object.Vector_x, Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   internal void RemoveAfterDrift (bool f) {
    Target.RemoveFromSuperview ();
   }
  }

  sealed class AnimationState {
   public ObjectView Target;
   /// <summary>
   /// Same shift of 15 times Vector_x along X as CarHandle, followed by a removal callback.
   /// </summary>
   internal void DriftAndReset () {
    Target.ApplyPosition (new CocosSharp.CCPoint (Target.GetPositionValue ().X + 15f * Target.Object.Vector_x, Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   internal void RemoveAfterMove (bool f) {
    Target.RemoveFromSuperview ();
   }

   internal void MoveAndReset () {
    Target.ApplyPosition (new CocosSharp.CCPoint (Target.GetPositionValue ().X + 15f * Target.Object.Vector_x, Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   internal void RemoveTarget (bool f) {
    Target.RemoveFromSuperview ();
   }
  }

  sealed class AnimationContext2 {
   public ObjectView Target;
   internal void MoveAndResetScale () {
    Target.ApplyPosition (new CocosSharp.CCPoint (Target.GetPositionValue ().X + 15f * Target.Object.Vector_x, Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   /// <summary>
   /// Removes an entry from the room view before detaching the target, and HideAfterMove does the
   /// same.
   /// </summary>
   internal void HideRoomView (bool f) {
    Target.RoomView.RemoveEntry (ResourceStrings.DecryptResourceString (15522));
    Target.RemoveFromSuperview ();
   }

   internal void MoveThenReset () {
    Target.ApplyPosition (new CocosSharp.CCPoint (Target.GetPositionValue ().X + 15f * Target.Object.Vector_x, Target.GetPositionValue ().Y));
    Target.SetOpacityValue (0f);
   }

   internal void HideAfterMove (bool f) {
    Target.RoomView.RemoveEntry (ResourceStrings.DecryptResourceString (15522));
    Target.RemoveFromSuperview ();
   }
  }

  sealed class AnimationState2 {
   public ObjectView Target;
   internal void ResetScaleY () {
    Target.ScaleY = 1f;
   }
  }
  sealed class MeatCookState {
   public UiView Target;
   internal void ShowTarget () {
    Target.SetOpacityValue (1f);
   }
  }

  sealed class AlarmState {
   public ObjectView Target;
   /// <summary>
   /// Sets a repeat count of 40 on UiView through a static call before the rotation change, so the
   /// -18 degree tilt is the repeated step.
   /// </summary>
   internal void ShakeAndHide () {
    UiView.SetRepeatCount (40u);
    Target.SetRotationValue (-18f);
   }

   /// <summary>
   /// Runs a 0.1 LinearReverse animation back to zero rotation. Its completion delegate is created
   /// on first use and then reused from SortKeys.OnFinishedA.
   /// </summary>
   internal void OnShakeFinished (bool finished) {
    UiView.AnimateInternal (0.1, 0.1, AnimationOptions.EaseType.LinearReverse, new System.Action (ShowTarget), SortKeys.OnFinishedA = SortKeys.OnFinishedA ?? new Action <bool> (SortKeys.Shared.OnFinishedAHandler));
   }

   internal void ShowTarget () {
    Target.SetRotationValue (0f);
   }
  }
  sealed class BubbleState {
   public ObjectView Target;
   /// <summary>
   /// Grows the width by 1.6 and sets opacity to half, and DestroyTarget then removes the view for
   /// good.
   /// </summary>
   internal void ScaleAndDestroy () {
    Target.SetScaleXValue (1.6f);
    Target.SetOpacityValue (0.5f);
   }

   internal void DestroyTarget (bool finished) {
    Target.Destroy ();
   }
  }
  sealed class PositionSync {
   public ObjectView FirstView;
   public DHObject FirstBounds;
   public ObjectView SecondView;
   public DHObject SecondBounds;
   public ObjectView ThirdView;
   public DHObject ThirdBounds;
   /// <summary>
   /// The first and second views are optional, but the third view and all three bounds objects are
   /// used without a null check.
   /// </summary>
   internal void SyncPositions () {
    if (FirstView != null) FirstView.ApplyPosition (FirstBounds.Center);
    if (SecondView != null) SecondView.ApplyPosition (SecondBounds.Center);
    ThirdView.ApplyPosition (ThirdBounds.Center);
   }
  }
  sealed partial class FlyInAnimator {
   public ObjectView LeftView;
   public ObjectView CenterView;
   public DHObject CenterBounds;
   public ObjectView RightView;
   /// <summary>
   /// Tilts the optional side views by 5 degrees at fixed points, with left at (26, -5) and right
   /// at (34, -5), and centres the middle view on its bounds.
   /// </summary>
   internal void TiltAndPlace () {
    if (LeftView != null) {
     LeftView.ApplyPosition (new CocosSharp.CCPoint (26f, -5f));
     LeftView.SetRotationValue (5f);
    }

    CenterView.ApplyPosition (CenterBounds.Center);

    if (RightView != null) {
     RightView.ApplyPosition (new CocosSharp.CCPoint (34f, -5f));
     RightView.SetRotationValue (5f);
    }
   }

   internal void Finish () { TiltAndPlace (); }

   /// <summary>
   /// Has the shape of a completion callback and chains the next stage: a 0.1 animation returns the
   /// side views to their object centres, then Play removes the tilt.
   /// </summary>
   internal void StartFlyIn (bool f) {
    UiView.AnimateInternal (0.1, 0, AnimationOptions.EaseType.None, new System.Action (PositionViewsCentered), new System.Action <bool> (Play));
   }

   internal void PositionViewsCentered () {
    if (LeftView != null) LeftView.ApplyPosition (LeftView.Object.Center);
    if (RightView != null) RightView.ApplyPosition (RightView.Object.Center);
   }

   internal void Play (bool f) {
    if (LeftView != null) LeftView.SetRotationValue (0f);
    if (RightView != null) RightView.SetRotationValue (0f);
   }
  }
  #endregion

  }
}
