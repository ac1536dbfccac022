/*
 * Plays one sound on Android through the Microsoft.Xna.Framework.Audio SoundEffect API, with the
 * sound data loaded on a background thread. CreateSoundPool builds the player and starts a thread
 * that calls LoadSoundEffect. LoadSoundEffect reads a gzip cache file from the app cache
 * directory, or else decodes the Vorbis asset to 16-bit PCM and writes that cache. A Play call
 * made before loading ends only sets playRequested, and the loader thread calls Play once the
 * effect is ready, unless Stop has cleared the flag by then. Play reuses SoundEffectInstance
 * objects from a small pool in turn, copying the stored volume, loop and pitch onto the instance
 * it starts.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Android.App;
using ExtensionMethods;
using Microsoft.Xna.Framework.Audio;
using Xamarin.Essentials;

namespace AudioPlayback
{
    class SoundPlayer : AudioContracts.ISound, IDisposable
    {
        /// <summary>
        /// Stays null until the loader thread assigns it, and is set back to null by
        /// DisposeResources, so Play, Stop and Duration all check it first.
        /// </summary>
        private SoundEffect soundEffect;
        protected string FileName;
        /// <summary>
        /// The list Capacity, 5 or 1 as set by CreateSoundPool, is the number of slots; Play adds
        /// instances only while Count is below Capacity, so the capacity does not grow.
        /// </summary>
        protected List<SoundEffectInstance> Pool;
        /// <summary>
        /// Next slot to reuse once the pool is full; it wraps modulo Pool.Capacity.
        /// </summary>
        protected int PoolIndex;
        protected SoundEffectInstance CurrentInstance;
        protected double Progress;
        private bool isLoading, playRequested, isLooped;
        /// <summary>
        /// Pitch is kept as a ratio; Play and SetPitch apply its natural log, clamped to [-1, 1].
        /// </summary>
        private float volume, pitch;
        private bool isNullSound;

        public float GetVolume()
        {
            return volume;
        }
        public void SetVolume(float value)
        {
            // The loops act as a clamp to [0, 1]: 1.4 becomes 1 and -0.2 becomes 0.
            while (value > 1)
                value = 1;
            while (value < 0)
                value = 0;
            volume = value;

            if (CurrentInstance != null)
                CurrentInstance.Volume = value;
        }

        public bool GetLooped()
        {
            return isLooped;
        }
        public void SetLooped(bool value)
        {
            if (value == isLooped)
                return;

            isLooped = value;
            if (CurrentInstance != null)
                CurrentInstance.IsLooped = value;

            // A change restarts playback: every pooled instance stops and Play starts one again
            // with the new loop setting, whether or not the sound was playing.
            Stop();
            Play();
        }

        public float GetPitch()
        {
            return pitch;
        }
        public void SetPitch(float value)
        {
            pitch = value;
            if (CurrentInstance == null)
                return;

            // Converts the ratio to the instance's [-1, 1] range: 1 gives 0, 2 gives about 0.69,
            // and 0.25 gives about -1.39, which is clamped to -1.
            var clampedPitch = (float)Math.Log(value);

            while (clampedPitch > 1)
                    clampedPitch = 1;
            while (clampedPitch < -1)
                    clampedPitch = -1;

            CurrentInstance.Pitch = clampedPitch;
        }

        /// <summary>
        /// Holds the names currently being loaded; TryAdd succeeds for only one caller per name, so
        /// it serves as a per-file lock, and each return statement below removes the key.
        /// </summary>
        private static ConcurrentDictionary<string, bool> loadingFiles = new ConcurrentDictionary<string, bool>();
        private static SoundEffect LoadSoundEffect(string fileName)
        {
            fileName = Path.GetFileNameWithoutExtension(fileName) + ".bin";

            // Another thread is loading the same file, so this one waits in 10 ms steps until that
            // key is removed.
            while (!loadingFiles.TryAdd(fileName, true))
            {
                Randomness.AppUtilities.InitializeLogging(fileName + " was blocking thread");
                Thread.Sleep(10);
            }

            var cacheDir = new Android.Content.ContextWrapper(ResourceCache.CurrentActivity).CacheDir.AbsolutePath;
            var cachePath = Path.Combine(cacheDir, fileName);

            try
            {
                // Cache layout: gzip stream holding sample rate (Int32), data length in bytes
                // (Int32), channel count (byte), then the PCM bytes, matching the writer further
                // down.
                if (File.Exists(cachePath + ".tmp"))
                {
                BinaryReader reader = null;
                    try
                    {
                        reader = new BinaryReader(new GZipStream(File.Open(cachePath + ".tmp", FileMode.Open), CompressionMode.Decompress));
                        var cachedSampleRate = reader.ReadInt32();
                        var cachedLength = reader.ReadInt32();
                        var cachedChannels = reader.ReadByte();
                        var cachedData = reader.ReadBytes(cachedLength);

                        var cachedEffect = new SoundEffect(cachedData, cachedSampleRate, cachedChannels == 1 ? AudioChannels.Mono : AudioChannels.Stereo);
                        
                        loadingFiles.TryRemove(fileName, out _);
                        return cachedEffect;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }
            }
            catch
            {
            }
            
            // Any failure while reading the cache is swallowed above, so control reaches here and
            // the sound is decoded from the asset instead.
            MemoryStream stream;

            try
            {
                stream = new MemoryStream();
                // Copies the packaged asset into memory in 32 KB chunks so the Vorbis reader works
                // on a seekable stream.
                using (var asset = Android.App.Application.Context.Assets.Open("Content/" + fileName))
                {
                    byte[] buffer = new byte[32768];
                    int read;
                    while ((read = asset.Read(buffer, 0, buffer.Length)) > 0)
                        stream.Write(buffer, 0, read);
                }
            }
            catch
            {
                loadingFiles.TryRemove(fileName, out _);
                return null;
            }

            stream.Position = 0;

            int channels, sampleRate;
            byte[] data;
            try
            {
            using (var vorbis = new NVorbis.VorbisReader(stream, true))
            {
                channels = vorbis.Channels;
                sampleRate = vorbis.SampleRate;
                // TotalSamples counts frames, so multiplying by channels gives the number of
                // interleaved float values.
                var totalSamples = vorbis.TotalSamples * channels;
                var samples = new float[totalSamples];

                var offset = 0;
                // Reads about 0.2 seconds at a time: stereo at 44100 Hz gives 2 * 44100 / 5 =
                // 17640 values per call, trimmed at the end so the read never passes the array.
                var count = channels * sampleRate / 5;
                if (count > totalSamples)
                    count = (int)totalSamples;

                int samplesRead;
                while ((samplesRead = vorbis.ReadSamples(samples, offset, count)) > 0)
                {
                    offset += samplesRead;
                    if (offset + count > totalSamples)
                        count = (int)(totalSamples - offset);
                }

                data = new byte[totalSamples * 2];
                for (long i = 0; i < totalSamples; i++)
                {
                    // Scales [-1, 1] floats to 16-bit values and clamps: 1.0 gives 32768, which is
                    // clamped to 32767, and -1.0 gives -32768.
                    var sample = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, samples[i] * 32768f));
                    var bytes = BitConverter.GetBytes(sample);
                    // Stores each value as two bytes in BitConverter order, the first byte at the
                    // lower index.
                    data[i * 2 + 1] = bytes[1];
                    data[i * 2] = bytes[0];
                }
            }
            }
            catch
            {
                stream.Dispose();
                loadingFiles.TryRemove(fileName, out _);
                return null;
            }

            // A channel count of 1 gives Mono; every other count is treated as Stereo.
            var effect = new SoundEffect(data, sampleRate, channels == 1 ? AudioChannels.Mono : AudioChannels.Stereo);
            stream.Dispose();

            try
            {
            // Failure to write the cache is ignored; the decoded effect is still returned and the
            // next load decodes the asset again.
            using (var writer = new BinaryWriter(new GZipStream(File.Open(cachePath + ".tmp", FileMode.Create), CompressionMode.Compress)))
            {
                writer.Write((uint)sampleRate);
                writer.Write((uint)data.Length);
                writer.Write((byte)channels);
                writer.Write(data);
            }
            }
            catch
            {
            }

            loadingFiles.TryRemove(fileName, out _);
            return effect;
        }

        public bool CheckPlaying()
        {
            return IsPlaying;
        }

        public bool IsPlaying
        {
            get
            {
                // While loading, a queued Play counts as playing so callers do not request it
                // twice.
                if (CurrentInstance != null)
                    return CurrentInstance.State == SoundState.Playing;
                else
                    if (isLoading)
                        return playRequested;
                return false;
            }
        }

        public float Duration
        {
            get
            {
                if (soundEffect != null)
                {
                    var duration = soundEffect.Duration;
                    // Returns seconds; before the effect loads, or after disposal, the fallback is
                    // 1.
                    return (float)(duration.TotalMilliseconds / 1000f);
                }

                return 1;
            }
        }

        public void Play()
        {
            if (isNullSound)
                return;

            if (soundEffect == null)
            {
                // The loader thread checks this flag after loading and calls Play then.
                playRequested = true;
                return;
            }

            // Once every slot holds an instance, the slot at PoolIndex is reused, stopping it if
            // it is still sounding; with 5 slots the sixth Play restarts the first instance.
            if (Pool.Count >= Pool.Capacity)
            {
                CurrentInstance = Pool[PoolIndex];
                if (CurrentInstance != null && CurrentInstance.State == SoundState.Playing)
                    CurrentInstance.Stop();
            }
            else
            {
                Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(42234) + FileName);
                CurrentInstance = soundEffect.CreateInstance();

                if (CurrentInstance == null)
                {
                    Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(42282) + FileName + Localization.ResourceStrings.DecryptResourceString(42298));
                    return;
                }

                Pool.Add(CurrentInstance);
            }

            if (CurrentInstance == null)
            {
                Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(42362));
                return;
            }

            PoolIndex = (PoolIndex + 1) % Pool.Capacity;

            // MasterVolume is static, so this resets the level for every SoundEffect, not only
            // this one.
            Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = 1f;

            CurrentInstance.IsLooped = isLooped;
            CurrentInstance.Volume = volume;
            var clampedPitch = (float)Math.Log(pitch);

            while (clampedPitch > 1)
                clampedPitch = 1;
            while (clampedPitch < -1)
                clampedPitch = -1;

            CurrentInstance.Pitch = clampedPitch;

            try
            {
                CurrentInstance.Play();
            }
            catch(Exception e)
            {
                Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(42282) + FileName + Localization.ResourceStrings.DecryptResourceString(42406) + e.Message);
            }
        }

        public void Stop()
        {
            // Clearing the flag also cancels a Play queued during loading.
            playRequested = false;
            if (soundEffect == null)
                return;

            if (Pool == null)
                return;

            if (Pool.Count <= 0)
                return;

            SoundEffectInstance instance;
            // Stops every pooled instance, not only CurrentInstance, since earlier plays may still
            // be sounding.
            for (var i = 0; i < Pool.Count; i++)
            {
                instance = Pool[i];
                if (instance != null && instance.State == SoundState.Playing)
                    instance.Stop();
            }
        }

        #region IDisposable

        public void Dispose()
        {
            playRequested = false;
            // Dispose of unmanaged resources.
            DisposeResources(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected void DisposeResources(bool disposing)
        {
            // Stops playback before disposing the effect and its instances, and sets the field to
            // null so later Play calls queue instead of using disposed data.
            if (soundEffect != null)
            {
                Stop();

                soundEffect.Dispose();
                soundEffect = null;
            }
            else
                Randomness.AppUtilities.InitializeLogging("Tried to dispose " + FileName + " which was null");

            if (Pool != null)
            {
                for (var i = 0; i < Pool.Count; i++)
                {
                    var instance = Pool[i];
                    if (instance != null)
                    {
                        instance.Dispose();
                    }
                }

                Pool.Clear();
            }
        }
        #endregion

        public static AudioContracts.ISound Create(string fileName, int maxInstances)
        {
            // Any maxInstances above 1 gives the 5-slot pool; 1 or less gives a single slot.
            return CreateSoundPool(fileName, maxInstances > 1);
        }

        public static AudioContracts.ISound CreateSoundPool(string fileName, bool pooled = true)
        {
            // Mirrors LoadSoundEffect's naming, so "hit.ogg" becomes "hit.bin" in both places.
            fileName = Path.GetFileNameWithoutExtension(fileName) + ".bin";
            Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(42138) + fileName);

            var player = new SoundPlayer
            {
                FileName = fileName
            };

            player.Pool = new List<SoundEffectInstance>(pooled ? 5 : 1);
            // Runs before any instance exists, so these only store defaults: volume 1, and pitch
            // 1, which becomes 0 after the log in Play.
            player.SetVolume(1);
            player.SetPitch(1);


            if (fileName.IsEqualToString("null"))
            {
                Randomness.AppUtilities.InitializeLogging("Attempted to play null sfx");
                // A null sound never loads, and Play returns at once for it.
                player.isNullSound = true;
                return player;
            }

            Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(42202) + fileName);

            player.isLoading = true;

            // Loads off the calling thread; fields set here are read by Play, Stop and IsPlaying
            // on other threads.
            new Thread(delegate()
            {
                player.soundEffect = LoadSoundEffect(fileName);

                player.isLoading = false;

                if (player.playRequested)
                {
                    player.playRequested = false;
                    player.Play();
                }
            }).Start();

            return player;
        }
    }
}
