// Stand-in for Mono.Android: Android.OS (Bundle, Build with the host-chosen API level, Handler/Looper posting to
// the main-thread queue).
using System;
using Stubs.Hosting;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        O = 26,
        P = 28,
        Q = 29,
    }

    public static class Build
    {
        public static string Manufacturer
        {
            get { return "Stubs"; }
        }

        public static string Model
        {
            get { return "Stubs.Hosting.Device"; }
        }

        public static class VERSION
        {
            // The API level the host chose (Device.SdkInt, 29 = Android 10 unless a test picks another).
            public static BuildVersionCodes SdkInt
            {
                get { return (BuildVersionCodes)Device.SdkInt; }
            }
        }
    }

    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper main = new Looper();

        private Looper()
        {
        }

        public static Looper MainLooper
        {
            get { return main; }
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
        }

        // Queues the action on the main thread (the only looper); it runs when the host drains the queue.
        public bool Post(Action action)
        {
            Device.Post(action);
            return true;
        }
    }
}
