// Stand-in for Mono.Android: Android.Views (View with system-UI visibility and its listener, ViewTreeObserver,
// Window and its layout params and flags, the window manager's display, the flag enums).
using System;
using Android.Util;
using Stubs.Hosting;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        // The bits that Android reports to visibility listeners (low profile, hide navigation, fullscreen).
        private const int ReportedFlags = (int)(SystemUiFlags.LowProfile | SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen);

        private StatusBarVisibility systemUiVisibility;
        private IOnSystemUiVisibilityChangeListener visibilityListener;
        private ViewTreeObserver viewTreeObserver;

        internal int Id { get; set; }

        // Setting it changes the system bars; when the reported bits change, the listener hears of it through
        // the main-thread queue, as Android calls it back later from its looper.
        public StatusBarVisibility SystemUiVisibility
        {
            get
            {
                return systemUiVisibility;
            }
            set
            {
                int before = (int)systemUiVisibility & ReportedFlags;
                systemUiVisibility = value;
                int after = (int)value & ReportedFlags;
                IOnSystemUiVisibilityChangeListener listener = visibilityListener;
                if (before != after && listener != null)
                {
                    Device.Post(() => listener.OnSystemUiVisibilityChange((StatusBarVisibility)after));
                }
            }
        }

        public ViewTreeObserver ViewTreeObserver
        {
            get { return viewTreeObserver ?? (viewTreeObserver = new ViewTreeObserver()); }
        }

        public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener l)
        {
            visibilityListener = l;
        }

        public interface IOnSystemUiVisibilityChangeListener
        {
            void OnSystemUiVisibilityChange(StatusBarVisibility visibility);
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        internal ViewTreeObserver()
        {
        }

        // Raised before a frame is drawn; no stand-in draws Android views, so it is kept but not raised.
        public event EventHandler<PreDrawEventArgs> PreDraw;

        public class PreDrawEventArgs : EventArgs
        {
            public PreDrawEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    public class Window : Java.Lang.Object
    {
        private readonly View decorView = new View();
        private readonly WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        internal Window()
        {
        }

        public View DecorView
        {
            get { return decorView; }
        }

        public WindowManagerLayoutParams Attributes
        {
            get { return attributes; }
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            SetFlags(flags, flags);
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            SetFlags(0, flags);
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            attributes.Flags = (attributes.Flags & ~mask) | (flags & mask);
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        internal WindowManagerLayoutParams()
        {
        }

        internal WindowManagerFlags Flags { get; set; }

        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManager Instance = new WindowManager();

        private readonly Display display = new Display();

        public Display DefaultDisplay
        {
            get { return display; }
        }
    }

    // The stand-in device's screen: 1024x768 pixels (the game window), 160 dpi, no system decorations taking room.
    public sealed class Display : Java.Lang.Object
    {
        internal const int WidthPixels = 1024;
        internal const int HeightPixels = 768;
        internal const float Dpi = 160f;

        internal Display()
        {
        }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            GetRealMetrics(outMetrics);
        }

        public void GetRealMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = WidthPixels;
            outMetrics.HeightPixels = HeightPixels;
            outMetrics.Xdpi = Dpi;
            outMetrics.Ydpi = Dpi;
        }
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    [Flags]
    public enum SystemUiFlags
    {
        LowProfile = 0x1,
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        Immersive = 0x800,
        ImmersiveSticky = 0x1000,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        NotFocusable = 0x8,
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
    }

    public enum LayoutInDisplayCutoutMode
    {
        Default = 0,
        ShortEdges = 1,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustPan = 0x20,
    }
}
