// Stand-in for MonoGame's Android build: Microsoft.Xna.Framework.Audio: SoundEffect, SoundEffectInstance,
// SoundState, AudioChannels. There is no sound device. A sound effect is made from 16-bit PCM bytes and knows its
// duration from their length; an instance keeps its state, volume, pitch and looping, and plays on the game clock
// (Stubs.Hosting.GameClock: a sound lasts as many frames as its duration): a playing instance that does not loop turns
// Stopped once its duration has passed, at the rate its pitch gives (2^pitch, pitch in octaves).
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioChannels
    {
        Mono = 1,
        Stereo = 2
    }

    public enum SoundState
    {
        Playing = 0,
        Stopped = 2
    }

    public sealed class SoundEffect : IDisposable
    {
        private static float masterVolume = 1f;

        private readonly TimeSpan duration;
        private bool isDisposed;

        public SoundEffect(byte[] buffer, int sampleRate, AudioChannels channels)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (sampleRate < 8000 || sampleRate > 48000)
            {
                throw new ArgumentOutOfRangeException("sampleRate");
            }
            if (channels != AudioChannels.Mono && channels != AudioChannels.Stereo)
            {
                throw new ArgumentOutOfRangeException("channels");
            }
            int blockAlign = 2 * (int)channels;
            if (buffer.Length % blockAlign != 0)
            {
                throw new ArgumentException("Buffer length does not match format alignment", "buffer");
            }
            duration = TimeSpan.FromTicks(buffer.Length * TimeSpan.TicksPerSecond / ((long)blockAlign * sampleRate));
        }

        public static float MasterVolume
        {
            get { return masterVolume; }
            set
            {
                if (value < 0f || value > 1f)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                masterVolume = value;
            }
        }

        public TimeSpan Duration
        {
            get { return duration; }
        }

        public SoundEffectInstance CreateInstance()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException("SoundEffect");
            }
            return new SoundEffectInstance(duration);
        }

        public void Dispose()
        {
            isDisposed = true;
        }
    }

    public class SoundEffectInstance : IDisposable
    {
        

        private readonly object gate = new object();
        private readonly TimeSpan duration;
        private SoundState state = SoundState.Stopped;
        private TimeSpan playedBeforeMark;
        private TimeSpan mark;
        private float volume = 1f;
        private float pitch;
        private bool isLooped;
        private bool isDisposed;

        internal SoundEffectInstance(TimeSpan duration)
        {
            this.duration = duration;
            Stubs.Hosting.Speaker.Add(this, i => i.Describe());
        }

        // For the host's `show`: a playing instance.
        private string Describe()
        {
            if (isDisposed || State != SoundState.Playing)
            {
                return null;
            }
            double played;
            lock (gate)
            {
                played = Played().TotalSeconds;
            }
            double length = duration.TotalSeconds;
            return Stubs.Hosting.Speaker.Line("SoundEffectInstance", null, true, length > 0 ? played % length : 0, length, volume, isLooped);
        }

        public SoundState State
        {
            get
            {
                lock (gate)
                {
                    if (state == SoundState.Playing && !isLooped && Played() >= duration)
                    {
                        state = SoundState.Stopped;
                    }
                    return state;
                }
            }
        }

        public float Volume
        {
            get { return volume; }
            set
            {
                if (value < 0f || value > 1f)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                volume = value;
            }
        }

        public float Pitch
        {
            get { return pitch; }
            set
            {
                if (value < -1f || value > 1f)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                lock (gate)
                {
                    // What played so far played at the old rate.
                    playedBeforeMark = Played();
                    mark = Stubs.Hosting.GameClock.Elapsed;
                    pitch = value;
                }
            }
        }

        public bool IsLooped
        {
            get { return isLooped; }
            set { isLooped = value; }
        }

        public void Play()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException("SoundEffectInstance");
            }
            if (State == SoundState.Playing)
            {
                return;
            }
            lock (gate)
            {
                state = SoundState.Playing;
                playedBeforeMark = TimeSpan.Zero;
                mark = Stubs.Hosting.GameClock.Elapsed;
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                state = SoundState.Stopped;
            }
        }

        public void Dispose()
        {
            Stop();
            isDisposed = true;
        }

        // How much of the sound has played since Play, at the current rate since the last mark.
        private TimeSpan Played()
        {
            if (state != SoundState.Playing)
            {
                return playedBeforeMark;
            }
            double rate = Math.Pow(2.0, pitch);
            return playedBeforeMark + TimeSpan.FromTicks((long)((Stubs.Hosting.GameClock.Elapsed - mark).Ticks * rate));
        }
    }
}
