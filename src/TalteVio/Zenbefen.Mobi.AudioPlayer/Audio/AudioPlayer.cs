/*
 * Wraps an ISound that is chosen by Android OS version, and forwards volume, looping, pitch,
 * duration and playback calls to it. Create picks the backing sound once. The instance members
 * after it all read or write that same sound, so Create must run before any of them, and Dispose
 * releases it.
 */
using System;
using Android.Media;
using AudioPlayback;
using AudioContracts;
using SoundEffects;

namespace Audio
{
    internal class AudioPlayer : IDisposable
    {
        /// <summary>
        /// Only Create assigns this field, and the instance members dereference it with no null
        /// check.
        /// </summary>
        private AudioContracts.ISound sound;

        public float Volume
        {
            get
            {
                return sound.GetVolume();
            }
            set
            {
                sound.SetVolume(value);
            }
        }

        public void SetVolume(float value) => Volume = value;
        public void PlayAtVolume(float value) => Volume = value;

        public bool Looping
        {
            get
            {
                return sound.GetLooped();
            }
            set
            {
                sound.SetLooped(value);
            }
        }

        public void SetLooping(bool value) => Looping = value;
        /// <summary>
        /// SetFliped sets Looping, as SetLooping and SetLoop do.
        /// </summary>
        public void SetFliped(bool value) => Looping = value;
        public void SetLoop(bool value) => Looping = value;

        public float Duration
        {
            get
            {
                return sound.Duration;
            }
        }

        /// <summary>
        /// Position reads and writes the sound's pitch rather than a playback offset, and SetSpeed
        /// goes through it as well.
        /// </summary>
        public float Position
        {
            get
            {
                return sound.GetPitch();
            }
            set
            {
                sound.SetPitch(value);
            }
        }

        public void SetSpeed(float value) => Position = value;

        private static AudioPlayer instance;

        /// <summary>
        /// Only a count above one turns looping on: 0 or 1 gives a non-looping sound and 3 gives a
        /// looping one. The count itself is not kept.
        /// </summary>
        public static AudioPlayer CreateRepeating(string filename, int repeatCount)
        {
            return Create(filename, repeatCount > 1);
        }

        public static AudioPlayer Create(string filename, bool loop = true)
        {
            AudioPlayer r = new AudioPlayer();
            // Devices below API level 26 (Android O) load through SoundEffect2, and newer ones get
            // their sound from SoundPlayer.CreateSoundPool. Both receive the same loop flag.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
            {
                r.sound = SoundEffects.SoundEffect2.Load(filename, loop);
            }
            else
            {
                r.sound = AudioPlayback.SoundPlayer.CreateSoundPool(filename, loop);
            }
            return r;
        }

        /// <summary>
        /// Here "ready" means whatever the sound's CheckPlaying reports.
        /// </summary>
        public bool IsReady()
        {
            return sound.CheckPlaying();
        }

        public bool IsPlaying
        {
            get
            {
                return sound.IsPlaying;
            }
        }

        public void Play()
        {
            sound.Play();
        }

        public void Stop()
        {
            sound.Stop();
        }

        /// <summary>
        /// Releases only the sound, and the player keeps its reference to it.
        /// </summary>
        public void Dispose()
        {
            sound.Dispose();
        }

        internal static bool IsInstanceNull()
        {
            return instance == null;
        }

        internal static AudioPlayer GetInstance()
        {
            return instance;
        }
    }
}
