// Stand-in support: the Android device the host drives. It launches the app's activities and runs their lifecycle,
// keeps the activity stack and the results of finished activities, holds the main-thread queue, the dialogs on
// screen and the device settings (API level, Wi-Fi, microphone input, locale). Not an imitation of any library.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Stubs.Hosting
{
    public static class Device
    {
        private static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
        private static readonly List<Activity> stack = new List<Activity>();
        private static readonly List<Dialog> dialogs = new List<Dialog>();
        private static readonly List<Activity> pendingFinishes = new List<Activity>();
        private static Thread mainThread;
        private static int transitions;

        // The app's assembly, where activities are looked up (set by the host).
        public static Assembly App { get; set; }

        // A 16-bit PCM WAV file that the microphone (AudioRecord) hears; none means silence.
        public static string MicrophoneWav { get; set; }

        // Off unless the host turns it on (--wifi).
        public static bool WifiEnabled { get; set; }

        // The Android API level the app sees in Build.VERSION.SdkInt: 29 (Android 10), the app's targetSdkVersion,
        // unless a test picks another.
        public static int SdkInt { get; set; } = 29;

        // The device's locale, language-COUNTRY (Resources.Configuration.Locale).
        public static string Locale { get; set; } = "en-US";

        // Set when an activity moves the task to the back (its activity is paused and stopped); cleared when the
        // host launches the app again.
        public static bool InBackground { get; private set; }

        // What the last finished activity set with SetResult (Canceled and null if it set nothing).
        public static Result LastResult { get; private set; }

        public static Intent LastResultData { get; private set; }

        // The top activity of the app's task, or null when none is running.
        public static Activity Current
        {
            get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
        }

        // The texts of the dialogs on screen, oldest first: "title | message | [button]".
        public static IReadOnlyList<string> Dialogs
        {
            get
            {
                lock (dialogs)
                {
                    return dialogs.Select(d => d.Text).ToList();
                }
            }
        }

        // Starts an activity of the app, as the launcher or `am start` would: by the class's full name (or its
        // [Activity(Name)]), by the app's package name or the MAIN action (the launcher activity), or by an intent
        // action that one of its [IntentFilter]s declares. The intent (a new one with that action if none) becomes
        // the activity's Intent; a new activity gets OnCreate(null), OnStart and OnResume. A running single-task
        // activity gets OnNewIntent instead. Answers the activity, or null if nothing in the app answers.
        public static Activity Launch(string classNameOrIntentAction, Intent intent = null)
        {
            if (mainThread == null)
            {
                mainThread = Thread.CurrentThread;
                // the app's process starts with the device's locale as its UI culture
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo(Locale);
            }
            string name = classNameOrIntentAction;
            Type type = name == null ? null : FindActivity(name, false);
            if (type != null)
            {
                intent = intent ?? new Intent();
                if (type == MainLauncher() && intent.Action == null)
                {
                    intent.Action = Intent.ActionMain;
                    intent.AddCategory(Intent.CategoryLauncher);
                }
                intent.Component = new ComponentName(AppManifest.Current.Package, ActivityName(type));
            }
            else if (name == AppManifest.Current.Package || name == Intent.ActionMain)
            {
                type = MainLauncher();
                if (type == null)
                {
                    throw new InvalidOperationException("The app has no launcher activity.");
                }
                if (stack.Count > 0)
                {
                    // The launcher brings the app's task to the front as it was.
                    InBackground = false;
                    Transition(() => Resume(Current));
                    return Current;
                }
                intent = intent ?? new Intent(Intent.ActionMain);
                intent.Action = intent.Action ?? Intent.ActionMain;
                intent.AddCategory(Intent.CategoryLauncher);
                intent.Component = new ComponentName(AppManifest.Current.Package, ActivityName(type));
            }
            else
            {
                intent = intent ?? new Intent(name);
                if (name != null)
                {
                    intent.Action = name;
                }
                type = ResolveActivity(intent);
                if (type == null)
                {
                    Android.Util.Log.Warn("ActivityManager", "No activity of the app answers " + intent);
                    return null;
                }
            }
            Activity started = null;
            Transition(() => started = Start(null, intent, -1, type));
            return started;
        }

        // Runs what RunOnUiThread, Handler.Post and MainThread.BeginInvokeOnMainThread queued (what was queued
        // when the call began; what those actions queue runs next time). Answers how many ran.
        public static int RunMainThreadQueue()
        {
            if (mainThread == null)
            {
                mainThread = Thread.CurrentThread;
            }
            int count = mainThreadQueue.Count;
            int ran = 0;
            Action action;
            while (ran < count && mainThreadQueue.TryDequeue(out action))
            {
                action();
                ran++;
            }
            return ran;
        }

        // Back, or a touch, while a dialog is shown: cancels the top one. The screen shows a dialog as a line, with no
        // box on the window, so any touch is outside it; the app's dialogs keep Android's defaults (cancelable, and
        // cancelled by a touch outside). Answers false if no dialog is shown.
        public static bool DismissDialog()
        {
            Dialog top;
            lock (dialogs)
            {
                top = dialogs.LastOrDefault();
            }
            if (top == null)
            {
                return false;
            }
            top.Cancel();
            return true;
        }

        // Presses the button with this text on the top dialog that has one: its handler runs, the dialog goes.
        public static bool PressDialogButton(string text)
        {
            List<Dialog> shown;
            lock (dialogs)
            {
                shown = new List<Dialog>(dialogs);
            }
            for (int i = shown.Count - 1; i >= 0; i--)
            {
                if (shown[i].Press(text))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Post(Action action)
        {
            mainThreadQueue.Enqueue(action);
        }

        internal static void RunOrPost(Action action)
        {
            if (Thread.CurrentThread == mainThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        internal static void ShowDialog(Dialog dialog)
        {
            lock (dialogs)
            {
                if (!dialogs.Contains(dialog))
                {
                    dialogs.Add(dialog);
                }
            }
        }

        internal static void RemoveDialog(Dialog dialog)
        {
            lock (dialogs)
            {
                dialogs.Remove(dialog);
            }
        }

        // Context.StartActivity and Activity.StartActivityForResult. An intent that no activity of the app answers
        // (another app's, a web page) is logged and goes nowhere: no other app is installed.
        internal static void StartActivity(Activity caller, Intent intent, int requestCode)
        {
            Type type = ResolveActivity(intent);
            if (type == null)
            {
                Android.Util.Log.Warn("ActivityManager", "No activity answers " + intent + "; nothing is started");
                return;
            }
            Transition(() => Start(caller, intent, requestCode, type));
        }

        internal static void FinishRequested(Activity activity)
        {
            pendingFinishes.Add(activity);
            if (transitions == 0)
            {
                Transition(() => { });
            }
        }

        internal static bool MoveTaskToBack(Activity activity, bool nonRoot)
        {
            if (!stack.Contains(activity) || (!nonRoot && stack[0] != activity))
            {
                return false;
            }
            InBackground = true;
            Transition(() => Stop(Current));
            return true;
        }

        // The activity an intent starts: the named component of this app, or the first of the app's activities
        // whose [IntentFilter] takes the action, categories (with DEFAULT, as for startActivity) and data.
        internal static Type ResolveActivity(Intent intent)
        {
            if (intent.Component != null)
            {
                if (intent.Component.PackageName != AppManifest.Current.Package)
                {
                    return null;
                }
                return FindActivity(intent.Component.ClassName, true);
            }
            if (intent.Action == null)
            {
                return null;
            }
            foreach (Type type in ActivityTypes().Where(t => t.GetCustomAttribute<ActivityAttribute>() != null))
            {
                foreach (IntentFilterAttribute filter in type.GetCustomAttributes<IntentFilterAttribute>())
                {
                    if (Matches(filter, intent))
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        // The launcher activity: the first MAIN/LAUNCHER activity that the manifest declares; else, of the classes
        // with [Activity(MainLauncher = true)], one that no other such class derives from (first by full name if
        // several remain: a Xamarin build would declare them all, and which one the launcher shows is not fixed).
        internal static Type MainLauncher()
        {
            foreach (string name in AppManifest.Current.Launchers)
            {
                Type declared = FindActivity(name, true);
                if (declared != null)
                {
                    return declared;
                }
            }
            List<Type> launchers = ActivityTypes().Where(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true).ToList();
            return launchers
                .Where(t => !launchers.Any(other => other != t && t.IsAssignableFrom(other)))
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .FirstOrDefault();
        }

        // The name Android knows the activity by: its [Activity(Name)], else its full class name.
        internal static string ActivityName(Type type)
        {
            return type.GetCustomAttribute<ActivityAttribute>()?.Name ?? type.FullName;
        }

        private static Type FindActivity(string name, bool declaredOnly)
        {
            foreach (Type type in ActivityTypes())
            {
                ActivityAttribute attribute = type.GetCustomAttribute<ActivityAttribute>();
                if (declaredOnly && attribute == null)
                {
                    continue;
                }
                if (type.FullName == name || (attribute != null && attribute.Name == name))
                {
                    return type;
                }
            }
            return null;
        }

        private static IEnumerable<Type> ActivityTypes()
        {
            Assembly app = App ?? Assembly.GetEntryAssembly();
            Type[] types;
            try
            {
                types = app.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract);
        }

        private static bool Matches(IntentFilterAttribute filter, Intent intent)
        {
            if (filter.Actions == null || !filter.Actions.Contains(intent.Action))
            {
                return false;
            }
            string[] categories = filter.Categories ?? new string[0];
            if (!categories.Contains(Intent.CategoryDefault) || intent.Categories.Any(c => !categories.Contains(c)))
            {
                return false;
            }
            string[] schemes = filter.DataSchemes ?? new string[0];
            Android.Net.Uri data = intent.Data;
            if (schemes.Length == 0)
            {
                return data == null;
            }
            if (data == null || !schemes.Contains(data.Scheme))
            {
                return false;
            }
            string[] hosts = filter.DataHosts ?? new string[0];
            return hosts.Length == 0 || hosts.Any(h => string.Equals(h, data.Host, StringComparison.OrdinalIgnoreCase));
        }

        // Lifecycle work runs inside a transition; finishes asked for meanwhile are carried out at its end.
        private static void Transition(Action work)
        {
            transitions++;
            try
            {
                work();
            }
            finally
            {
                transitions--;
            }
            if (transitions == 0)
            {
                while (pendingFinishes.Count > 0)
                {
                    Activity activity = pendingFinishes[0];
                    pendingFinishes.RemoveAt(0);
                    transitions++;
                    try
                    {
                        Finish(activity);
                    }
                    finally
                    {
                        transitions--;
                    }
                }
            }
        }

        private static Activity Start(Activity caller, Intent intent, int requestCode, Type type)
        {
            ActivityAttribute attribute = type.GetCustomAttribute<ActivityAttribute>();
            LaunchMode mode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            Activity previous = Current;
            InBackground = false;

            Activity existing = null;
            if (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance)
            {
                existing = stack.LastOrDefault(a => a.GetType() == type && !a.Finishing);
            }
            else if ((mode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0) &&
                previous != null && previous.GetType() == type && !previous.Finishing)
            {
                existing = previous;
            }
            if (existing != null)
            {
                // The activities above a single-task activity are finished; it gets the intent and comes back.
                Pause(previous);
                while (Current != existing)
                {
                    Current.Finishing = true;
                    Finish(Current, false);
                }
                Start(existing);
                existing.PerformNewIntent(intent);
                Resume(existing);
                return existing;
            }

            Pause(previous);
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            if (requestCode >= 0)
            {
                activity.ResultTo = caller;
                activity.RequestCode = requestCode;
            }
            stack.Add(activity);
            activity.PerformCreate(null);
            activity.State = ActivityState.Created;
            Tracked(activity);
            if (!activity.Finishing)
            {
                Resume(activity);
            }
            if (!activity.Finishing && previous != null && stack.Contains(previous))
            {
                Stop(previous);
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    previous.Finish();
                }
            }
            return activity;
        }

        // Finishing: the activity pauses; the one below it receives the result (if it asked for one) and comes
        // back (unless another activity is about to take the top); then the finished one stops and is destroyed.
        private static void Finish(Activity activity, bool resumeBelow = true)
        {
            int index = stack.IndexOf(activity);
            if (index < 0)
            {
                return;
            }
            bool wasTop = index == stack.Count - 1;
            Pause(activity);
            stack.RemoveAt(index);
            LastResult = activity.ResultCode;
            LastResultData = activity.ResultData;
            Activity resultTo = activity.ResultTo != null && stack.Contains(activity.ResultTo) ? activity.ResultTo : null;
            Activity below = Current;
            if (wasTop && resumeBelow && below != null && !InBackground)
            {
                Start(below);
                if (resultTo != null)
                {
                    resultTo.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                    resultTo = null;
                }
                Resume(below);
            }
            if (resultTo != null)
            {
                resultTo.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            Stop(activity);
            activity.PerformDestroy();
            activity.State = ActivityState.Destroyed;
        }

        private static void Start(Activity activity)
        {
            if (activity.State == ActivityState.Created || activity.State == ActivityState.Stopped)
            {
                activity.PerformStart();
                activity.State = ActivityState.Started;
            }
        }

        private static void Resume(Activity activity)
        {
            if (activity == null || activity.Finishing)
            {
                return;
            }
            Start(activity);
            if (activity.State == ActivityState.Started || activity.State == ActivityState.Paused)
            {
                activity.PerformResume();
                activity.State = ActivityState.Resumed;
                Tracked(activity);
            }
        }

        private static void Pause(Activity activity)
        {
            if (activity != null && activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
                activity.State = ActivityState.Paused;
            }
        }

        private static void Stop(Activity activity)
        {
            if (activity == null)
            {
                return;
            }
            Pause(activity);
            if (activity.State == ActivityState.Started || activity.State == ActivityState.Paused)
            {
                activity.PerformStop();
                activity.State = ActivityState.Stopped;
            }
        }

        // The plugins that follow the current activity hear of each created or resumed one.
        private static void Tracked(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.ActivityChanged(activity);
        }
    }
}
