// Stand-in for the ExoPlayer 2.x binding (Com.Google.Android.Exoplayer2.*): SimpleExoPlayer with its factory,
// track selection, media source and data source factories. No sound is made: the player keeps the state the app
// reads, reads the media's duration from its headers, and tells its listeners when it is ready or failed.
using System;
using System.Collections.Generic;
using Android.Media;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Trackselection;
using Stubs.Hosting;

namespace Com.Google.Android.Exoplayer2
{
    public interface IPlayerEventListener
    {
        void OnPlayerStateChanged(bool playWhenReady, int playbackState);

        void OnPlayerError(ExoPlaybackException error);
    }

    public class ExoPlaybackException : Java.Lang.Exception
    {
        internal ExoPlaybackException(string message) : base(message)
        {
        }
    }

    public class PlaybackParameters : Java.Lang.Object
    {
        private PlaybackParameters()
        {
        }
    }

    public abstract class Timeline : Java.Lang.Object
    {
    }

    public static class ExoPlayerFactory
    {
        public static SimpleExoPlayer NewSimpleInstance(global::Android.Content.Context context, DefaultTrackSelector trackSelector)
        {
            return new SimpleExoPlayer();
        }
    }

    // Player states: 1 idle, 2 buffering, 3 ready, 4 ended. Repeat modes: 0 off, 1 one, 2 all. Preparing reads
    // the media on the main-thread queue (ExoPlayer loads in the background and reports on the app's looper).
    // Playing (ready and PlayWhenReady) advances the position by the game clock.
    public class SimpleExoPlayer : Java.Lang.Object
    {
        private const long TimeUnset = long.MinValue + 1;

        private readonly object gate = new object();
        private readonly List<IPlayerEventListener> listeners = new List<IPlayerEventListener>();
        private int state = 1;
        private bool playWhenReady;
        private long duration = TimeUnset;
        private double position;
        private DateTime since;
        private int preparation;
        private bool released;

        internal SimpleExoPlayer()
        {
        }

        public bool PlayWhenReady
        {
            get
            {
                return playWhenReady;
            }
            set
            {
                lock (gate)
                {
                    position = Position();
                    since = Stubs.Hosting.GameClock.UtcNow;
                    playWhenReady = value;
                }
            }
        }

        public int RepeatMode { get; set; }

        public float Volume { get; set; } = 1f;

        public long Duration
        {
            get { return duration; }
        }

        public long CurrentPosition
        {
            get
            {
                lock (gate)
                {
                    return (long)Position();
                }
            }
        }

        public void AddListener(IPlayerEventListener listener)
        {
            lock (gate)
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(IPlayerEventListener listener)
        {
            lock (gate)
            {
                listeners.Remove(listener);
            }
        }

        public void Prepare(IMediaSource mediaSource)
        {
            int expected;
            lock (gate)
            {
                expected = ++preparation;
                state = 2;
                duration = TimeUnset;
                position = 0;
                since = Stubs.Hosting.GameClock.UtcNow;
            }
            Notify(l => l.OnPlayerStateChanged(playWhenReady, 2));
            Device.Post(() => Load(((ExtractorMediaSource)mediaSource).Uri, expected));
        }

        public void SeekTo(long positionMs)
        {
            lock (gate)
            {
                position = duration == TimeUnset ? Math.Max(0, positionMs) : Math.Max(0, Math.Min(positionMs, duration));
                since = Stubs.Hosting.GameClock.UtcNow;
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                preparation++;
                position = Position();
                state = 1;
            }
            Notify(l => l.OnPlayerStateChanged(playWhenReady, 1));
        }

        public void Release()
        {
            lock (gate)
            {
                preparation++;
                released = true;
                state = 1;
                listeners.Clear();
            }
        }

        private void Load(global::Android.Net.Uri uri, int expected)
        {
            int ms;
            string error = null;
            try
            {
                ms = AudioData.DurationMs(AudioData.Read(Path(uri), 0, -1));
                if (ms < 0)
                {
                    error = "None of the available extractors could read the stream.";
                }
            }
            catch (Exception e)
            {
                ms = -1;
                error = e.Message;
            }
            lock (gate)
            {
                if (released || expected != preparation)
                {
                    return;
                }
                state = error == null ? 3 : 1;
                duration = error == null ? ms : TimeUnset;
                since = Stubs.Hosting.GameClock.UtcNow;
            }
            if (error != null)
            {
                var exception = new ExoPlaybackException(error);
                Notify(l => l.OnPlayerError(exception));
                Notify(l => l.OnPlayerStateChanged(playWhenReady, 1));
            }
            else
            {
                Notify(l => l.OnPlayerStateChanged(playWhenReady, 3));
            }
        }

        // asset:/// names an asset of the app; file:// or a bare path a file.
        private static string Path(global::Android.Net.Uri uri)
        {
            if (uri.Scheme == "asset")
            {
                return global::Android.Content.Res.AssetManager.Find(uri.Path.TrimStart('/'));
            }
            if (uri.Scheme == null || uri.Scheme == "file")
            {
                return uri.Path;
            }
            throw new Java.IO.IOException("No data source for " + uri);
        }

        private double Position()
        {
            if (state != 3 || !playWhenReady)
            {
                return position;
            }
            double now = position + (Stubs.Hosting.GameClock.UtcNow - since).TotalMilliseconds;
            if (RepeatMode != 0)
            {
                return duration > 0 ? now % duration : 0;
            }
            return Math.Min(now, duration);
        }

        private void Notify(Action<IPlayerEventListener> call)
        {
            IPlayerEventListener[] current;
            lock (gate)
            {
                current = listeners.ToArray();
            }
            foreach (IPlayerEventListener listener in current)
            {
                call(listener);
            }
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Source
{
    public interface IMediaSource
    {
    }

    public class ExtractorMediaSource : Java.Lang.Object, IMediaSource
    {
        private ExtractorMediaSource(global::Android.Net.Uri uri)
        {
            Uri = uri;
        }

        internal global::Android.Net.Uri Uri { get; }

        public class Factory : Java.Lang.Object
        {
            public Factory(Upstream.IDataSourceFactory dataSourceFactory)
            {
            }

            public ExtractorMediaSource CreateMediaSource(global::Android.Net.Uri uri)
            {
                return new ExtractorMediaSource(uri);
            }
        }
    }

    public class TrackGroupArray : Java.Lang.Object
    {
        private TrackGroupArray()
        {
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Trackselection
{
    public class FixedTrackSelection : Java.Lang.Object
    {
        private FixedTrackSelection()
        {
        }

        public class Factory : Java.Lang.Object
        {
        }
    }

    public class DefaultTrackSelector : Java.Lang.Object
    {
        public DefaultTrackSelector(FixedTrackSelection.Factory trackSelectionFactory)
        {
        }
    }

    public class TrackSelectionArray : Java.Lang.Object
    {
        private TrackSelectionArray()
        {
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Upstream
{
    public interface IDataSourceFactory
    {
    }

    public class DefaultDataSourceFactory : Java.Lang.Object, IDataSourceFactory
    {
        public DefaultDataSourceFactory(global::Android.Content.Context context, string userAgent)
        {
        }
    }
}

namespace Com.Google.Android.Exoplayer2.Util
{
    public static class Util
    {
        // "<app>/<versionName> (Linux;Android <release>) ExoPlayerLib/<version>", as ExoPlayer builds it.
        public static string GetUserAgent(global::Android.Content.Context context, string applicationName)
        {
            string version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            return applicationName + "/" + version + " (Linux;Android " + AndroidRelease(Device.SdkInt) + ") ExoPlayerLib/2.9.6";
        }

        private static string AndroidRelease(int sdk)
        {
            switch (sdk)
            {
                case 19: return "4.4";
                case 21: return "5.0";
                case 22: return "5.1";
                case 23: return "6.0";
                case 24: return "7.0";
                case 25: return "7.1";
                case 26: return "8.0";
                case 27: return "8.1";
                case 28: return "9";
                case 29: return "10";
                case 30: return "11";
                default: return "API " + sdk;
            }
        }
    }
}
