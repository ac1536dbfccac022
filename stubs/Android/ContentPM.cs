// Stand-in for Mono.Android: Android.Content.PM (PackageManager that knows only this app, read from its manifest;
// PackageInfo; the activity attribute enums; Permission).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Stubs.Hosting;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureScreenPortrait = "android.hardware.screen.portrait";

        internal PackageManager()
        {
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            AppManifest manifest = AppManifest.Current;
            if (packageName != manifest.Package)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo(manifest.Package, manifest.VersionCode, manifest.VersionName);
        }

        // Null for a package that isn't installed or has no launcher activity.
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != AppManifest.Current.Package)
            {
                return null;
            }
            Type launcher = Device.MainLauncher();
            if (launcher == null)
            {
                return null;
            }
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.Component = new ComponentName(packageName, Device.ActivityName(launcher));
            return intent;
        }

        // The app was not installed by a store, so Android knows no installer (null); an unknown package is an
        // IllegalArgumentException.
        public string GetInstallerPackageName(string packageName)
        {
            if (packageName != AppManifest.Current.Package)
            {
                throw new Java.Lang.IllegalArgumentException("Unknown package: " + packageName);
            }
            return null;
        }

        // The stand-in device declares no optional features.
        public bool HasSystemFeature(string name)
        {
            return false;
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, int versionCode, string versionName)
        {
            PackageName = packageName;
            VersionCode = versionCode;
            VersionName = versionName;
        }

        public string PackageName { get; }

        public int VersionCode { get; }

        public string VersionName { get; }
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        SensorLandscape = 6,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    // What the app's AndroidManifest.xml (Paths.ManifestFile) says: package, versionCode, versionName, and the
    // activities it declares with a MAIN/LAUNCHER intent filter (a Xamarin build adds the [Activity] ones).
    internal sealed class AppManifest
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static AppManifest cached;

        private AppManifest(string file)
        {
            File = file;
            XElement root = XDocument.Load(file).Root;
            XNamespace android = AndroidNs;
            Package = (string)root.Attribute("package");
            VersionCode = int.Parse((string)root.Attribute(android + "versionCode") ?? "1", CultureInfo.InvariantCulture);
            VersionName = (string)root.Attribute(android + "versionName");
            Launchers = root.Descendants("activity")
                .Where(a => a.Elements("intent-filter").Any(f =>
                    f.Elements("action").Any(e => (string)e.Attribute(android + "name") == Intent.ActionMain) &&
                    f.Elements("category").Any(e => (string)e.Attribute(android + "name") == Intent.CategoryLauncher)))
                .Select(a => (string)a.Attribute(android + "name"))
                .Select(n => n != null && n.StartsWith(".") ? Package + n : n)
                .ToArray();
            Providers = new Dictionary<string, string>();
            foreach (XElement provider in root.Descendants("provider"))
            {
                foreach (string authority in ((string)provider.Attribute(android + "authorities") ?? "").Split(';'))
                {
                    Providers[authority] = (string)provider.Attribute(android + "name");
                }
            }
        }

        internal string File { get; }

        internal string Package { get; }

        internal int VersionCode { get; }

        internal string VersionName { get; }

        internal string[] Launchers { get; }

        // The app's content providers: authority -> class name.
        internal Dictionary<string, string> Providers { get; }

        internal static AppManifest Current
        {
            get
            {
                AppManifest manifest = cached;
                if (manifest == null || manifest.File != Paths.ManifestFile)
                {
                    manifest = new AppManifest(Paths.ManifestFile);
                    cached = manifest;
                }
                return manifest;
            }
        }
    }
}
