// Stand-in for CocosSharp 1.6: CCApplication (the game: content settings, scheduler, start and exit),
// CCApplicationDelegate, CCWindow (the 1024x768 window and its running scene) and CCLog.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace CocosSharp
{
    public class CCApplication
    {
        static GraphicsDeviceManager deviceManager;
        Android.Views.View contentView;
        bool active = true;

        public CCApplication(bool enableMultiSampling = false)
        {
            PreferMultiSampling = enableMultiSampling;
        }

        public static GraphicsDeviceManager XnaDeviceManager
        {
            get { return deviceManager ?? (deviceManager = new GraphicsDeviceManager()); }
        }

        // The view the activity shows (the game's surface).
        public Android.Views.View AndroidContentView
        {
            get { return contentView ?? (contentView = new Android.Views.View()); }
        }

        public CCApplicationDelegate ApplicationDelegate { get; set; }

        public string ContentRootDirectory
        {
            set { CCContentManager.SharedContentManager.RootDirectory = value; }
        }

        public List<string> ContentSearchPaths
        {
            get { return CCContentManager.SharedContentManager.SearchPaths; }
        }

        // While paused no frame runs (no schedules, no actions).
        public bool Paused { get; set; }

        public bool PreferMultiSampling { get; set; }

        public CCScheduler Scheduler
        {
            get { return CCScheduler.Shared; }
        }

        internal CCWindow MainWindow { get; private set; }

        // Opens the window and hands it to the delegate, which builds and runs the first scene.
        public void StartGame()
        {
            MainWindow = new CCWindow(this);
            Microsoft.Xna.Framework.Game.ActiveChanged += GameActiveChanged;
            Stubs.Hosting.Engine.Started(this);
            if (ApplicationDelegate != null)
            {
                ApplicationDelegate.ApplicationDidFinishLaunching(this, MainWindow);
            }
        }

        // The game is deactivated and activated again (its activity pauses and resumes): the delegate hears that the
        // app enters the background and comes back to the foreground.
        void GameActiveChanged(bool active)
        {
            if (active == this.active || ApplicationDelegate == null)
            {
                return;
            }
            this.active = active;
            if (active)
            {
                ApplicationDelegate.ApplicationWillEnterForeground(this);
            }
            else
            {
                ApplicationDelegate.ApplicationDidEnterBackground(this);
            }
        }

        // Ends the game: the running scene leaves, and every schedule and action stops.
        public void ExitGame()
        {
            if (MainWindow != null)
            {
                MainWindow.EndScene();
            }
            CCScheduler.Shared.UnscheduleEverything();
            CCActionManager.Shared.RemoveEverything();
        }

        public void Dispose()
        {
            ExitGame();
            MainWindow = null;
        }

        // What CCApplication.XnaDeviceManager gives: the XNA graphics device.
        public sealed class GraphicsDeviceManager
        {
            internal GraphicsDeviceManager()
            {
                GraphicsDevice = new GraphicsDevice();
            }

            public GraphicsDevice GraphicsDevice { get; private set; }
        }
    }

    public class CCApplicationDelegate
    {
        public virtual void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
        {
        }

        public virtual void ApplicationDidEnterBackground(CCApplication application)
        {
        }

        public virtual void ApplicationWillEnterForeground(CCApplication application)
        {
        }
    }

    public class CCWindow
    {
        internal CCWindow(CCApplication application)
        {
            Application = application;
        }

        public CCApplication Application { get; private set; }

        public CCSize WindowSizeInPixels
        {
            get { return new CCSize(1024, 768); }
        }

        internal CCScene RunningScene { get; private set; }

        public void RunWithScene(CCScene scene)
        {
            EndScene();
            RunningScene = scene;
            scene.window = this;
            scene.OnEnter();
        }

        internal void EndScene()
        {
            CCScene old = RunningScene;
            RunningScene = null;
            if (old != null)
            {
                old.OnExit();
                old.Cleanup();
            }
        }
    }

    public static class CCLog
    {
        public static void Log(string format, params object[] args)
        {
            string text = args != null && args.Length > 0 ? string.Format(format, args) : format;
            Console.Error.WriteLine("cclog: " + text);
        }
    }
}
