/*
 * Shows a grid of rooms as one PlayfieldLayer each, where each grid cell is 1024 by 768 and each
 * room scrolls in 512-pixel pages, and keeps one active SoundPlayer that fades in and out.
 * FindViewAtIndex is the main entry. It either hands off to another app through LaunchLinkedApp,
 * or it makes the room current, works out its page range and activates its layer. It then runs a
 * zoom transition or a slide that ends in CompleteSlide. isAnimating is set when a transition
 * starts and cleared in its completion callback; navigation calls return early while it is set.
 * GetOrCreateItem retires the old player into liveItems, where UpdateItems fades it out, and saves
 * per-key position and time so a key can resume later.
 */
using App.Animation;
using AnimationOptions;
using Audio2;
using Bags;
using CocosSharp;
using Game.Rooms;
using Input3;
using Localization;
using Nodes;
using BriroVia;
using Randomness;
using Scheduling;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Timestamps;
using GameData;

#nullable disable
namespace Music
{
  internal class ObjectViewLayer : UiView
  {
    /// <summary>
    /// Room whose layer is active. It is null before the first FindViewAtIndex and after
    /// ClearViews; AnimateScrollToCurrent and ShowPrevious read it without a null check.
    /// </summary>
    protected Room2 currentView;
    protected SoundPlayer activeItem;
    private bool isAnimating;
    protected string activeKey;
    /// <summary>
    /// Playback position saved for a key when GetOrCreateItem is called while that key is active;
    /// OnItemReady reads it back.
    /// </summary>
    protected Dictionary<string, float> progressByKey;
    /// <summary>
    /// Time each key was last active, used with progressByKey to advance a resumed track by the
    /// time spent away.
    /// </summary>
    protected Dictionary<string, DateTime> lastUsedByKey;
    /// <summary>
    /// Guards UpdatePending so the shared AnimationQueue is not run again while a run is still in
    /// progress.
    /// </summary>
    private bool isUpdating;
    /// <summary>
    /// Page within the current room, from 0 to maxIndex; each page moves the view by 512 pixels.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Last page of the current room, (width * scale - 1024) / 512, set in FindViewAtIndex.
    /// </summary>
    private int maxIndex;

    [SpecialName]
    public bool IsAnimating() => this.isAnimating;

    [SpecialName]
    private void SetAnimating(bool value) => this.isAnimating = value;

    private bool UseDefaultOffsets() => true;

    [SpecialName]
    public SoundPlayer ActiveItem() => this.activeItem;

    [SpecialName]
    public string ActiveKey() => this.activeKey;

    [SpecialName]
    public int CurrentIndex() => this.currentIndex;

    public int GetCurrentIndex() => this.CurrentIndex();

    public int GetCurrentPage() => this.CurrentIndex();

    [SpecialName]
    private void SetCurrentIndex(int value) => this.currentIndex = value;

    [SpecialName]
    public int MaxIndex() => this.maxIndex;

    public int GetCount() => this.MaxIndex();

    public int GetPageCount() => this.MaxIndex();

    [SpecialName]
    private void SetMaxIndex(int value) => this.maxIndex = value;

    /// <summary>
    /// Called from the constructor; the scheduled UpdatePending then runs the AnimationQueue every
    /// frame for the life of the layer.
    /// </summary>
    private void Initialize()
    {
      this.SetAnimating(false);
      this.progressByKey = new Dictionary<string, float>();
      this.lastUsedByKey = new Dictionary<string, DateTime>();
      base.Schedule(new Action<float>(this.UpdatePending));
    }

    public void UpdatePending(float dt)
    {
      if (this.isUpdating)
        return;
      this.isUpdating = true;
      AnimationQueue.GetInstance().Update();
      this.isUpdating = false;
    }

    protected HashSet<SoundPlayer> liveItems = new HashSet<SoundPlayer>();

    public ObjectViewLayer(CGRect frame)
      : base(frame)
    {
      this.Initialize();
    }

    /// <summary>
    /// Removes and disposes every PlayfieldLayer child, after purging stored views of the object
    /// views inside it. It then drops currentView and the animation flag, so the next
    /// FindViewAtIndex starts as a first visit.
    /// </summary>
    public void ClearViews()
    {
      foreach (UiView subview in this.GetSubviewList())
      {
        if (!(subview is PlayfieldLayer))
          continue;
        foreach (UiView child in subview.CollectDescendants())
        {
          if (child is BriroVia.ObjectView)
            ((BriroVia.ObjectView) child).Object.PurgeStoredViews();
        }
        subview.RemoveFromSuperview();
        ((CCNode) subview).Dispose();
      }
      this.currentView = (Room2) null;
      this.SetAnimating(false);
    }

    /// <summary>
    /// Moves one page to the right unless a transition is running or the last page is shown. The
    /// index changes at once, and the 0.3 s ease starts 0.1 s later.
    /// </summary>
    public void AnimateScrollToCurrent()
    {
      if (this.IsAnimating())
        return;
      if (this.CurrentIndex() == this.MaxIndex())
        return;
      float offset = 0.0f;
      // A ceiling taller than the gravity value lifts the view by half the difference; for
      // example, a ceiling of 900 and gravity of 800 give an offset of 50. Negative results are
      // clamped to 0.
      if (this.currentView.GetCeiling() > 0)
        offset = (this.currentView.GetCeiling() - ResourceCache.GetGravity()) / 2f;
      if (offset < 0.0f)
        offset = 0.0f;
      this.SetCurrentIndex(this.CurrentIndex() + 1);
      this.SetAnimating(true);
      base.ScheduleOnce(dt => UiView.AnimateInternal(0.3, 0.0, EaseType.PolynominalOut, () => this.ApplyScrollPosition(offset), finished => this.FinishScroll()), 0.1f);
    }

    /// <summary>
    /// Mirror of AnimateScrollToCurrent that moves one page to the left and stops at page 0.
    /// </summary>
    public void ShowPrevious()
    {
      if (this.IsAnimating())
        return;
      if (this.CurrentIndex() == 0)
        return;
      this.SetCurrentIndex(this.CurrentIndex() - 1);
      this.SetAnimating(true);
      float offset = 0.0f;
      if (this.currentView.GetCeiling() > 0)
        offset = (this.currentView.GetCeiling() - ResourceCache.GetGravity()) / 2f;
      if (offset < 0.0f)
        offset = 0.0f;
      base.ScheduleOnce(dt => UiView.AnimateInternal(0.3, 0.0, EaseType.PolynominalOut, () => this.ApplyScrollPosition(offset), finished => this.FinishScroll()), 0.1f);
    }

    private void ApplyScrollPosition(float offset)
    {
      // For LightLevel 2, page 1, Index 1 and offset 0, this gives x = -2048 - 512 + 512 = -2048
      // and y = 768 + 384 = 1152.
      this.ApplyPosition(new CCPoint((float) (1024 * -this.currentView.GetLightLevel() - this.CurrentIndex() * 512 + 512), -768 * -this.currentView.GetIndex() + 384 - offset));
    }

    /// <summary>
    /// Completion step for the page scrolls; it clears the flag so navigation works again and
    /// resumes the shared queue.
    /// </summary>
    private void FinishScroll()
    {
      this.SetAnimating(false);
      AnimationQueue.GetInstance().Resume();
    }

    /// <summary>
    /// Hands control to another installed package chosen by the room's linked-app value. It picks a
    /// package name and a flag by comparing against fixed resource strings, and builds an argument
    /// string from the item position. It tears down views, sound and two settings before starting
    /// the activity.
    /// </summary>
    private void LaunchLinkedApp(Room2 room)
    {
      ResourceCache.StartWorkerThread();
      ResourceCache.GetCurrentHandler().StopForLinkedApp();
      int flags = 0;
      if (ExtensionMethods.MyExtensions.IsEqualToString(room.GetLinkedApp(), ResourceStrings.DecryptResourceString(5530)))
        flags = 1;
      var position = room.ReadItemPosition(room.GetLinkedApp());
      string filename = "";
      if (ExtensionMethods.MyExtensions.IsEqualToString(room.GetLinkedApp(), ResourceStrings.DecryptResourceString(7052)))
        filename = ResourceStrings.DecryptResourceString(7086);
      if (ExtensionMethods.MyExtensions.IsEqualToString(room.GetLinkedApp(), ResourceStrings.DecryptResourceString(6412)))
        filename = ResourceStrings.DecryptResourceString(7156);
      if (ExtensionMethods.MyExtensions.IsEqualToString(room.GetLinkedApp(), ResourceStrings.DecryptResourceString(5138)))
        filename = ResourceStrings.DecryptResourceString(7114);
      if (ExtensionMethods.MyExtensions.IsEqualToString(room.GetLinkedApp(), ResourceStrings.DecryptResourceString(5530)))
        filename = ResourceStrings.DecryptResourceString(7198);
      filename = filename ?? "";
      // Argument passed as an intent extra: a prefix, then LightLevel, Index and the flag, joined
      // by the same separator.
      string str = ResourceStrings.DecryptResourceString(9346) + position.LightLevel.ToString() + ResourceStrings.DecryptResourceString(4786) + position.Index.ToString() + ResourceStrings.DecryptResourceString(4786) + flags.ToString();
      AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9360) + filename + ResourceStrings.DecryptResourceString(7524) + str);
      this.ClearViews();
      this.ResetActive();
      AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6664), 0);
      AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6644), 0);
      Android.Content.Intent newIntent = ((Android.Content.Context) ResourceCache.CurrentActivity).PackageManager.GetLaunchIntentForPackage(filename);
      // GetLaunchIntentForPackage returns null when the package has no launch entry. Views and
      // sound are already cleared by this point.
      if (newIntent == null)
        return;
      newIntent.PutExtra(ResourceStrings.DecryptResourceString(6704), str);
      // SingleTop reuses the target activity if it is already at the top instead of stacking a
      // second copy.
      newIntent.AddFlags(Android.Content.ActivityFlags.SingleTop);
      ((Android.Content.Context) ResourceCache.CurrentActivity).StartActivity(newIntent);
    }

    public PlayfieldLayer FindView(Room2 room) => this.FindViewAtIndex(room, 0);

    /// <summary>
    /// Switches to room and starts page index, returning the layer that will show it. The return
    /// value is always a lookup result and may be null.
    /// </summary>
    public PlayfieldLayer FindViewAtIndex(Room2 room, int index)
    {
      Room2 previousItem = null;
      PlayfieldLayer view = null;
      float progress = 0.0f;
      float itemOffset = 0.0f;
      // During a transition, the request is ignored and the current layer is returned.
      if (this.IsAnimating())
        return this.FindViewFor(this.currentView);
      ResourceCache.ResumeCaching();
      ResourceCache.SetLoggingEnabled(ExtensionMethods.MyExtensions.BoolValue(room.GetProperties()[ResourceStrings.DecryptResourceString(9384)]));
      // On the first visit, the content rectangle is placed on the room's grid cell, with a
      // vertical shift for its scale.
      if (this.currentView == null)
        this.SetContentRect(new CGRect(1024 * room.GetLightLevel(), (float) (-768 * room.GetIndex() + (room.GetHeight() * room.GetScale() - room.GetHeight()) / 2.0), 1024f, 768f));
      AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9394));
      AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9484) + room.GetTitle());
      // Rooms with a linked app, except one value, dim the current layer over 0.5 s. They then
      // launch the other app after the same delay instead of navigating.
      if (room.GetLinkedApp() != null && !room.GetLinkedApp().Equals(ResourceStrings.DecryptResourceString(5138)))
      {
        PlayfieldLayer pulseView = this.FindViewFor(this.currentView);
        if (pulseView != null)
          UiView.AnimateInternal(0.5, 0.0, EaseType.LinearNone, () =>
          {
            pulseView.SetScaleXValue(0.9f);
            pulseView.SetOpacityValue(0.5f);
          }, finished => { });
        new DelayedInvoker<Room2>(new Action<Room2>(this.LaunchLinkedApp), room, 0.5f);
        return this.FindViewFor(this.currentView);
      }
      this.SetAnimating(true);
      int previousIndex = this.CurrentIndex();
      int previousMaxIndex = 0;
      // Page count of the room being left; for example, width 2048 at scale 1 gives (2048 - 1024)
      // / 512 = 2. It sets the anchor of the outgoing layer.
      if (this.currentView != null)
        previousMaxIndex = (int) ((this.currentView.GetWidth() * this.currentView.GetScale() - 1024.0) / 512.0);
      TouchEvent knownRooms = new TouchEvent();
      foreach (UiView subview in this.GetSubviewList())
      {
        if (subview is PlayfieldLayer)
          knownRooms.Add(((PlayfieldLayer) subview).Model);
      }
      // The room state is saved when it has no timestamp or was last left more than 30 seconds
      // ago. The timestamp is written below when a room stops being current.
      if (room.GetBounds() == null || (room.GetBounds().GetDateTime() - DateTime.Now).TotalSeconds < -30.0)
        room.SaveState();
      if (this.currentView != room && !knownRooms.Contains(room))
        this.AddViewFor(room);
      previousItem = this.currentView;
      if (this.currentView != null)
        this.currentView.SetBounds(new TimeStamp(DateTime.Now));
      this.currentView = room;
      // The int cast comes before the division, so a width of 1536 at scale 1 gives 1, and a room
      // narrower than one screen gives 0.
      this.SetMaxIndex((int) (this.currentView.GetWidth() * this.currentView.GetScale() - 1024.0) / 512);
      this.SetCurrentIndex(0);
      // Only the new room's layer is activated with volume faded to 0. Every other layer is
      // deactivated, faded to 0.8, and has its object views purged.
      foreach (UiView subview in this.GetSubviewList())
      {
        PlayfieldLayer layer = subview as PlayfieldLayer;
        if (layer == null)
          continue;
        if (layer.Model == this.currentView)
        {
          layer.IsPaused = true;
          layer.MarkLayoutDirty();
          view = layer;
          layer.Activate();
          layer.FadeVolume(0.0);
        }
        else
        {
          layer.IsPaused = false;
          layer.Deactivate();
          layer.FadeVolume(0.8);
          foreach (UiView child in layer.GetDescendants())
          {
            if (child is BriroVia.ObjectView)
              ((BriroVia.ObjectView) child).Object.PurgeStoredViews();
          }
        }
      }
      progress = 0.0f;
      if (this.UseDefaultOffsets() && ResourceCache.GetDefaultCount() == 1)
        progress = 0.5f;
      progress = 0.25f;
      // The requested page is applied after the room change and capped at maxIndex.
      this.SetCurrentIndex(index);
      if (this.CurrentIndex() > this.MaxIndex())
        this.SetCurrentIndex(this.MaxIndex());
      float ceilingOffset = 0.0f;
      float previousCeilingOffset = 0.0f;
      if (room.GetCeiling() > 0)
        ceilingOffset = (room.GetCeiling() - ResourceCache.GetGravity()) / 2f;
      if (ceilingOffset < 0.0f)
        ceilingOffset = 0.0f;
      if (previousItem != null && previousItem.GetCeiling() > 0)
        previousCeilingOffset = (previousItem.GetCeiling() - ResourceCache.GetGravity()) / 2f;
      if (previousCeilingOffset < 0.0f)
        previousCeilingOffset = 0.0f;
      itemOffset = 0.0f;
      float previousItemOffset = 0.0f;
      if (!this.UseDefaultOffsets() && room.GetRoomZ() != 0)
        itemOffset = room.GetRoomZ();
      if (!this.UseDefaultOffsets() && previousItem.GetRoomZ() != 0)
        previousItemOffset = previousItem.GetRoomZ();
      bool bounced = false;
      int rowDistance = 100;
      // The distances default to 100 with no previous room, so the test below is true before
      // previousItem is read.
      if (previousItem != null)
        rowDistance = Math.Abs(previousItem.GetIndex() - this.currentView.GetIndex());
      int columnDistance = 100;
      if (previousItem != null)
      {
        columnDistance = Math.Abs(previousItem.GetLightLevel() - this.currentView.GetLightLevel());
        // When either room is wider than one screen, a column step counts one less; wide
        // neighbours then count as adjacent (columns 1 and 3 give a distance of 1).
        if (columnDistance > 0 && (previousItem.GetWidth() * previousItem.GetScale() > 1024.0 || this.currentView.GetWidth() * this.currentView.GetScale() > 1024.0))
          --columnDistance;
      }
      // The zoom path runs for a non-adjacent jump, a layer change, or a vertical move into a room
      // that is not paused and whose linked app is none of three values. Otherwise the view
      // slides.
      if (view != null && (rowDistance + columnDistance > 1 || previousItem.GetRoomLayer() != room.GetRoomLayer() || (rowDistance != 0 && !this.currentView.GetLinkedApp().Equals(ResourceStrings.DecryptResourceString(7052)) && !this.currentView.GetLinkedApp().Equals(ResourceStrings.DecryptResourceString(9518)) && !this.currentView.GetLinkedApp().Equals(ResourceStrings.DecryptResourceString(9550)) && !this.currentView.GetPaused())))
      {
        bounced = true;
        PlayfieldLayer animated = this.FindViewFor(previousItem);
        if (animated != null)
        {
          // The anchor sits at the page being viewed as a fraction of the layer width; for
          // example, page 0 of a room with maxIndex 2 gives 1 / 4 = 0.25.
          animated.attachment.SetAnchorAt(new CCPoint((float) ((previousIndex + 1) / (previousMaxIndex + 2.0)), 0.5f));
          animated.SetFrameRect(CGRect.Make(1024 * room.GetLightLevel() - (previousIndex - this.CurrentIndex()) * 512, -768 * room.GetIndex() - previousItemOffset - previousCeilingOffset, (previousMaxIndex + 2) * 512, 768f));
          animated.SetScaleXValue(1f);
          animated.SetCascade(false);
        }
        view.SetCascade(false);
        // The layer jumps straight to the new room's position; the visual change comes from the
        // two layers' scale and opacity.
        this.ApplyPosition(new CCPoint((float) (1024 * -room.GetLightLevel() - this.CurrentIndex() * 512 + 512), (float) (-768 * -room.GetIndex() + 384)));
        if (animated != null)
          animated.attachment.SetLayerOrder(100);
        view.attachment.SetAnchorAt(new CCPoint((float) ((index + 1) / (this.MaxIndex() + 2.0)), 0.5f));
        view.SetFrameRect(CGRect.Make(1024 * room.GetLightLevel(), -768 * room.GetIndex() - itemOffset - ceilingOffset, (this.MaxIndex() + 2) * 512, 768f));
        // The new layer starts at 1.8 times its scale when moving up and 0.7 times otherwise. The
        // outgoing layer is animated the opposite way while fading out.
        if (previousItem != null && previousItem.GetIndex() > room.GetIndex())
          view.SetScaleXValue((float) (1.8 * room.GetScale()));
        else
          view.SetScaleXValue((float) (0.7 * room.GetScale()));
        base.ScheduleOnce(dt => UiView.AnimateInternal(0.9, progress + 0.1, EaseType.LinearNone, () =>
        {
          view.ResetTransform();
          view.SetScaleXValue((float) room.GetScale());
          if (animated == null)
            return;
          animated.SetOpacityValue(0.0f);
          if (previousItem.GetIndex() < room.GetIndex())
            animated.SetScaleXValue(1.8f);
          else
            animated.SetScaleXValue(0.7f);
        }, finished =>
        {
          // After the zoom, the outgoing layer is disposed, navigation is unlocked, and the cache
          // file is saved when writing is allowed.
          if (animated != null)
          {
            animated.RemoveFromSuperview();
            ((CCNode) animated).Dispose();
          }
          this.SetAnimating(false);
          if (ResourceCache.CheckWriteAccess())
          {
            ResourceCache.SaveCacheFile();
            ResourceCache.DeleteTimestampFile();
          }
        }), 0.1f);
      }
      if (bounced)
        return view;
      // Slide path: the layer is lowered by the ceiling offset, then this view pans to the target
      // cell over 0.5 s. CompleteSlide runs when the pan finishes.
      view.ApplyPosition(new CCPoint(view.GetPositionValue().X, view.GetPositionValue().Y - ceilingOffset));
      PlayfieldLayer previousView = this.FindViewFor(previousItem);
      base.ScheduleOnce(dt => UiView.AnimateInternal(0.5, progress, EaseType.LinearNone, () => this.ApplyPosition(new CCPoint((float) (1024 * -room.GetLightLevel() - this.CurrentIndex() * 512 + 512), -768 * -room.GetIndex() + 384 - itemOffset)), finished => this.CompleteSlide(room, view, previousView)), 0.1f);
      return view;
    }

    /// <summary>
    /// Removes every PlayfieldLayer except the one showing room. It adds a layer for room only if
    /// none existed, then unlocks navigation and saves the cache like the zoom path.
    /// </summary>
    private void CompleteSlide(Room2 room, PlayfieldLayer view, PlayfieldLayer previousView)
    {
      CCRawList<Room2> wanted = new CCRawList<Room2>(false);
      CCRawList<Room2> present = new CCRawList<Room2>(false);
      view.SetCascade(false);
      previousView.SetCascade(false);
      foreach (UiView subview in this.GetSubviewList())
      {
        if (subview is PlayfieldLayer)
          present.Add(((PlayfieldLayer) subview).Model);
      }
      wanted.Add(room);
      for (int i = 0; i < this.GetSubviewList().Count; ++i)
      {
        UiView subview = this.GetSubviewList()[i];
        if (subview is PlayfieldLayer && !wanted.Contains(((PlayfieldLayer) subview).Model))
        {
          subview.RemoveFromSuperview();
          ((CCNode) subview).Dispose();
          // Removing a subview shifts the later ones down, so the index steps back to avoid
          // skipping one.
          --i;
        }
      }
      foreach (Room2 model in present)
        wanted.Remove(model);
      foreach (Room2 model in wanted)
      {
        if (model != null)
          this.AddViewFor(model);
      }
      this.SetAnimating(false);
      if (ResourceCache.CheckWriteAccess())
      {
        ResourceCache.SaveCacheFile();
        ResourceCache.DeleteTimestampFile();
      }
    }

    /// <summary>
    /// Linear search over subviews by model identity; returns null when no layer shows room.
    /// </summary>
    public PlayfieldLayer FindViewFor(Room2 room)
    {
      foreach (UiView subview in this.GetSubviewList())
      {
        if (subview is PlayfieldLayer && ((PlayfieldLayer) subview).Model == room)
          return (PlayfieldLayer) subview;
      }
      return (PlayfieldLayer) null;
    }

    public PlayfieldLayer GetLayerForRoom(Room2 room) => this.FindViewFor(room);

    public void AddViewFor(Room2 room)
    {
      // The rectangle is centred on the room's scaled size; for example, width 1024 at scale 1.5
      // moves x right by (1536 - 1024) / 2 = 256.
      CGRect rect = CGRect.Make((float) (1024 * room.GetLightLevel() + (room.GetWidth() * room.GetScale() - room.GetWidth()) / 2.0), (float) (-768 * room.GetIndex() + (room.GetHeight() * room.GetScale() - room.GetHeight()) / 2.0), room.GetWidth(), room.GetHeight());
      PlayfieldLayer child = new PlayfieldLayer(rect);
      child.SetScaleXValue((float) room.GetScale());
      child.IsPaused = false;
      child.SetModel(room);
      this.AddSubview(child);
    }

    /// <summary>
    /// Raises volume by 0.02 per tick, about 50 ticks from silence to full, then unschedules
    /// itself.
    /// </summary>
    private void FadeInActiveItem(float dt)
    {
      if (this.activeItem == null)
        return;
      this.activeItem.SetVolume(this.activeItem.GetVolume() + 0.02f);
      if (this.activeItem.GetVolume() >= 1f)
        base.Unschedule(new Action<float>(this.FadeInActiveItem));
    }

    /// <summary>
    /// Lowers each retired player by 0.02 per tick and stops and releases it at zero. Finished
    /// players are gathered in a separate set because the HashSet cannot change while it is
    /// enumerated. The method unschedules itself when none remain.
    /// </summary>
    public void UpdateItems(float dt)
    {
      HashSet<SoundPlayer> finishedItems = new HashSet<SoundPlayer>();
      foreach (SoundPlayer item in this.liveItems)
      {
        item.SetVolume(item.GetVolume() - 0.02f);
        if (item.GetVolume() <= 0.0f)
        {
          item.Stop();
          item.Release();
          finishedItems.Add(item);
        }
      }
      this.liveItems.ExceptWith((IEnumerable<SoundPlayer>) finishedItems);
      if (this.liveItems.Count == 0)
        base.Unschedule(new Action<float>(this.UpdateItems));
    }

    public SoundPlayer GetItem(string key) => this.GetOrCreateItem(key, false);

    /// <summary>
    /// Saves the current key's position and time before anything else, so it is saved even when the
    /// same key is asked for again. The player for that key is then returned.
    /// </summary>
    public SoundPlayer GetOrCreateItem(string key, bool resume)
    {
      if (this.activeKey != null)
      {
        // activeKey and activeItem are set and cleared together, so the player exists here.
        this.progressByKey[this.activeKey] = this.activeItem.GetCurrentTime();
        this.lastUsedByKey[this.activeKey] = DateTime.Now;
      }
      if (this.activeItem != null && ExtensionMethods.MyExtensions.IsEqualToString(key, this.activeKey))
        return this.activeItem;
      if (this.activeItem != null)
      {
        // The replaced player is not stopped at once; UpdateItems fades it out.
        this.liveItems.Add(this.activeItem);
        base.Schedule(new Action<float>(this.UpdateItems), 0.0f);
      }
      // A null key is stored as an empty string, while Load still receives the original key.
      this.activeKey = key != null ? key : "";
      this.activeItem = new SoundPlayer();
      this.activeItem.Load(key);
      this.activeItem.SetPlaybackRate(-1f);
      this.activeItem.Play();
      // With resume, OnItemReady seeks the new player to where the key would have reached and
      // fades it in from silence.
      if (resume)
        this.activeItem.SetReadyListener(new Action<SoundPlayer>(this.OnItemReady));
      return this.activeItem;
    }

    /// <summary>
    /// Resume position is the saved position plus the time away, wrapped by the duration; for
    /// example, 30 s saved, 100 s away and a 120 s track give 130 % 120 = 10.
    /// </summary>
    private void OnItemReady(SoundPlayer item)
    {
      if (this.activeKey == null)
        return;
      float v = 0.0f;
      DateTime lastUsed = DateTime.Now;
      this.progressByKey.TryGetValue(this.activeKey, out v);
      if (!this.lastUsedByKey.TryGetValue(this.activeKey, out lastUsed))
        lastUsed = DateTime.Now;
      TimeSpan timeSpan = DateTime.Now.Subtract(lastUsed);
      if (item.GetDuration() > 0.0f)
      {
        v = (float) (v + timeSpan.TotalSeconds) % item.GetDuration();
        item.SetCurrentTime(v);
      }
      this.activeItem.SetVolume(0.0f);
      base.Schedule(new Action<float>(this.FadeInActiveItem), 0.0f);
    }

    /// <summary>
    /// Stops and releases the active player at once, with no fade, and forgets its key; the saved
    /// progress entries are kept.
    /// </summary>
    public void ResetActive()
    {
      if (this.activeItem == null)
        return;
      this.activeItem.Stop();
      this.activeItem.Release();
      this.activeItem = (SoundPlayer) null;
      this.activeKey = (string) null;
    }
  }
}
