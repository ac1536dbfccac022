/*
 * Drives the CocosSharp application life cycle for the game on Android. The first launch builds
 * the stage scene, the shared view controller and its start screen, then reloads and starts the
 * app, applying any room coordinates passed in the launch intent. Entering the background pauses,
 * interrupts and saves. Becoming active again first asks the first unreadable companion app to set
 * up its data provider. If none is asked, it either waits for a pending house save or reloads when
 * another app was used last, and then starts again.
 */
using CocosSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using BriroVia;
using Android.OS;
using System.Threading;
using Plugin.CurrentActivity;

using System.Security;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using Android.Content.PM;

using Microsoft.AppCenter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Utils = Randomness.AppUtilities;
using DHHouse = GameData.ResourceCache;
using DHView = Nodes.UiView;
using DollHouseViewController = App.DragInteraction.GameLayer;
using StartViewController = GameScreens.MainScreen;
using Animator = App.Animation.AnimationQueue;

namespace BriroVia
{
    internal class BriroViaAppDelegate : CCApplicationDelegate
    {
        /// <summary>
        /// Set while a companion app's setup-provider activity is running, and cleared by
        /// ProviderFinished.
        /// </summary>
        private static bool ProviderLock;
        /// <summary>
        /// Companion URIs already chosen for a setup request. A URI listed here is skipped on later
        /// activations, so none is asked twice by this delegate.
        /// </summary>
        List<string> appstried = new List<string>();

        private bool interrupted;

        private bool launchedWithURL;
        private bool initialised;

        private void Initialise(CCApplication application, CCWindow mainWindow)
        {
            // A second call returns at once, so the scene and controller are built only once per
            // delegate.
            if (initialised)
            {
                return;
            }
            Utils.Log("Creating App Delegate");
            del = this;
            initialised = true;

            application.PreferMultiSampling = false;

            application.ContentRootDirectory = "Content";
            application.ContentSearchPaths.Add("fonts");

            CCContentManager.SharedContentManager.SearchPaths.Add("Objects");
            CCContentManager.SharedContentManager.SearchPaths.Add("audio");
            CCContentManager.SharedContentManager.SearchPaths.Add("Store");

            CCTexture2D.OptimizeForPremultipliedAlpha = false;

            CCSize frameSizeInPixels = mainWindow.WindowSizeInPixels;
            // ExactFit with the window's own pixel size makes design resolution equal device
            // resolution, so this policy adds no stretching.
            CCScene.SetDefaultDesignResolution(frameSizeInPixels.Width, frameSizeInPixels.Height, CCSceneResolutionPolicy.ExactFit);

            DHHouse.SharedDHHouse().ResetDefaultFamily();
            CCScene scene = StageLayer.GameScene(mainWindow);

            mainWindow.RunWithScene(scene);
            // When a controller already exists at this point, the shared animator is resumed and
            // memory is collected before that controller is replaced.
            if (DHHouse.Controller != null)
            {
                Animator.SharedAnimator.Resume();
                System.GC.Collect();
            }
            DHHouse.Controller = new DollHouseViewController();
            viewController = DHHouse.Controller;
            viewController.LoadView();
            DHView view = viewController.View();
            StartViewController sv = new StartViewController();
            sv.Dhcontroller = viewController;

            // The layer is the scene's first child and the root view is the layer's first child,
            // in the order GameScene adds them.
            DHView mainView = (DHView)scene.Children[0].Children[0];

            mainView.AddSubview(sv.View);
            viewController.StartViewController = sv;
            sv.ViewDidLoad();
            sv.Appview.AddSubview(view);

            // The app view starts as a 1024x768 view scaled to 0.3659, rotated 3.6 degrees and
            // centred at (765, 236). It is fully transparent and ignores touches.
            sv.Appview.Center = new CCPoint(765.0f, 236.0f);
            sv.Appview.Bounds = new CGRect(0, 0, 1024, 768);
            float ScaleFactor = 0.3659f;
            sv.Appview.Scale = ScaleFactor;
            sv.Appview.Rotation = 3.6f;

            sv.Appview.Alpha = 0.0f;
            sv.Appview.UserInteractionEnabled = false;

            // The centre is half the root view's bounds divided by its scale, which puts the start
            // view in the middle of the root view's own coordinates.
            sv.View.Center = new CCPoint(mainView.Bounds.size.Width / mainView.Scale / 2f, mainView.Bounds.size.Height / mainView.Scale / 2f);

            Utils.SetBoolPref("show_update_warning", true);
            Utils.SetBoolPref("show_notices", true);

            // When the stores app is present, storesinstalled is set and reset_items is cleared.
            // Otherwise reset_items is set to true.
            if (DHHouse.AppPresentSynced("mybriroviastores", true))
            {
                Utils.SetBoolPref("storesinstalled", true);
                Utils.SetBoolPref("reset_items", false);
            }
            else
            {
                Utils.SetBoolPref("reset_items", true);
            }
        }

        public override void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
        {
            Utils.Log("ApplicationDidFinishLaunching");
            // Read before Initialise sets initialised, so it is true only on this delegate's first
            // launch. A repeat launch skips the reload and StartApp but still registers with the
            // server.
            bool wasParentProcess = !initialised;
            DHView.Application = application;
            Initialise(application, mainWindow);
            if (wasParentProcess)
            {
                DHHouse.Controller.Reload(false);
                StartApp();
            }
            DHHouse.RegisterAppWithServer();
            
        }

        private void StartApp()
        {
            string launchdata = getLaunchData();
            Utils.Log("launchdata = " + launchdata);
            launchedWithURL = false;
            if (launchdata != null)
            {
                Utils.Log("really here");
                // Expects room/left/up with an optional offset: room/3/5/120 stores roomleft 3,
                // roomup 5 and roomoffset 120. Two more parts must follow room, and each must
                // parse as an integer or Convert throws.
                string[] bits = launchdata.Split('/');
                Utils.Log("bits = " + bits.ToString());
                if ((bits.Length > 0) && (bits[0].Equals("room")))
                {
                    Utils.SetIntPref("roomleft", Convert.ToInt32(bits[1]));
                    Utils.SetIntPref("roomup", Convert.ToInt32(bits[2]));
                    if (bits.Length > 3)
                    {
                        Utils.SetIntPref("roomoffset", Convert.ToInt32(bits[3]));
                    }
                    launchedWithURL = true;
                    viewController.NoTitleScreen = true;
                }
                // The extra is removed even when it is not a room link, so a later StartApp from a
                // return to the foreground does not apply it again.
                DHHouse.Activity.Intent.RemoveExtra("launchData");
            }

            StartViewController start = viewController.StartViewController;
            if (start != null)
            {
                start.DoAnimations();
                // The flag is cleared once the animations have started, so it only lasts for this
                // call.
                if (launchedWithURL)
                {
                    launchedWithURL = false;
                }
            }
        }

        public override void ApplicationDidEnterBackground(CCApplication application)
        {
            // Use this method to release shared resources, save user data, invalidate timers and store the application state.
            Utils.Log("ApplicationDidEnterBackground");
            // Nothing has been built yet, so there is nothing to pause or save.
            if (viewController == null)
            {
                return;
            }
            // The start screen is paused and the controller interrupted before the game is saved.
            // The application itself is paused last.
            viewController.StartViewController.PauseImmediately();
            viewController.BeginInterruption();
            viewController.TurnOffForceReset();

            DHHouse.SaveGame();
            Utils.CancelDialog();

            Utils.Log("finished will resign");
            application.Paused = true;
        }

        public override void ApplicationWillEnterForeground(CCApplication application)
        {
            Utils.Log("ApplicationWillEnterForeground");
            // Called as part of the transistion from background to active state.
            // Here you can undo many of the changes made on entering the background.
            application.Paused = false;
            // Unpauses first, then runs the same activation path that reconnects providers and
            // restarts the app.
            ApplicationDidBecomeActive();

        }
        private string getLaunchData()
        {
            Utils.Log("get launch data");
            Intent intent = DHHouse.Activity.Intent;
            // A task reopened from the recent-apps list still carries its original intent, so
            // launch data is ignored in that case.
            if ((intent.Flags & ActivityFlags.LaunchedFromHistory) == ActivityFlags.LaunchedFromHistory)
            {
                Utils.Log("LaunchedFromHistory");

                return null;
            }
            string data = intent.GetStringExtra("launchData");
            return data;
        }


        private void ApplicationDidBecomeActive()
        {
            Utils.Log("applicationDidBecomeActive");
            if (viewController == null)
            {
                viewController = DHHouse.Controller;
            }
            StartViewController start = viewController?.StartViewController;
            string savedir = Utils.GetSavePath() + "/savegame";
            System.IO.Directory.CreateDirectory(savedir);
            DHHouse.SetupProvider();
            // The two lists are paired by index: presence is checked by identifier and save-data
            // access by URI. mytaltevio is always skipped.
            List<string> identifiers = new List<string>() { "mybriroviahouse", "mytaltevio", "mybriroviastores", "mybriroviahospital" }; ;
            List<string> uris = new List<string>() { "com.brirovia", "com.brirovia.school", "com.brirovia.stores", "com.brirovia.hospital" }; ;
            string processor = null;
            string len = "";

            for (int i = 0; i < identifiers.Count; i++)
            {
                Utils.Log("Looping " + identifiers[i]);
                if (identifiers[i].Equals("mytaltevio"))
                    continue;
                if (appstried.Contains(uris[i]))
                    continue;

                Utils.Log("Trying " + identifiers[i]);
                if (!DHHouse.AppPresentSynced(identifiers[i], false))
                {
                    continue;
                }
                Utils.Log("Present " + identifiers[i]);

                if (DHHouse.CanReadSaveData(uris[i]))
                {
                    Utils.Log("Successfully found provider " + identifiers[i]);
                }
                else
                {
                    Utils.Log("CAN'T TALK TO " + identifiers[i]);
                    // The first unreadable app becomes the one to launch and is remembered in
                    // appstried. Later unreadable ones are only appended to len. With stores and
                    // hospital both unreadable, processor is com.brirovia.stores and len is
                    // /com.brirovia.hospital.
                    if (processor == null)
                    {
                        processor = uris[i];
                        appstried.Add(uris[i]);
                    }
                    else
                    {
                        len += "/";
                        len += uris[i];
                    }
                }
            }
            if (processor != null)
            {
                // For the example above this gives
                // setup/com.brirovia.hospital/com.brirovia.school, sent as targetApp to the action
                // com.brirovia.stores.SETUP_PROVIDER_ACTIVITY.
                String intenttext = "setup" + len + "/com.brirovia.school";
                Utils.Log("Trying to call setup provider for " + processor + " with " + intenttext);
                string intentaction = processor + ".SETUP_PROVIDER_ACTIVITY";
                Intent intent = new Intent(intentaction);
                intent.PutExtra("targetApp", intenttext);
                // ResolveActivity returns null when no installed activity answers the action. In
                // that case StartActivityForResult would throw, so the flow falls through to the
                // normal resume path instead.
                if (intent.ResolveActivity(DHHouse.Activity.PackageManager) != null) // Check we've got the real DH otherwise we'll crash
                {
                    Utils.Log("Launching " + processor);
                    ProviderLock = true;
                    // Request code 42 identifies this result. Returning here skips the sync checks
                    // and StartApp for this activation.
                    DHHouse.Activity.StartActivityForResult(intent, 42);
                    return;
                }
            }

        
        // While the house is still saving, the loading screen is shown and a background thread
        // waits on the school pasteboard. The thread then passes AppReadyAfterLongSave to a
        // TimerCall with 0.2. The early return leaves StartApp to that callback.
        DHHouse.SharedDHHouse().CheckSyncedApps();
        if (DHHouse.SharedDHHouse().HouseSaving)
        {
            DHHouse.Controller?.StartViewController?.PauseImmediately();
            DHHouse.Controller?.StartViewController?.Loading();

            new System.Threading.Thread(() =>
                {
                    DHHouse.WaitForPasteboard("com.brirovia.school");
                    new TimerCall<int>(new Action(AppReadyAfterLongSave), 0.2f);
                }).Start();
            return;
        }
        else
        {

            var tuple = DHHouse.GetLastUsedApp(0);
            var lastapp = tuple?.Item1;
            // When another app was used last, the start screen is paused and the controller is
            // reloaded. When the last app was com.brirovia.school, or none is recorded, the
            // interruption begun in ApplicationDidEnterBackground is ended instead.
            if (lastapp != null)
            {
                if (!(lastapp ?? "").Equals("com.brirovia.school"))
                {
                    DHHouse.Controller?.StartViewController?.PauseImmediately();
                    DHHouse.Controller?.Reload(false);
                }
                else
                {
                    viewController?.EndInterruption();
                }
            }
            else
            {
                viewController?.EndInterruption();
            }
        }

            System.GC.Collect();

            if (viewController != null)
            {
                StartApp();

            }
        }
        /// <summary>
        /// Completes the deferred save path: it hides the loading screen, ends the interruption and
        /// then starts the app.
        /// </summary>
        void AppReadyAfterLongSave()
        {
            DHHouse.Controller?.StartViewController?.DoneLoading();

            DHHouse.Controller?.EndInterruption();
            StartApp();
        }
        public CCLabelAtlas DebugMemLabel;

        /// <summary>
        /// Set by Initialise, giving static access to the running delegate.
        /// </summary>
        public static BriroViaAppDelegate del;
        public DollHouseViewController viewController;

        /// <summary>
        /// StageLayer invokes this on every back-button press, so it must be assigned before the
        /// first press.
        /// </summary>
        public Action BackButton { get; set; }

        public void PrepareForReload()
        {
            DHHouse.Controller.PrepareForReload();
        }

        public static void ProviderFinished()
        {
            ProviderLock = false;
        }

    }
}
