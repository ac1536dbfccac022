// Stand-in for Mono.Android: Java.Lang (Object, the Throwable/Exception hierarchy the app and the stand-ins throw).
using System;

namespace Java.Lang
{
    // Base of the bound Java types and of the app's listener classes. There is no Java peer; the handle stands
    // for one, non-zero until the object is disposed.
    public class Object : IDisposable
    {
        public IntPtr Handle { get; private set; } = new IntPtr(1);

        public void Dispose()
        {
            Handle = IntPtr.Zero;
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }

        // Java prints the trace to System.err; Android's logcat shows it under the tag System.err.
        public void PrintStackTrace()
        {
            foreach (string line in ToString().Split('\n'))
            {
                Android.Util.Log.Warn("System.err", line.TrimEnd('\r'));
            }
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class ClassCastException : RuntimeException
    {
        public ClassCastException(string message) : base(message)
        {
        }
    }
}
