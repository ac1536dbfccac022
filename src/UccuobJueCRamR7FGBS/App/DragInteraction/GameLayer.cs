/*
 * Builds the slot views for the game layer, starts the house loading, and sends touches to the
 * right handler. CreateSlot makes a SequenceState that holds an optional spinning sprite and a
 * button, and the button's taps go back through OnButtonTapped to HandleSlotSelected. BeginLoad
 * sets up a HouseLoader, shows the waiting animation and runs the loader on a new thread.
 * RefreshState then rebuilds the views and slots once the shared ResourceCache reports it is
 * loaded.
 */
using Android.App;
using Android.Content;
using Android.Views;
using CocosSharp;
using Game;
using Game.Rooms;
using GameObjects;
using GameScreens;
using Input.Touch;
using Input3;
using Localization;
using Music;
using ButtonEvents;
using ButtonAlignment;
using BriroVia;
using Randomness;
using Sprites2;
using System;
using System.Threading;
using TouchInput;
using GameData;
using SlotViews;

namespace App.DragInteraction
{
  internal partial class GameLayer
  {
    /// <summary>
    /// The button image is one of six: isLooping picks one set of three, and within a set
    /// isComplete wins over isCancelled. For example, (false, true, true) gets the complete image
    /// of the non-looping set.
    /// </summary>
    private SequenceState CreateSlot(bool isLooping, bool isComplete, bool isCancelled = false)
    {
      SequenceState slot = new SequenceState();
      if (isLooping)
      {
        SequenceSprite spinner = new SequenceSprite();
        SpriteCache spinnerImage = SpriteCache.Create(ResourceStrings.DecryptResourceString(9826));
        spinner.ApplyItem(spinnerImage);
        slot.AddSubview(spinner);
        spinner.SetFrameRect(CGRect.Make(0.0f, 0.0f, spinnerImage.GetContentSize().Width, spinnerImage.GetContentSize().Height));
        spinner.ApplyPosition(new CCPoint(0.0f, 0.0f));
        ((CCNode) spinner).RunAction(new CCRepeatForever((CCFiniteTimeAction) new CCRotateBy(6f, 90f)));
      }
      slot.IsLooping = isLooping;
      slot.IsComplete = isComplete;
      slot.IsCancelled = isCancelled;
      TouchSprite button = new TouchSprite();
      SpriteCache buttonImage = !isLooping ? (!isComplete ? (!isCancelled ? SpriteCache.Create(ResourceStrings.DecryptResourceString(9932)) : SpriteCache.Create(ResourceStrings.DecryptResourceString(9952))) : SpriteCache.Create(ResourceStrings.DecryptResourceString(9992))) : (!isComplete ? (!isCancelled ? SpriteCache.Create(ResourceStrings.DecryptResourceString(9854)) : SpriteCache.Create(ResourceStrings.DecryptResourceString(9872))) : SpriteCache.Create(ResourceStrings.DecryptResourceString(9902)));
      button.ConfigureSprite(buttonImage, AlignmentMode.ScaleToFill);
      slot.AddSubview(button);
      // OnButtonTapped finds the slot through the button's superview, so the button must stay a
      // direct child of the slot.
      button.AddContextHandler(new Action<TouchSprite>(this.OnButtonTapped), ButtonEventType.TouchUpInside);
      button.SetFrameRect(CGRect.Make(0.0f, 0.0f, buttonImage.GetContentSize().Width, buttonImage.GetContentSize().Height));
      // Makes the content area the same as the frame, so the touch area matches the image size.
      button.SetContentRect(button.GetFrameRect());
      button.ApplyPosition(new CCPoint(0.0f, 3f));
      return slot;
    }

    public void OnButtonTapped(TouchSprite sender)
    {
      // The cast throws if the sender's superview is some other type.
      this.HandleSlotSelected((SequenceState) (object) sender.GetSuperview());
    }

    /// <summary>
    /// Passing true skips the preference-reset branch in BeginLoad.
    /// </summary>
    public void ResumeGame() => this.BeginLoad(true);

    public void BeginLoad(bool hasStarted)
    {
      HouseLoader loader = new HouseLoader();
      loader.HasStarted = hasStarted;
      loader.Controller = this;
      this.Backdrop2.ClearViews();
      this.Banner.SetRoom(null);
      loader.CanRetry = false;
      loader.RoomKey = ResourceStrings.DecryptResourceString(10032);
      AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(10058));
      // This runs only on a fresh start when the stored flag is set. It clears the stored settings
      // and marks the loader as started and able to retry.
      if (!loader.HasStarted && AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(9244)))
      {
        this.ResetPreferences();
        if (AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(10070)))
          ResourceCache.Initialize();
        loader.CanRetry = true;
        loader.HasStarted = true;
      }
      // The waiting animation is shown before the edit-mode check, so in edit mode it stays up and
      // no load thread starts.
      this.Animator.ShowWaiting();
      if (ResourceCache.GetShared().GetIsEditMode())
      {
        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(10088));
        return;
      }
      // Loading runs on a background thread, so BeginLoad returns at once.
      new Thread(new ThreadStart(loader.LoadHouseState)).Start();
    }

    public void RefreshState()
    {
      // Does nothing until the shared cache has finished loading.
      if (!ResourceCache.GetShared().IsLoaded())
        return;
      AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(10186));
      ResourceCache.GetCurrentHandler().Animator.HideMenu();
      this.Backdrop2.ResetActive();
      this.ResetStoredViews(ResourceCache.GetShared());
      this.Banner.ClearLayers();
      this.RefreshSlots();
      this.EndSelection();
      // EndSelection runs first. Editing is turned off only when no selection is still going.
      if (this.IsEditable && !this.IsSelecting)
      {
        this.Animator.DisablePlaying();
        this.IsEditable = false;
      }
    }

    public void ResetPreferences()
    {
      AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(10214));
      AppUtilities.SetBoolSetting(ResourceStrings.DecryptResourceString(9244), false);
      AppUtilities.SetBoolSetting(ResourceStrings.DecryptResourceString(10070), false);
      AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(10258), 0);
    }

    public void StopAudio()
    {
      this.Animator.HideWaiting();
    }

    public static void ShowAlertDialog()
    {
      // Static. It builds the dialog from the current activity rather than from this layer.
      AlertDialog.Builder builder = new AlertDialog.Builder((Context) ResourceCache.CurrentActivity);
      builder.SetTitle(ResourceStrings.DecryptResourceString(10282));
      builder.SetMessage(ResourceStrings.DecryptResourceString(10348));
      AlertDialog dialog = builder.Create();
      // The dialog is shown while it cannot take focus, and the activity's system UI visibility is
      // copied onto it. The flag is then cleared so the dialog can take input.
      dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
      dialog.Show();
      dialog.Window.DecorView.SystemUiVisibility = ResourceCache.CurrentActivity.Window.DecorView.SystemUiVisibility;
      dialog.Window.ClearFlags(WindowManagerFlags.NotFocusable);
    }

    public void DumpDebugInfo()
    {
      // Without player data, nothing is logged or stored.
      if (this.PlayerData == null)
        return;
      AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(10658) + this.PlayerData.GetTitle());
      // Saves the light level, the player index and the backdrop's current index as integer
      // settings.
      AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6644), this.PlayerData.GetLightLevel());
      AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6664), this.PlayerData.GetIndex());
      AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6680), this.Backdrop2.CurrentIndex());
    }

    /// <summary>A touch on an object begins.</summary>
    public void ObjectTouchesBegan(TouchEvent touchEvent) => this.OnViewEvent(touchEvent);

    public void OnViewEvent(TouchEvent touchEvent)
    {
      TouchTracker tracker = touchEvent.GetTracker() as TouchTracker;
      // A pending update refreshes the slots only when the touched node is not inside a slot.
      // Touches on ObjectView targets then go on to HandleDrop.
      if (this.IsPendingUpdate && !(tracker.TargetNode.FindSuperview() is SequenceState))
        this.RefreshSlots();
      if (tracker.TargetNode is ObjectView)
        this.HandleDrop(touchEvent);
    }
  }
}
