// Stand-in for Xamarin.Essentials: Platform.Init and MainThread.BeginInvokeOnMainThread (the main-thread queue).
using System;
using Stubs.Hosting;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }

    public static class MainThread
    {
        // On the main thread the action runs at once; from another thread it waits in the main-thread queue.
        public static void BeginInvokeOnMainThread(Action action)
        {
            Device.RunOrPost(action);
        }
    }
}
