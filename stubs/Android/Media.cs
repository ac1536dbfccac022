// Stand-in for Mono.Android: Android.Media (MediaPlayer, SoundPool, AudioAttributes and their enums). No sound is
// made: the players keep the state the app reads, and time passes by the game clock (Stubs.Hosting.GameClock).
using System;
using System.Collections.Generic;
using System.Threading;
using Stubs.Hosting;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3,
    }

    public enum AudioUsageKind
    {
        Media = 1,
    }

    public enum AudioContentType
    {
        Music = 2,
    }

    public class AudioAttributes : Java.Lang.Object
    {
        private AudioAttributes(AudioUsageKind usage, AudioContentType contentType)
        {
            Usage = usage;
            ContentType = contentType;
        }

        internal AudioUsageKind Usage { get; }

        internal AudioContentType ContentType { get; }

        public class Builder : Java.Lang.Object
        {
            private AudioUsageKind usage;
            private AudioContentType contentType;

            public Builder SetUsage(AudioUsageKind usage)
            {
                this.usage = usage;
                return this;
            }

            public Builder SetContentType(AudioContentType contentType)
            {
                this.contentType = contentType;
                return this;
            }

            public AudioAttributes Build()
            {
                return new AudioAttributes(usage, contentType);
            }
        }
    }

    // Android's MediaPlayer state machine (idle, initialized, prepared, started, paused, completed, end). The
    // duration comes from the data source's headers; a started player advances with the game clock and, unless
    // looping, completes at its end: it starts the next player set with SetNextMediaPlayer and calls the
    // completion listener, on the main-thread queue as Android does on the app's looper.
    public class MediaPlayer : Java.Lang.Object
    {
        private enum State
        {
            Idle,
            Initialized,
            Prepared,
            Started,
            Paused,
            Completed,
            End,
        }

        private readonly object gate = new object();
        private State state = State.Idle;
        private byte[] data;
        private int duration = -1;
        private double position;
        private DateTime startedAt;
        private bool looping;
        private float leftVolume = 1f;
        private float rightVolume = 1f;
        private IOnCompletionListener completionListener;
        private MediaPlayer nextPlayer;
        private GameClock.Alarm completionTimer;
        private int generation;
        private string source;

        public MediaPlayer()
        {
            Speaker.Add(this, p => p.Describe());
        }

        public interface IOnCompletionListener
        {
            void OnCompletion(MediaPlayer mp);
        }

        // Raw resources: the app has none (src/Resources holds no raw folder), and Android answers null when it
        // can't create the player.
        public static MediaPlayer Create(Android.Content.Context context, int resid)
        {
            return null;
        }

        public bool IsPlaying
        {
            get
            {
                lock (gate)
                {
                    Check(state != State.End, "isPlaying");
                    return state == State.Started;
                }
            }
        }

        public bool Looping
        {
            get
            {
                return looping;
            }
            set
            {
                lock (gate)
                {
                    if (state == State.Started)
                    {
                        position = Position();
                        startedAt = Stubs.Hosting.GameClock.UtcNow;
                    }
                    looping = value;
                    ScheduleCompletion();
                }
            }
        }

        public int Duration
        {
            get
            {
                lock (gate)
                {
                    Check(state != State.End, "getDuration");
                    return state == State.Idle || state == State.Initialized ? -1 : duration;
                }
            }
        }

        public int CurrentPosition
        {
            get
            {
                lock (gate)
                {
                    Check(state != State.End, "getCurrentPosition");
                    return (int)Position();
                }
            }
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            if (fd.Closed)
            {
                throw new Java.IO.IOException("setDataSourceFD failed.: status=0x80000000");
            }
            SetData(AudioData.Read(fd.FilePath, offset, length));
            source = fd.FilePath;
        }

        public void SetDataSource(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                throw new Java.IO.IOException("setDataSource failed.: status=0x80000000");
            }
            SetData(AudioData.Read(path, 0, -1));
            source = path;
        }

        // Unknown or damaged data fails here, as a decoder would.
        public void Prepare()
        {
            lock (gate)
            {
                Check(state == State.Initialized, "prepare");
                int ms = AudioData.DurationMs(data);
                if (ms < 0)
                {
                    throw new Java.IO.IOException("Prepare failed.: status=0x1");
                }
                duration = ms;
                data = null;
                position = 0;
                state = State.Prepared;
            }
        }

        public void Start()
        {
            lock (gate)
            {
                Check(state == State.Prepared || state == State.Started || state == State.Paused || state == State.Completed, "start");
                if (state == State.Started)
                {
                    return;
                }
                if (state == State.Completed)
                {
                    position = 0;
                }
                state = State.Started;
                startedAt = Stubs.Hosting.GameClock.UtcNow;
                ScheduleCompletion();
            }
        }

        public void Pause()
        {
            lock (gate)
            {
                Check(state == State.Started || state == State.Paused || state == State.Completed, "pause");
                if (state == State.Started)
                {
                    position = Position();
                    state = State.Paused;
                    ScheduleCompletion();
                }
            }
        }

        public void SeekTo(int msec)
        {
            lock (gate)
            {
                Check(state == State.Prepared || state == State.Started || state == State.Paused || state == State.Completed, "seekTo");
                position = Math.Max(0, Math.Min(msec, duration));
                startedAt = Stubs.Hosting.GameClock.UtcNow;
                ScheduleCompletion();
            }
        }

        public void SetVolume(float leftVolume, float rightVolume)
        {
            lock (gate)
            {
                Check(state != State.End, "setVolume");
                this.leftVolume = leftVolume;
                this.rightVolume = rightVolume;
            }
        }

        public event EventHandler Completion;

        public void SetOnCompletionListener(IOnCompletionListener listener)
        {
            completionListener = listener;
        }

        public void SetNextMediaPlayer(MediaPlayer next)
        {
            lock (gate)
            {
                Check(state != State.End, "setNextMediaPlayer");
                nextPlayer = next;
            }
        }

        public void Reset()
        {
            lock (gate)
            {
                Check(state != State.End, "reset");
                state = State.Idle;
                data = null;
                duration = -1;
                position = 0;
                ScheduleCompletion();
            }
        }

        public void Release()
        {
            lock (gate)
            {
                state = State.End;
                data = null;
                nextPlayer = null;
                completionListener = null;
                ScheduleCompletion();
            }
        }

        // For the host's `show`: a started or paused player.
        private string Describe()
        {
            lock (gate)
            {
                if (state != State.Started && state != State.Paused)
                {
                    return null;
                }
                return Speaker.Line("MediaPlayer", Speaker.Source(source), state == State.Started, Position() / 1000.0, duration / 1000.0, leftVolume, looping);
            }
        }

        private void SetData(byte[] bytes)
        {
            lock (gate)
            {
                Check(state == State.Idle, "setDataSource");
                data = bytes;
                state = State.Initialized;
            }
        }

        private double Position()
        {
            if (state != State.Started)
            {
                return position;
            }
            double now = position + (Stubs.Hosting.GameClock.UtcNow - startedAt).TotalMilliseconds;
            if (looping)
            {
                return duration > 0 ? now % duration : 0;
            }
            return Math.Min(now, duration);
        }

        // (Re)arms the completion for a started, non-looping player; any earlier one no longer counts.
        private void ScheduleCompletion()
        {
            generation++;
            completionTimer?.Dispose();
            completionTimer = null;
            if (state != State.Started || looping)
            {
                return;
            }
            int expected = generation;
            double remaining = Math.Max(0, duration - Position());
            completionTimer = GameClock.After(remaining, () => Device.Post(() => Complete(expected)));
        }

        private void Complete(int expected)
        {
            MediaPlayer next;
            IOnCompletionListener listener;
            lock (gate)
            {
                if (expected != generation || state != State.Started)
                {
                    return;
                }
                state = State.Completed;
                position = duration;
                completionTimer?.Dispose();
                completionTimer = null;
                next = nextPlayer;
                listener = completionListener;
            }
            if (next != null)
            {
                next.Start();
            }
            if (listener != null)
            {
                listener.OnCompletion(this);
            }
            Completion?.Invoke(this, EventArgs.Empty);
        }

        private static void Check(bool valid, string call)
        {
            if (!valid)
            {
                throw new Java.Lang.IllegalStateException(call + " called in an invalid state");
            }
        }
    }

    // Samples load in the background: Load answers a sample id at once, and the load completes on the main-thread
    // queue (the listener hears of it there). Play answers 0 for a sample that isn't loaded, else a new stream id;
    // a stream ends after its sample's duration times its plays, divided by its rate, unless it loops forever.
    public class SoundPool : Java.Lang.Object
    {
        private readonly object gate = new object();
        private readonly int maxStreams;
        private readonly Dictionary<int, int> loadedDurations = new Dictionary<int, int>();
        private readonly Dictionary<int, string> sources = new Dictionary<int, string>();
        private readonly List<PoolStream> streams = new List<PoolStream>();
        private IOnLoadCompleteListener loadListener;
        private int lastSampleId;
        private int lastStreamId;
        private bool released;

        public SoundPool(int maxStreams, Stream streamType, int srcQuality)
        {
            this.maxStreams = maxStreams;
            Speaker.Add(this, p => p.Describe());
        }

        public interface IOnLoadCompleteListener
        {
            void OnLoadComplete(SoundPool soundPool, int sampleId, int status);
        }

        public void SetOnLoadCompleteListener(IOnLoadCompleteListener listener)
        {
            loadListener = listener;
        }

        public int Load(Android.Content.Res.AssetFileDescriptor afd, int priority)
        {
            int sampleId;
            int duration = -1;
            lock (gate)
            {
                sampleId = ++lastSampleId;
                sources[sampleId] = afd.FileDescriptor.FilePath;
            }
            if (!afd.FileDescriptor.Closed)
            {
                duration = AudioData.DurationMs(AudioData.Read(afd.FileDescriptor.FilePath, afd.StartOffset, afd.Length));
            }
            Device.Post(() =>
            {
                IOnLoadCompleteListener listener;
                lock (gate)
                {
                    if (released)
                    {
                        return;
                    }
                    if (duration >= 0)
                    {
                        loadedDurations[sampleId] = duration;
                    }
                    listener = loadListener;
                }
                if (listener != null)
                {
                    listener.OnLoadComplete(this, sampleId, duration >= 0 ? 0 : 1);
                }
            });
            return sampleId;
        }

        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            lock (gate)
            {
                int duration;
                if (released || !loadedDurations.TryGetValue(soundID, out duration))
                {
                    return 0;
                }
                DateTime now = Stubs.Hosting.GameClock.UtcNow;
                streams.RemoveAll(s => s.Ended(now));
                if (streams.Count >= maxStreams)
                {
                    // The lowest-priority (then oldest) stream makes room, unless the new one ranks lower still.
                    PoolStream lowest = streams[0];
                    foreach (PoolStream s in streams)
                    {
                        if (s.Priority < lowest.Priority)
                        {
                            lowest = s;
                        }
                    }
                    if (priority < lowest.Priority)
                    {
                        return 0;
                    }
                    streams.Remove(lowest);
                }
                var stream = new PoolStream(++lastStreamId, duration, priority, loop, rate, now);
                stream.Source = sources[soundID];
                stream.LeftVolume = leftVolume;
                stream.RightVolume = rightVolume;
                streams.Add(stream);
                return stream.Id;
            }
        }

        public void SetVolume(int streamID, float leftVolume, float rightVolume)
        {
            lock (gate)
            {
                PoolStream stream = Find(streamID);
                if (stream != null)
                {
                    stream.LeftVolume = leftVolume;
                    stream.RightVolume = rightVolume;
                }
            }
        }

        public void SetRate(int streamID, float rate)
        {
            lock (gate)
            {
                PoolStream stream = Find(streamID);
                if (stream != null)
                {
                    stream.SetRate(Math.Max(0.5f, Math.Min(2f, rate)), Stubs.Hosting.GameClock.UtcNow);
                }
            }
        }

        public void Stop(int streamID)
        {
            lock (gate)
            {
                PoolStream stream = Find(streamID);
                if (stream != null)
                {
                    streams.Remove(stream);
                }
            }
        }

        public void Release()
        {
            lock (gate)
            {
                released = true;
                streams.Clear();
                loadedDurations.Clear();
                loadListener = null;
            }
        }

        // For the host's `show`: the streams that play.
        private string Describe()
        {
            lock (gate)
            {
                DateTime now = Stubs.Hosting.GameClock.UtcNow;
                var lines = new List<string>();
                foreach (PoolStream s in streams)
                {
                    if (!s.Ended(now))
                    {
                        lines.Add(Speaker.Line("SoundPool", Speaker.Source(s.Source), true, s.Played(now) / 1000.0, s.Duration / 1000.0, s.LeftVolume, s.Looping));
                    }
                }
                return lines.Count > 0 ? string.Join("\n", lines) : null;
            }
        }

        private PoolStream Find(int streamID)
        {
            lock (gate)
            {
                PoolStream found = streams.Find(s => s.Id == streamID);
                return found != null && !found.Ended(Stubs.Hosting.GameClock.UtcNow) ? found : null;
            }
        }

        public class Builder : Java.Lang.Object
        {
            private int maxStreams = 1;

            public Builder SetAudioAttributes(AudioAttributes attributes)
            {
                return this;
            }

            public Builder SetMaxStreams(int maxStreams)
            {
                this.maxStreams = maxStreams;
                return this;
            }

            public SoundPool Build()
            {
                return new SoundPool(maxStreams, Stream.Music, 0);
            }
        }

        private sealed class PoolStream
        {
            private readonly int duration;
            private readonly int loop;
            private double playedMs;
            private DateTime since;
            private float rate;

            internal PoolStream(int id, int duration, int priority, int loop, float rate, DateTime now)
            {
                Id = id;
                Priority = priority;
                this.duration = duration;
                this.loop = loop;
                this.rate = Math.Max(0.5f, Math.Min(2f, rate));
                since = now;
            }

            internal int Id { get; }

            internal int Priority { get; }

            internal string Source { get; set; }

            internal int Duration
            {
                get { return duration; }
            }

            internal bool Looping
            {
                get { return loop < 0; }
            }

            // Where in its sample the stream is (milliseconds).
            internal double Played(DateTime now)
            {
                double played = playedMs + (now - since).TotalMilliseconds * rate;
                return duration > 0 ? played % duration : 0;
            }

            internal float LeftVolume { get; set; }

            internal float RightVolume { get; set; }

            internal void SetRate(float newRate, DateTime now)
            {
                playedMs += (now - since).TotalMilliseconds * rate;
                since = now;
                rate = newRate;
            }

            internal bool Ended(DateTime now)
            {
                if (loop < 0)
                {
                    return false;
                }
                double played = playedMs + (now - since).TotalMilliseconds * rate;
                return played >= (double)duration * (loop + 1);
            }
        }
    }
}
