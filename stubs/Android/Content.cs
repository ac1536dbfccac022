// Stand-in for Mono.Android: Android.Content (Context, ContextWrapper, Intent, ComponentName, ContentResolver,
// shared preferences kept in Paths.DataDir/shared_prefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Stubs.Hosting;

namespace Android.Content
{
    // Every context of the app sees the same app: its private folders under Paths.DataDir, its assets, its
    // preferences, its package manager.
    public abstract partial class Context : Java.Lang.Object
    {
        private static readonly ContentResolver contentResolver = new ContentResolver();
        private static readonly Resources resources = new Resources();
        private static readonly AssetManager assets = new AssetManager();
        private static readonly PackageManager packageManager = new PackageManager();

        public Java.IO.File CacheDir
        {
            get { return PrivateDir("cache"); }
        }

        public Java.IO.File FilesDir
        {
            get { return PrivateDir("files"); }
        }

        public ContentResolver ContentResolver
        {
            get { return contentResolver; }
        }

        public Resources Resources
        {
            get { return resources; }
        }

        public AssetManager Assets
        {
            get { return assets; }
        }

        public PackageManager PackageManager
        {
            get { return packageManager; }
        }

        public string PackageName
        {
            get { return AppManifest.Current.Package; }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Get(name);
        }

        // Only the Wi-Fi service is provided; Android answers null for a name it has no service for.
        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == "wifi")
            {
                return new Android.Net.Wifi.WifiManager();
            }
            return null;
        }

        public void StartActivity(Intent intent)
        {
            Device.StartActivity(this as Android.App.Activity, intent, -1);
        }

        // Android creates the app's private folders on first use.
        private static Java.IO.File PrivateDir(string name)
        {
            string path = Path.Combine(Paths.DataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    // Wraps another context; as every context of the app sees the same app, it answers as the wrapped one would.
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        LaunchedFromHistory = 0x00100000,
        SingleTop = 0x20000000,
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override string ToString()
        {
            return PackageName + "/" + ClassName;
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        private readonly List<string> categories = new List<string>();
        private Android.Net.Uri data;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public ICollection<string> Categories
        {
            get { return categories; }
        }

        public string DataString
        {
            get { return data?.ToString(); }
        }

        internal Android.Net.Uri Data
        {
            get { return data; }
        }

        public Intent SetData(Android.Net.Uri data)
        {
            this.data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        internal Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
            {
                categories.Add(category);
            }
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            string value;
            return extras.TryGetValue(name, out value) ? value : null;
        }

        public void RemoveExtra(string name)
        {
            extras.Remove(name);
        }

        // The activity that would answer this intent (only this app's activities are installed), or null.
        public ComponentName ResolveActivity(PackageManager pm)
        {
            Type type = Device.ResolveActivity(this);
            return type == null ? null : new ComponentName(AppManifest.Current.Package, Device.ActivityName(type));
        }

        public override string ToString()
        {
            var text = new StringBuilder("Intent {");
            if (Action != null)
            {
                text.Append(" act=").Append(Action);
            }
            if (categories.Count > 0)
            {
                text.Append(" cat=[").Append(string.Join(",", categories)).Append(']');
            }
            if (data != null)
            {
                text.Append(" dat=").Append(data);
            }
            if (Flags != 0)
            {
                text.Append(" flg=0x").Append(((int)Flags).ToString("x"));
            }
            if (Component != null)
            {
                text.Append(" cmp=").Append(Component);
            }
            if (extras.Count > 0)
            {
                text.Append(" (has extras)");
            }
            return text.Append(" }").ToString();
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }

        // file: URIs open the file. content: URIs go to the provider of their authority, which opens the file it
        // serves for the URI; only the app's own providers exist (no other app is installed), for any other
        // authority Android fails with FileNotFoundException("No content provider: ...").
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            ContentProvider provider = uri.Scheme == "content" ? ContentProvider.ForAuthority(uri.Host) : null;
            if (provider != null)
            {
                return File.OpenRead(provider.OpenFile(uri, "r").FilePath);
            }
            if (uri.Scheme == "file")
            {
                string path = uri.Path;
                if (!File.Exists(path))
                {
                    throw new Java.IO.FileNotFoundException(path + ": open failed: ENOENT (No such file or directory)");
                }
                return File.OpenRead(path);
            }
            throw new Java.IO.FileNotFoundException("No content provider: " + uri);
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutString(string key, string value);

        void Apply();
    }

    // One preferences file, Paths.DataDir/shared_prefs/<name>.xml, in Android's format. It is read on first use
    // and written out on each Apply; the process keeps one instance per file.
    internal sealed class SharedPreferences : ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> opened = new Dictionary<string, SharedPreferences>();

        private readonly string file;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                Load();
            }
        }

        internal static SharedPreferences Get(string name)
        {
            string file = Path.Combine(Paths.DataDir, "shared_prefs", name + ".xml");
            lock (opened)
            {
                SharedPreferences preferences;
                if (!opened.TryGetValue(file, out preferences))
                {
                    preferences = new SharedPreferences(file);
                    opened[file] = preferences;
                }
                return preferences;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return Read(key, defValue);
        }

        public int GetInt(string key, int defValue)
        {
            return Read(key, defValue);
        }

        public string GetString(string key, string defValue)
        {
            return Read(key, defValue);
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        // Android throws ClassCastException when the stored value has another type.
        private T Read<T>(string key, T defValue)
        {
            lock (values)
            {
                object value;
                if (!values.TryGetValue(key, out value))
                {
                    return defValue;
                }
                if (!(value is T))
                {
                    throw new Java.Lang.ClassCastException(value.GetType().Name + " cannot be cast to " + typeof(T).Name);
                }
                return (T)value;
            }
        }

        private void Load()
        {
            foreach (XElement element in XDocument.Load(file).Root.Elements())
            {
                string key = (string)element.Attribute("name");
                string value = (string)element.Attribute("value");
                switch (element.Name.LocalName)
                {
                    case "boolean":
                        values[key] = value == "true";
                        break;
                    case "int":
                        values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "string":
                        values[key] = element.Value;
                        break;
                }
            }
        }

        private void Save()
        {
            var map = new XElement("map");
            foreach (KeyValuePair<string, object> entry in values.OrderBy(e => e.Key, StringComparer.Ordinal))
            {
                if (entry.Value is bool)
                {
                    map.Add(new XElement("boolean", new XAttribute("name", entry.Key), new XAttribute("value", (bool)entry.Value ? "true" : "false")));
                }
                else if (entry.Value is int)
                {
                    map.Add(new XElement("int", new XAttribute("name", entry.Key), new XAttribute("value", ((int)entry.Value).ToString(CultureInfo.InvariantCulture))));
                }
                else
                {
                    map.Add(new XElement("string", new XAttribute("name", entry.Key), (string)entry.Value));
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string temp = file + ".tmp";
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(temp);
            File.Move(temp, file, true);
        }

        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences owner;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            internal Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value;
                return this;
            }

            // A null string removes the key, as on Android.
            public void Apply()
            {
                lock (owner.values)
                {
                    foreach (KeyValuePair<string, object> change in changes)
                    {
                        if (change.Value == null)
                        {
                            owner.values.Remove(change.Key);
                        }
                        else
                        {
                            owner.values[change.Key] = change.Value;
                        }
                    }
                    changes.Clear();
                    owner.Save();
                }
            }
        }
    }
}
