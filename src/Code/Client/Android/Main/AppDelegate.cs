namespace Sx5g8ryKRQBOFXbx6FH
{
    using System;
    using App.DragInteraction;
    using CocosSharp;
    using GameScreens;
    using Nodes;

    /// <summary>
    /// The game's start: builds the scene with its touch layer, the title screen and the game controller, and
    /// starts loading the house.
    /// </summary>
    internal class AppDelegate : CCApplicationDelegate
    {
        private Action backAction;

        /// <summary>The game controller.</summary>
        public GameLayer NYehND9FdN;

        /// <summary>Keeps what the Back key does.</summary>
        public void ClWhwS4nEt(Action action)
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
        public static void MjbhbyNcyc()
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

            NYehND9FdN = new GameLayer();
            NYehND9FdN.SetLayout(screen);
            screen.SetPanel(NYehND9FdN);
            ResourceCache.SetCurrentHandler(NYehND9FdN);

            screen.BuildMainUi();
            NYehND9FdN.BuildScene();
            NYehND9FdN.BeginLoad(false);
        }

        public override void ApplicationDidEnterBackground(CCApplication application)
        {
            application.Paused = true;
        }

        public override void ApplicationWillEnterForeground(CCApplication application)
        {
            application.Paused = false;
        }
    }
}
