/*
 * Builds and runs a CocosSharp title screen: a scaled scene layer that holds a background, a play
 * button, a long-press button with a draining progress bar, a spinner, a version label, an
 * optional alert button, a downloaded banner and a menu view drawn above everything else. Two
 * flags order the transitions. isInteractive is true while the title screen shows and false while
 * the menu view is up, and isAnimating blocks any new transition until an animation's finish
 * callback clears it. SetPlaying moves from the title screen to the menu view and hides the other
 * subviews, and SetBusy moves back, shows them again and re-enables the buttons. The constructor
 * lays out the scene, and BuildMainUi (run through ViewDidLoad) must come before ShowSpinner,
 * HideMenu, SetPlaying or SetBusy, because it creates the spinner, the parent button and the
 * progress bar that they use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using Android.Content;
using Android.Net.Wifi;
using App.DragInteraction;
using App.Main;
using CocosSharp;
using GameObjects;
using Localization;
using Nodes;
using BriroVia;
using Randomness;
using Sprites2;
using TouchInput;

namespace GameScreens
{
    /// <summary>
    /// Owns every node of the title screen and switches between two states: the title screen shown
    /// (interactive) and the menu view shown (not interactive).
    /// </summary>
    internal class MainScreen
    {
        private SequenceSprite headerSprite;
        private SequenceSprite footerSprite;
        private UiView itemsContainer;
        private TouchSprite playButton;
        private SequenceSprite background;
        private SequenceSprite spinner;
        private UiView contentView;
        private SequenceSprite overlaySprite;
        private SequenceSprite titleSprite;
        private UiView sceneLayer;
        private TouchSprite parentButton;
        /// <summary>
        /// True until ClearSubviews first runs past its guards, so its one-time setup happens once.
        /// </summary>
        private bool firstLaunch;
        private UiView dimView;
        /// <summary>
        /// Set when the parent button is pressed and cleared on release; while it has a value,
        /// UpdatePressBar drains the progress bar.
        /// </summary>
        private DateTime? pressStartTime;
        private ParticleEmitter leftEmitter;
        private ParticleEmitter rightEmitter;
        private UiView progressBar;
        private GameLayer panel;
        private UiView menuView;
        /// <summary>
        /// True while the title screen is shown; SetPlaying only runs when it is true and SetBusy
        /// only when it is false.
        /// </summary>
        private bool isInteractive;
        /// <summary>
        /// Set while an animated transition runs and cleared by its finish callback; both
        /// transition methods return early while it is set.
        /// </summary>
        private bool isAnimating;

        public GameLayer GetPanel()
        {
            return panel;
        }

        public void SetPanel(GameLayer value)
        {
            panel = value;
        }

        public UiView GetMenuView()
        {
            return menuView;
        }

        private void SetMenuView(UiView value)
        {
            menuView = value;
        }

        public bool GetIsInteractive()
        {
            return isInteractive;
        }

        private void SetIsInteractive(bool value)
        {
            isInteractive = value;
        }

        public bool GetIsAnimating()
        {
            return isAnimating;
        }

        private void SetIsAnimating(bool value)
        {
            isAnimating = value;
        }

        public MainScreen()
        {
            InitializeLayout();
            SetIsInteractive(true);
            firstLaunch = true;
        }

        /// <summary>
        /// Sizes the scene layer to a 1024x768 design and adds the background, the play button and
        /// the menu view. Worked numbers: the design and screen sizes are both 1024x768, so no swap
        /// happens, both scales stay 1, width becomes 1024 / (768 / 768) = 1024 and height becomes
        /// 1024 / 1024 * 768 = 768, which gives a 1024x768 layer at scale 1.
        /// </summary>
        private void InitializeLayout()
        {
            CCSize designSize = new CCSize(1024f, 768f);
            float width = designSize.Width;
            float height = designSize.Height;
            // Forces landscape: the larger side always becomes the width.
            if (width < height)
            {
                width = height;
                height = designSize.Width;
            }
            float scaleX = 1f;
            float scaleY = 1f;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8546) + width.ToString() + ResourceStrings.DecryptResourceString(8554) + height.ToString());
            CCSize screenSize = new CCSize(1024f, 768f);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8564) + screenSize.Width.ToString() + ResourceStrings.DecryptResourceString(8554) + screenSize.Height.ToString());
            // The width ratio goes into scaleY and the height ratio into scaleX; the layer size
            // below is divided by these same values, and they become the layer's node scale.
            if (screenSize.Width != width)
            {
                scaleY = screenSize.Width / width;
            }
            if (screenSize.Height != height)
            {
                scaleX = screenSize.Height / height;
            }
            float originalHeight = height;
            float originalWidth = width;
            // Normalises the height to 768 and keeps the aspect ratio, then undoes the scale so
            // that the scaled layer still covers the screen.
            width /= height / 768f;
            height = width / originalWidth * originalHeight;
            width /= scaleX;
            height /= scaleY;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8582) + scaleX.ToString() + ResourceStrings.DecryptResourceString(8600) + scaleY.ToString());
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8620) + width.ToString() + ResourceStrings.DecryptResourceString(8554) + height.ToString());

            sceneLayer = new UiView(new CGRect(0f, 0f, width, height));
            ((CCNode)sceneLayer).ScaleX = scaleX;
            ((CCNode)sceneLayer).ScaleY = scaleY;

            background = new SequenceSprite(SpriteCache.Create(ResourceStrings.DecryptResourceString(8640)));
            sceneLayer.AddSubview(background);
            // Centres the background, at (512, 384) for a 1024x768 layer, and stretches it to the
            // layer width, but never shrinks it below its natural width.
            background.ApplyPosition(new CCPoint(width / 2f, height / 2f));
            background.SetScaleXValue(width / background.GetContentRect().size.Width);
            if (background.GetScaleXValue() < 1f)
            {
                background.SetScaleXValue(1f);
            }

            SetMenuView(new UiView(new CGRect(0f, 0f, 1024f, 768f)));
            playButton = new TouchSprite();
            SpriteCache playImage = SpriteCache.Create(ResourceStrings.DecryptResourceString(8678));
            playButton.ConfigureSprite(playImage, AlignmentMode.Normal);
            sceneLayer.AddSubview(playButton);
            // A tap on the play button calls DisablePlaying, which takes the animated path of
            // SetPlaying.
            playButton.AddHandler(new Action(DisablePlaying), ButtonEventType.TouchUpInside);
            playButton.SetFrameRect(new CGRect(0f, 0f, playImage.GetSize().Width, playImage.GetSize().Height));
            // Puts the play button 200 units in from the right and top edges, at (824, 568) for a
            // 1024x768 layer.
            playButton.ApplyPosition(new CCPoint(width - 200f, height - 200f));
            // The menu view is added after the play button, and its ZOrder of 1000 keeps it drawn
            // above later siblings.
            sceneLayer.AddSubview(GetMenuView());
            GetMenuView().attachment.ZOrder = 1000;
        }

        public UiView GetSceneLayer()
        {
            return sceneLayer;
        }

        /// <summary>The view of the house, which takes touches while the game is played.</summary>
        public UiView GetView() => GetMenuView();

        // The older version's names for the title screen (its StartViewController), which its classes call.
        /// <summary>Whether the title screen is built, so that the first frame may be drawn.</summary>
        public static bool ReadyToStart { get; private set; }

        /// <summary>Whether the title screen is up (the game behind it is paused).</summary>
        public bool Paused => GetIsInteractive();

        /// <summary>
        /// Forwards to the panel accessors, which BuildMainUi's handlers use to resume or start
        /// loading the game.
        /// </summary>
        public GameLayer Dhcontroller { get => GetPanel(); set => SetPanel(value); }

        public UiView View => GetSceneLayer();

        public UiView Appview => GetMenuView();

        /// <summary>
        /// Builds the title screen, then raises ReadyToStart so that drawing may begin.
        /// </summary>
        public void ViewDidLoad()
        {
            BuildMainUi();
            ReadyToStart = true;
        }

        public void DoAnimations() => ClearSubviews();

        public void PauseImmediately() => ShowWaiting();

        public void Loading() => ShowSpinner();

        public void DoneLoading() => HideMenu();

        /// <summary>
        /// Disposing the scene layer also tears down every node that was added to it.
        /// </summary>
        public void Dispose() => GetSceneLayer().Dispose();

        /// <summary>
        /// Hides both buttons, shows the spinner and spins it forever. A -90 degree turn every 0.5
        /// s gives one full counter-clockwise turn every 2 s. HideMenu reverses this.
        /// </summary>
        public void ShowSpinner()
        {
            parentButton.SetHidden(true);
            playButton.SetHidden(true);
            spinner.SetOpacityValue(1f);
            playButton.SetOpacityValue(0f);
            parentButton.SetOpacityValue(0f);
            CCRotateBy rotate = new CCRotateBy(0.5f, -90f);
            CCRepeatForever repeat = new CCRepeatForever(rotate);
            ((CCNode)spinner).RunAction(repeat);
        }

        public void HideMenu()
        {
            parentButton.SetHidden(false);
            playButton.SetHidden(false);
            // The step callback fades the buttons back in and the spinner out, and the finish
            // callback stops the spinner's endless rotation.
            UiView.AnimateInternal(1d, 0.25, AnimationOptions.EaseType.CurveEaseInOut, new Action(OnHideMenuStep), new Action<bool>(OnHideMenuFinished));
        }

        /// <summary>
        /// Passes true, which makes SetPlaying switch to the menu view at once, with no animation.
        /// </summary>
        public void EnablePlaying()
        {
            SetPlaying(true);
        }

        /// <summary>
        /// Passes false, which makes SetPlaying animate the switch.
        /// </summary>
        public void DisablePlaying()
        {
            SetPlaying(false);
        }

        /// <summary>
        /// Always true, so every tablet branch below is taken and the wide and phone branches never
        /// run.
        /// </summary>
        private bool IsTabletLayout()
        {
            return true;
        }

        private bool IsWideLayout()
        {
            return false;
        }

        /// <summary>
        /// Switches from the title screen to the menu view. It does nothing while a transition is
        /// animating or when the menu view is already up. Before either path it disables both title
        /// buttons and freezes any particle emitters, so that no second tap can start another
        /// switch.
        /// </summary>
        private void SetPlaying(bool immediate)
        {
            if (GetIsAnimating())
            {
                return;
            }
            if (!GetIsInteractive())
            {
                return;
            }
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8714));
            MainActivity.ApplyImmersiveMode(ResourceCache.CurrentActivity);
            playButton.WriteUserInteractionEnabled(false);
            parentButton.WriteUserInteractionEnabled(false);
            leftEmitter?.Freeze();
            rightEmitter?.Freeze();
            // The immediate path applies the end state of OnPlayStep and OnPlayFinished in one go
            // and never sets isAnimating; unlike OnPlayStep, it leaves overlaySprite as it is.
            if (immediate)
            {
                if (IsTabletLayout())
                {
                    // Centres the menu view in its parent, at (512, 384) in a 1024x768 scene
                    // layer.
                    GetMenuView().ApplyPosition(new CCPoint(GetMenuView().FindSuperview().GetContentRect().size.Width / 2f, GetMenuView().FindSuperview().GetContentRect().size.Height / 2f));
                }
                else if (IsWideLayout())
                {
                    GetMenuView().ApplyPosition(new CCPoint(280f, 160f));
                    dimView.SetOpacityValue(1f);
                    dimView.SetUserInteractionEnabled(true);
                }
                else
                {
                    GetMenuView().ApplyPosition(new CCPoint(240f, 160f));
                }
                GetMenuView().SetOpacityValue(1f);
                GetMenuView().ResetTransform();
                // Hides every sibling of the menu view, the background included, so that only the
                // menu view is drawn and takes touches.
                foreach (UiView view in GetSceneLayer().GetSubviewList())
                {
                    if (view != GetMenuView())
                    {
                        view.SetHidden(true);
                    }
                }
                ((CCNode)background).Visible = false;
                GetMenuView().SetUserInteractionEnabled(true);
                SetIsInteractive(false);
                return;
            }
            // isInteractive is cleared before the animation starts, so a repeat call made during
            // the animation is turned away by both guards.
            SetIsAnimating(true);
            SetIsInteractive(false);
            UiView.AnimateInternal(1d, 0d, AnimationOptions.EaseType.CurveEaseInOut, new Action(OnPlayStep), new Action<bool>(OnPlayFinished));
        }

        public void ShowWaiting()
        {
            SetBusy(true);
        }

        public void HideWaiting()
        {
            SetBusy(false);
        }

        /// <summary>
        /// Switches from the menu view back to the title screen. It does nothing while a transition
        /// animates or when the title screen is already shown. It first applies the current
        /// handler's moves to its view set.
        /// </summary>
        public void SetBusy(bool immediate)
        {
            if (GetIsAnimating())
            {
                return;
            }
            if (GetIsInteractive())
            {
                return;
            }
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8758));
            ResourceCache.GetCurrentHandler().ApplyMoves(ResourceCache.GetCurrentHandler().GetViewSet());
            RefreshCounters();
            // With a default count of zero the switch is always immediate, whatever the caller
            // asked for.
            if (ResourceCache.GetDefaultCount() == 0)
            {
                immediate = true;
            }
            SetIsInteractive(true);
            leftEmitter?.Resume();
            rightEmitter?.Resume();
            // Shows every sibling again except the menu view and titleSprite; the background comes
            // back with them, and the menu view stops taking touches.
            foreach (UiView view in GetSceneLayer().GetSubviewList())
            {
                if (view != GetMenuView() && view != titleSprite)
                {
                    view.SetHidden(false);
                }
            }
            ((CCNode)background).Visible = true;
            GetMenuView().SetUserInteractionEnabled(false);
            if (immediate)
            {
                // The immediate path applies the end state of OnBusyStep: the menu view moves to
                // (765, 236), turns transparent, tilts 3 degrees and shrinks to half scale. The
                // buttons are re-enabled here, whereas the animated path waits for OnBusyFinished.
                if (IsTabletLayout())
                {
                    GetMenuView().ApplyPosition(new CCPoint(765f, 236f));
                }
                else
                {
                    GetMenuView().ApplyPosition(new CCPoint(358.125f, 110.625f));
                    GetMenuView().SetContentRect(new CGRect(0f, 0f, 480f, 320f));
                    dimView.SetOpacityValue(0f);
                    dimView.SetUserInteractionEnabled(false);
                }
                GetMenuView().SetOpacityValue(0f);
                if (overlaySprite != null)
                {
                    overlaySprite.SetOpacityValue(1f);
                }
                GetMenuView().SetRotationValue(3f);
                GetMenuView().SetScaleXValue(0.5f);
                playButton.WriteUserInteractionEnabled(true);
                parentButton.WriteUserInteractionEnabled(true);
                return;
            }
            SetIsAnimating(true);
            // The ease options allow touches during the animation, yet the title buttons stay
            // disabled until OnBusyFinished turns them back on.
            UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.CurveEaseOut | AnimationOptions.EaseType.AllowUserInteraction, new Action(OnBusyStep), new Action<bool>(OnBusyFinished));
        }

        public void RefreshCounters()
        {
        }

        /// <summary>
        /// One-time setup of the title screen, called from BuildMainUi and DoAnimations. It does
        /// nothing while the default count is zero; because that return leaves firstLaunch true, a
        /// later call can still run the setup. Once it has run, firstLaunch is false and later
        /// calls return at once.
        /// </summary>
        public void ClearSubviews()
        {
            if (ResourceCache.GetDefaultCount() == 0)
            {
                return;
            }
            if (!firstLaunch)
            {
                return;
            }
            if (itemsContainer != null)
            {
                foreach (UiView view in itemsContainer.GetSubviewList())
                {
                    view.RemoveFromSuperview();
                }
            }
            RefreshCounters();
            playButton.ResetTransform();
            // Starts an endless animation that pulses the play button between its reset scale and
            // 1.03, reversing each cycle and leaving touches enabled.
            UiView.AnimateInternal(0.9, 2d, AnimationOptions.EaseType.AllowUserInteraction | AnimationOptions.EaseType.Repeat | AnimationOptions.EaseType.Autoreverse, new Action(PulsePlayButton), null);
            // Only footerSprite is checked; headerSprite is moved together with it, so the two
            // must be set together.
            if (footerSprite != null)
            {
                footerSprite.ApplyPosition(new CCPoint(footerSprite.GetPositionValue().X, footerSprite.GetPositionValue().Y + 40f));
                headerSprite.ApplyPosition(new CCPoint(headerSprite.GetPositionValue().X, headerSprite.GetPositionValue().Y + 40f));
            }
            firstLaunch = false;
        }

        /// <summary>
        /// Adds the nodes of the title screen that InitializeLayout does not create, then stacks
        /// and positions them. It must run once, after the constructor and before any transition
        /// method.
        /// </summary>
        public void BuildMainUi()
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8826));
            parentButton = new TouchSprite();
            GetSceneLayer().AddSubview(parentButton);
            // A 160x40 frame with a 150x30 bar inset by 5 units. The bar is resized 60 times a
            // second by UpdatePressBar and shows how long the parent button has been held.
            UiView progressFrame = new UiView(new CGRect(550f, 550f, 160f, 40f));
            progressFrame.SetBorderColor(Display2.Colors.White());
            GetSceneLayer().AddSubview(progressFrame);
            progressBar = new UiView(new CGRect(5f, 5f, 150f, 30f));
            progressBar.SetBorderColor(Display2.Colors.Orange());
            progressFrame.AddSubview(progressBar);
            ((CCNode)progressBar).Schedule(new Action<float>(UpdatePressBar), 0.016666668f);
            SpriteCache parentImage = SpriteCache.Create(ResourceStrings.DecryptResourceString(8892));
            parentButton.ConfigureSprite(parentImage, AlignmentMode.Normal);
            // Pins the parent button to the top-right corner of the scene layer: its x is the
            // layer width minus the image width.
            parentButton.SetFrameRect(new CGRect(GetSceneLayer().GetContentRect().size.Width - parentImage.GetSize().Width, 0f, parentImage.GetSize().Width, parentImage.GetSize().Height));
            // Press, release inside and release outside drive the hold timer: the press records
            // the start time, a release inside runs CheckIdleTimeout, and a release outside drops
            // the timer.
            parentButton.AddHandler(new Action(StartPress), ButtonEventType.TouchDown);
            parentButton.AddHandler(new Action(CheckIdleTimeout), ButtonEventType.TouchUpInside);
            parentButton.AddHandler(new Action(ClearPress), ButtonEventType.TouchUpOutside);

            string versionName = ((Context)ResourceCache.CurrentActivity).PackageManager.GetPackageInfo(ResourceStrings.DecryptResourceString(7114), 0).VersionName;
            int versionCode = ((Context)ResourceCache.CurrentActivity).PackageManager.GetPackageInfo(ResourceStrings.DecryptResourceString(7114), 0).VersionCode;
            // The package version code is read for the package named by the resource string; when
            // it falls outside the range from 1527105010 to 1527205011, the process is killed at
            // once.
            if (versionCode > 1527205011 || versionCode < 1527105010)
            {
                Process.GetCurrentProcess().Kill();
            }

            ScalingLabel versionLabel = new ScalingLabel(new CGRect(0f, 0f, 100f, 20f));
            GetSceneLayer().AddSubview(versionLabel);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8928));
            if (IsTabletLayout())
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(8972));
            }
            // The label is right-aligned and, on tablets, placed at (950, 750), near the top-right
            // of the 768-high layer; it shows the package version name.
            versionLabel.SetTextAlignment(CCTextAlignment.Right);
            if (IsTabletLayout())
            {
                versionLabel.ApplyPosition(new CCPoint(950f, 750f));
            }
            else if (IsWideLayout())
            {
                versionLabel.ApplyPosition(new CCPoint(1150f, 680f));
            }
            else
            {
                versionLabel.ApplyPosition(new CCPoint(950f, 680f));
            }
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9018));
            versionLabel.SetText(versionName);

            spinner = new SequenceSprite();
            SpriteCache spinnerImage = SpriteCache.Create(ResourceStrings.DecryptResourceString(9062));
            spinner.ApplyItem(spinnerImage);
            spinner.SetFrameRect(new CGRect(0f, 0f, spinnerImage.GetSize().Width, spinnerImage.GetSize().Height));
            GetSceneLayer().AddSubview(spinner);
            // Keeps the play button drawn above the spinner, which is later moved onto the same
            // spot.
            spinner.FindSuperview().BringSubviewToFront(playButton);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9088));

            TouchSprite alertButton = new TouchSprite();
            SpriteCache alertImage = SpriteCache.Create(ResourceStrings.DecryptResourceString(9122));
            alertButton.ConfigureSprite(alertImage, AlignmentMode.Normal);
            // The alert button is added to the scene only when the flags are not valid, but its
            // handler and frame are set either way.
            if (!ResourceCache.IsFlagsValid())
            {
                GetSceneLayer().AddSubview(alertButton);
            }
            alertButton.ApplyPosition(new CCPoint(220f, 60f));
            alertButton.AddHandler(new Action(GameLayer.ShowAlertDialog), ButtonEventType.TouchUpInside);
            // Runs as a fire-and-forget async call, so the banner may appear after this method has
            // returned, or never.
            LoadBanner();
            alertButton.SetFrameRect(new CGRect(200f, 30f, alertImage.GetSize().Width, alertImage.GetSize().Height));

            // The menu view starts transparent and is brought to the front with draw order 1000,
            // so that SetPlaying only has to fade it in.
            GetMenuView().SetOpacityValue(0f);
            GetSceneLayer().BringSubviewToFront(GetMenuView());
            GetMenuView().attachment.SetDrawOrder(1000);
            ClearSubviews();
            // Centres the 1024x768 scene layer on its parent.
            GetSceneLayer().ApplyPosition(new CCPoint(512f, 384f));
            spinner.SetOpacityValue(0f);
            playButton.SetOpacityValue(1f);
            // Creates dimView and moves the content into contentView only when the layout is not a
            // tablet; with IsTabletLayout always true, dimView stays null, and only non-tablet
            // branches use it.
            if (!IsTabletLayout())
            {
                dimView = new UiView(new CGRect(0f, 0f, 1500f, 768f));
                dimView.SetBorderColor(Display2.Colors.Black());
                dimView.SetOpacityValue(0f);
                dimView.SetUserInteractionEnabled(false);
                GetSceneLayer().AddSubview(dimView);
                parentButton.SetScaleXValue(1.5f);
                if (IsWideLayout())
                {
                    parentButton.ApplyPosition(new CCPoint(parentButton.GetPositionValue().X + 173f, parentButton.GetPositionValue().Y + 10f));
                    playButton.ApplyPosition(new CCPoint(playButton.GetPositionValue().X + 153f, playButton.GetPositionValue().Y - 10f));
                }
                contentView = new UiView(new CGRect(0f, 0f, IsWideLayout() ? 1211 : 1024, 768f));
                foreach (UiView view in new CCRawList<UiView>((IList<UiView>)GetSceneLayer().GetSubviewList(), false))
                {
                    if (view != GetMenuView() && view != titleSprite)
                    {
                        contentView.AddSubview(view);
                    }
                }
                GetSceneLayer().AddSubview(contentView);
                contentView.attachment.SetScaleVector(new CCPoint(1.067f, 1.09f));
                contentView.SetScaleXValue(0.46875f);
                titleSprite.SetScaleXValue(0.75f);
                titleSprite.ApplyPosition(new CCPoint(titleSprite.GetPositionValue().X, titleSprite.GetPositionValue().Y - 20f));
                GetSceneLayer().BringSubviewToFront(GetMenuView());
            }
            // The spinner sits exactly on the play button, and the progress frame sits to the left
            // of the parent button at the same height. For example, its x is the parent's x minus
            // 80 (half the frame's 160 width) minus half the parent's width.
            spinner.ApplyPosition(playButton.GetPositionValue());
            progressBar.GetSuperview().ApplyPosition(new CCPoint(parentButton.GetPositionValue().X - progressBar.GetSuperview().GetContentRect().Size.Width / 2f - parentButton.GetContentRect().Size.Width / 2f, parentButton.GetPositionValue().Y));
        }

        /// <summary>
        /// Downloads a banner image over Wi-Fi and fades it in at the top of the scene. The empty
        /// banner view is added first, so an early return leaves only an empty node. The address is
        /// a fixed string followed by the device info.
        /// </summary>
        private async void LoadBanner()
        {
            UiView bannerView = new UiView();
            GetSceneLayer().AddSubview(bannerView);
            WifiManager wifiManager = (WifiManager)((Context)ResourceCache.CurrentActivity).GetSystemService(ResourceStrings.DecryptResourceString(42702));
            if (!wifiManager.IsWifiEnabled)
            {
                return;
            }
            WebClient client = new WebClient();
            Uri bannerUri = new Uri(string.Concat(ResourceStrings.DecryptResourceString(42714), ResourceCache.GetDeviceInfo()));
            byte[] data = null;
            // Any download failure is swallowed and leaves data null, so the method simply returns
            // without a banner.
            try
            {
                data = await client.DownloadDataTaskAsync(bannerUri);
            }
            catch (Exception)
            {
            }
            if (data == null)
            {
                return;
            }
            CCTexture2D texture = new CCTexture2D(data, CCSurfaceFormat.Color, false);
            CCSprite bannerSprite = new CCSprite(texture, null, false);
            // The sprite is flipped vertically so that the decoded texture shows the right way up.
            bannerSprite.FlipY = true;
            bannerView.AddChildNode(bannerSprite);
            // The visible width is the parent's width divided by its scale. Offsetting by 512
            // lines the banner up with the left screen edge; for example, a visible width of 1024
            // gives left = -512 + 512 = 0.
            float screenWidth = GetSceneLayer().GetSuperview().GetContentRect().Size.Width / GetSceneLayer().GetSuperview().GetScaleXValue();
            float bannerHeight = bannerSprite.ContentSize.Height;
            float left = -screenWidth / 2f + 512f;
            // Places the banner flush with the top of its parent; the 66-unit drop applies only to
            // non-tablet layouts.
            float top = bannerView.FindSuperview().GetContentRect().size.Height - bannerHeight;
            int offset = IsTabletLayout() ? 0 : 66;
            bannerView.SetFrameRect(new CGRect(left, top - offset, bannerSprite.ContentSize.Width, bannerHeight));
            bannerView.SetOpacityValue(0f);
            UiView.Animate(0.5, () => bannerView.SetOpacityValue(1f));
            AppUtilities.InitializeLogging(string.Concat(ResourceStrings.DecryptResourceString(42816), bannerUri?.ToString()));
        }

        public void HandleTick()
        {
        }

        /// <summary>
        /// Handles a release inside the parent button. A release before the bar has drained to 1
        /// unit only drops the hold. From 150 units at 1.5 per tick, a full drain takes about 100
        /// ticks, roughly 1.7 s at 60 Hz.
        /// </summary>
        public void CheckIdleTimeout()
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9180));
            ResourceCache.GetCurrentHandler().IsEditable = true;
            if (progressBar.GetFrameRect().Size.Width > 1f)
            {
                ClearPress();
                return;
            }
            progressBar.GetSuperview().SetOpacityValue(0f);
            DateTime now = DateTime.Now;
            // Relies on StartPress having set the start time at touch-down.
            TimeSpan held = now.Subtract(pressStartTime.Value);
            // A hold of more than 10 s starts loading. A shorter hold that still drained the bar
            // disables both buttons and resumes the game through the panel.
            if (held.TotalSeconds > 10d)
            {
                StartLoading();
                ClearPress();
                return;
            }
            ClearPress();
            parentButton.WriteUserInteractionEnabled(false);
            playButton.WriteUserInteractionEnabled(false);
            HandleTick();
            GetPanel().ResumeGame();
        }

        private void StartPress()
        {
            pressStartTime = DateTime.Now;
        }

        private void ClearPress()
        {
            pressStartTime = null;
        }

        /// <summary>
        /// Runs 60 times a second. While the button is held, the frame fades in by 0.1 per tick and
        /// the bar shrinks by 1.5 per tick down to 1, at which point the frame turns red and the
        /// bar hides. Otherwise, the frame fades out by 0.02 per tick and the bar grows by 10 per
        /// tick back to 150.
        /// </summary>
        private void UpdatePressBar(float deltaTime)
        {
            float width = progressBar.GetFrameRect().Size.Width;
            if (pressStartTime.HasValue)
            {
                progressBar.GetSuperview().SetOpacityValue(Math.Min(1f, progressBar.GetSuperview().GetOpacityValue() + 0.1f));
                width -= 1.5f;
                if (width < 1f)
                {
                    width = 1f;
                    progressBar.GetSuperview().SetBorderColor(Display2.Colors.Red());
                    progressBar.SetHidden(true);
                }
            }
            else
            {
                progressBar.GetSuperview().SetOpacityValue(Math.Max(0f, progressBar.GetSuperview().GetOpacityValue() - 0.02f));
                width += 10f;
                if (width > 150f)
                {
                    width = 150f;
                }
                progressBar.GetSuperview().SetBorderColor(Display2.Colors.White());
                progressBar.SetHidden(false);
            }
            // Only the bar's width changes; its origin and height are kept from the current frame.
            progressBar.SetFrameRect(new CGRect(progressBar.GetFrameRect().origin.X, progressBar.GetFrameRect().origin.Y, width, progressBar.GetFrameRect().Size.Height));
        }

        /// <summary>
        /// Disables both buttons, saves a boolean setting as true and asks the panel to begin
        /// loading.
        /// </summary>
        private void StartLoading()
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9220));
            parentButton.WriteUserInteractionEnabled(false);
            playButton.WriteUserInteractionEnabled(false);
            HandleTick();
            AppUtilities.SetBoolSetting(ResourceStrings.DecryptResourceString(9244), true);
            GetPanel().BeginLoad(false);
        }

        private void OnHideMenuStep()
        {
            spinner.SetOpacityValue(0f);
            playButton.SetOpacityValue(1f);
            parentButton.SetOpacityValue(1f);
        }

        /// <summary>
        /// Stops the endless rotation that ShowSpinner started on the spinner.
        /// </summary>
        private void OnHideMenuFinished(bool finished)
        {
            ((CCNode)spinner).StopAllActions();
        }

        /// <summary>
        /// End values of the animated switch to the menu view: the menu view is centred, made
        /// opaque and given its normal transform, and any overlay sprite is hidden.
        /// </summary>
        private void OnPlayStep()
        {
            if (IsTabletLayout())
            {
                GetMenuView().ApplyPosition(new CCPoint(GetMenuView().FindSuperview().GetContentRect().size.Width / 2f, GetMenuView().FindSuperview().GetContentRect().size.Height / 2f));
            }
            else if (IsWideLayout())
            {
                GetMenuView().ApplyPosition(new CCPoint(280f, 160f));
                dimView.SetOpacityValue(1f);
                dimView.SetUserInteractionEnabled(true);
            }
            else
            {
                GetMenuView().ApplyPosition(new CCPoint(240f, 160f));
            }
            GetMenuView().SetOpacityValue(1f);
            if (overlaySprite != null)
            {
                overlaySprite.SetOpacityValue(0f);
            }
            GetMenuView().ResetTransform();
        }

        /// <summary>
        /// Hides everything but the menu view once the animation has ended, hands touches to the
        /// menu view and lets new transitions through.
        /// </summary>
        private void OnPlayFinished(bool finished)
        {
            foreach (UiView view in GetSceneLayer().GetSubviewList())
            {
                if (view != GetMenuView())
                {
                    view.SetHidden(true);
                }
            }
            ((CCNode)background).Visible = false;
            GetMenuView().SetUserInteractionEnabled(true);
            SetIsAnimating(false);
        }

        /// <summary>
        /// End values of the animated switch back to the title screen; they match the immediate
        /// path of SetBusy.
        /// </summary>
        private void OnBusyStep()
        {
            if (IsTabletLayout())
            {
                GetMenuView().ApplyPosition(new CCPoint(765f, 236f));
            }
            else
            {
                GetMenuView().ApplyPosition(new CCPoint(358.125f, 110.625f));
                GetMenuView().SetContentRect(new CGRect(0f, 0f, 480f, 320f));
                dimView.SetOpacityValue(0f);
                dimView.SetUserInteractionEnabled(false);
            }
            GetMenuView().SetOpacityValue(0f);
            if (overlaySprite != null)
            {
                overlaySprite.SetOpacityValue(1f);
            }
            GetMenuView().SetScaleXValue(0.5f);
            GetMenuView().SetRotationValue(3f);
        }

        /// <summary>
        /// Re-enables the title buttons that SetPlaying turned off, then lets new transitions
        /// through.
        /// </summary>
        private void OnBusyFinished(bool finished)
        {
            playButton.WriteUserInteractionEnabled(true);
            parentButton.WriteUserInteractionEnabled(true);
            SetIsAnimating(false);
        }

        /// <summary>
        /// The target of the repeating, reversing pulse animation started in ClearSubviews.
        /// </summary>
        private void PulsePlayButton()
        {
            playButton.SetScaleXValue(1.03f);
        }
    }
}
