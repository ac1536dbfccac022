// Stand-in for Mono.Android: Android.Util (Log writing `log: <tag> <msg>` lines to standard error, DisplayMetrics).
using System;

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            return Write(tag, msg);
        }

        public static int Info(string tag, string msg)
        {
            return Write(tag, msg);
        }

        public static int Warn(string tag, string msg)
        {
            return Write(tag, msg);
        }

        public static int Error(string tag, string msg)
        {
            return Write(tag, msg);
        }

        private static int Write(string tag, string msg)
        {
            string line = "log: " + tag + " " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Xdpi { get; set; }

        public float Ydpi { get; set; }
    }
}
