namespace Sx5g8ryKRQBOFXbx6FH
{
    using System;
    using App.DragInteraction;
    using CocosSharp;
    using GameScreens;
    using Localization;
    using Nodes;
    using Randomness;

    /// <summary>
    /// The game's start: builds the scene with its touch layer, the title screen and the game controller, and
    /// starts loading the house.
    /// </summary>
    internal class AppDelegate : CCApplicationDelegate
    {
        private Action backAction;

        /// <summary>The game controller.</summary>
        public GameLayer GameController;

        /// <summary>Keeps what the Back key does.</summary>
        public void SetBackAction(Action action)
        {
            backAction = action;
        }

        public Action GetBackAction()
        {
            return backAction;
        }

        /// <summary>
        /// A sibling app's setup activity has answered. The older version cleared the lock of its setup request
        /// here; this one makes no such request, so nothing waits for the answer.
        /// </summary>
        public static void OnSetupAnswered()
        {
        }

        public override void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
        {
            UiView.Application = application;
            application.ContentRootDirectory = "Content";
            CCContentManager.SharedContentManager.SearchPaths.Add("Objects");

            CCScene scene = GameScenes.TouchLayer.CreateScene(mainWindow);
            mainWindow.RunWithScene(scene);
            UiView root = ((GameScenes.TouchLayer)scene.Children[0]).GetRootNode();

            MainScreen screen = new MainScreen();
            root.AddSubview(screen.GetSceneLayer());

            GameController = new GameLayer();
            GameController.SetLayout(screen);
            screen.SetPanel(GameController);
            ResourceCache.SetCurrentHandler(GameController);

            screen.BuildMainUi();
            GameController.BuildScene();
            OpenLinkedRoom();
            GameController.BeginLoad(false);
            // Once per install, the app tells the server it is installed (the older delegate's RegisterAppWithServer).
            ResourceCache.RunSyncAsync();
        }

        // Another My BriroVia app opened this one in one of its rooms (its LaunchLinkedApp: the extra 6704 holds
        // "room/<column>/<row>/<offset>"): the house opens in that room without the title screen, as the older
        // delegate's StartApp did. A start from the recent apps repeats no link.
        private void OpenLinkedRoom()
        {
            Android.Content.Intent intent = ResourceCache.CurrentActivity.Intent;
            if ((intent.Flags & Android.Content.ActivityFlags.LaunchedFromHistory) == Android.Content.ActivityFlags.LaunchedFromHistory)
            {
                return;
            }
            string data = intent.GetStringExtra(ResourceStrings.DecryptResourceString(6704));
            if (data == null)
            {
                return;
            }
            string[] bits = data.Split('/');
            if (bits.Length > 2 && data.StartsWith(ResourceStrings.DecryptResourceString(9346)))
            {
                AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6644), Convert.ToInt32(bits[1]));
                AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6664), Convert.ToInt32(bits[2]));
                if (bits.Length > 3)
                {
                    AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6680), Convert.ToInt32(bits[3]));
                }
                GameController.IsEditable = true;
            }
            intent.RemoveExtra(ResourceStrings.DecryptResourceString(6704));
        }

        public override void ApplicationDidEnterBackground(CCApplication application)
        {
            // The app leaves: the house is saved, as before another app is opened (the older delegate saved here).
            ResourceCache.StartWorkerThread();
            application.Paused = true;
        }

        public override void ApplicationWillEnterForeground(CCApplication application)
        {
            AppUtilities.InitializeLogging("ApplicationWillEnterForeground");
            application.Paused = false;
            // Back from another app (the older delegate's ApplicationDidBecomeActive): the sibling apps are asked
            // again; the house is loaded again if another app saved it last, else the interruption ends.
            ResourceCache.Refresh();
            string last = ResourceCache.FindLatestCacheFile(0).Item1;
            if (last != null && last != Android.Net.Uri.Parse(ResourceStrings.DecryptResourceString(35348)).Authority)
            {
                GameController.GetLayout().ShowWaiting();
                GameController.BeginLoad(false);
                return;
            }
            GameController.EndSelection();
        }
    }
}
