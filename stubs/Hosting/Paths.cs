// Stand-in support: where the stand-ins find this run's files. The host sets them before it starts an activity.
using System;
using System.IO;

namespace Stubs.Hosting
{
    public static class Paths
    {
        // The app's assets (src/Assets, copied to the build output): Android's AssetManager and the engine's
        // content loading read from here.
        public static string AssetsDir = Path.Combine(AppContext.BaseDirectory, "Assets");

        // The app's private storage for this run: CacheDir is DataDir/cache, FilesDir is DataDir/files, and the
        // shared preferences live in DataDir/shared_prefs. Runs that use the same folder see each other's saves.
        public static string DataDir = Path.Combine(Path.GetTempPath(), "briroVia-data");

        // The app's manifest (src/Properties/AndroidManifest.xml, copied to the build output).
        public static string ManifestFile = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
    }
}
