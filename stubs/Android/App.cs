// Stand-in for Mono.Android: Android.App (Activity and its lifecycle, Application.Context, the [Activity] and
// [IntentFilter] attributes, Result, AlertDialog/Dialog). Stubs.Hosting.Device runs the activities.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Stubs.Hosting;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public partial class Activity : ContextWrapper
    {
        private Window window;
        private View contentFrame;
        private View contentView;

        public Activity() : base(null)
        {
        }

        // Kept by the device for this activity: where it stands in its lifecycle, who waits for its result.
        internal ActivityState State { get; set; }

        internal bool Finishing { get; set; }

        internal Activity ResultTo { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        public Intent Intent { get; set; }

        public Window Window
        {
            get { return window ?? (window = new Window()); }
        }

        public IWindowManager WindowManager
        {
            get { return Android.Views.WindowManager.Instance; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // The content frame (Android.Resource.Id.Content) holds the view given to SetContentView.
        public View FindViewById(int id)
        {
            if (id == Android.Resource.Id.Content)
            {
                return ContentFrame;
            }
            return contentView != null && contentView.Id == id ? contentView : null;
        }

        public void SetContentView(View view)
        {
            contentView = view;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            if (!Finishing)
            {
                Finishing = true;
                Device.FinishRequested(this);
            }
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartActivity(this, intent, requestCode);
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            return Device.MoveTaskToBack(this, nonRoot);
        }

        // On the main thread it runs at once; from another thread it waits in the main-thread queue.
        public void RunOnUiThread(Action action)
        {
            Device.RunOrPost(action);
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            OnStart();
        }

        internal void PerformResume()
        {
            OnResume();
        }

        internal void PerformPause()
        {
            OnPause();
        }

        internal void PerformStop()
        {
            OnStop();
        }

        internal void PerformDestroy()
        {
            OnDestroy();
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        private View ContentFrame
        {
            get
            {
                if (contentFrame == null)
                {
                    contentFrame = new View();
                    contentFrame.Id = Android.Resource.Id.Content;
                }
                return contentFrame;
            }
        }
    }

    internal enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public class Application : ContextWrapper
    {
        private static readonly Application application = new Application();

        private Application() : base(null)
        {
        }

        // The application's context: the app's folders, assets, preferences and packages, as any context sees them.
        public static Android.Content.Context Context
        {
            get { return application; }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public string Theme { get; set; }

        public string Name { get; set; }

        public bool MainLauncher { get; set; }

        public bool Exported { get; set; }

        public bool HardwareAccelerated { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public bool ExcludeFromRecents { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string[] DataSchemes { get; set; }

        public string[] DataHosts { get; set; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    // A dialog over the activity. Shown dialogs are listed by Device.Dialogs until cancelled (Back, a touch outside
    // it, Cancel) or until one of their buttons is pressed; while one is shown, touches go to it, not to the game.
    public class Dialog : Java.Lang.Object
    {
        private readonly Window window = new Window();

        internal Dialog()
        {
        }

        public Window Window
        {
            get { return window; }
        }

        internal virtual string Text
        {
            get { return ""; }
        }

        public void Show()
        {
            Device.ShowDialog(this);
        }

        public void Cancel()
        {
            Device.RemoveDialog(this);
        }

        internal virtual bool Press(string button)
        {
            return false;
        }
    }

    public class AlertDialog : Dialog
    {
        private const int ButtonPositive = -1;

        private readonly string title;
        private readonly string message;
        private readonly string positiveText;
        private readonly EventHandler<DialogClickEventArgs> positiveHandler;

        private AlertDialog(Builder builder)
        {
            title = builder.Title;
            message = builder.Message;
            positiveText = builder.PositiveText;
            positiveHandler = builder.PositiveHandler;
        }

        // "title | message | [button]", leaving out what the dialog doesn't have.
        internal override string Text
        {
            get
            {
                var parts = new List<string>();
                if (title != null)
                {
                    parts.Add(title);
                }
                if (message != null)
                {
                    parts.Add(message);
                }
                if (positiveText != null)
                {
                    parts.Add("[" + positiveText + "]");
                }
                return string.Join(" | ", parts);
            }
        }

        // A button click runs its handler, then the dialog goes away.
        internal override bool Press(string button)
        {
            if (positiveText == null || positiveText != button)
            {
                return false;
            }
            positiveHandler?.Invoke(this, new DialogClickEventArgs(ButtonPositive));
            Cancel();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Android.Content.Context context)
            {
            }

            internal string Title { get; private set; }

            internal string Message { get; private set; }

            internal string PositiveText { get; private set; }

            internal EventHandler<DialogClickEventArgs> PositiveHandler { get; private set; }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                PositiveText = text;
                PositiveHandler = handler;
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(this);
            }
        }
    }
}
