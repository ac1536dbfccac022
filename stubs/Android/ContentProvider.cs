// Stand-in for Mono.Android: Android.Content.ContentProvider (the app's own providers, declared in its manifest, which
// ContentResolver opens), Android.Content.ContentValues, Android.Database.ICursor, Android.OS.ParcelFileDescriptor.
using System.Collections.Generic;
using System.IO;
using Android.Database;
using Android.OS;

namespace Android.Content
{
    // Android creates each provider of the app once in the app's process and calls OnCreate before it serves a
    // request; here that happens on the first request for its authority.
    public abstract class ContentProvider : Java.Lang.Object
    {
        private static readonly Dictionary<string, ContentProvider> running = new Dictionary<string, ContentProvider>();

        public Context Context { get; private set; }

        public abstract bool OnCreate();

        public abstract ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);

        public abstract string GetType(Android.Net.Uri uri);

        public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);

        public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);

        public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);

        // A provider that serves no files: Android throws FileNotFoundException.
        public virtual ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode)
        {
            throw new Java.IO.FileNotFoundException("No files supported by provider at " + uri);
        }

        // The app's provider for that authority (its manifest's <provider android:authorities>), or null if the app
        // declares none: no other app is installed.
        internal static ContentProvider ForAuthority(string authority)
        {
            lock (running)
            {
                ContentProvider provider;
                if (running.TryGetValue(authority, out provider))
                {
                    return provider;
                }
                string name;
                if (!PM.AppManifest.Current.Providers.TryGetValue(authority, out name))
                {
                    return null;
                }
                System.Type type = (Stubs.Hosting.Device.App ?? System.Reflection.Assembly.GetEntryAssembly()).GetType(name, true);
                provider = (ContentProvider)System.Activator.CreateInstance(type, true);
                provider.Context = Android.App.Application.Context;
                provider.OnCreate();
                running[authority] = provider;
                return provider;
            }
        }
    }

    public sealed class ContentValues : Java.Lang.Object
    {
    }
}

namespace Android.Database
{
    public interface ICursor
    {
    }
}

namespace Android.OS
{
    [System.Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 0x10000000,
    }

    // An open file handed out by a provider; the resolver reads the file it names.
    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        private ParcelFileDescriptor(string path)
        {
            FilePath = path;
        }

        internal string FilePath { get; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (!File.Exists(file.Path))
            {
                throw new Java.IO.FileNotFoundException(file.Path + ": open failed: ENOENT (No such file or directory)");
            }
            return new ParcelFileDescriptor(file.AbsolutePath);
        }
    }
}
