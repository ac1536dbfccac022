/*
 * Plays one short audio asset through a SoundPool that each instance creates for itself. Load sets
 * full volume and normal rate, opens the asset under sfx/ as mp3, and measures its length once
 * into a static cache shared by all instances. It then queues the asset into the pool. Play starts
 * a stream or, while the sample is still loading, defers to PlayOnLoadListener; Stop ends the
 * stream or cancels that deferral. IsPlaying is estimated from the start time and the cached
 * length, and Dispose releases the pool.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using AudioContracts;
using Localization;
using PlaybackListeners;
using Randomness;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SoundEffects
{
	/// <summary>
	/// Sound effects
	/// </summary>
	class SoundEffect2 : ISoundEffect, IDisposable
	{
		protected string assetName;
		protected int priority;
		protected double position;
		/// <summary>
		/// Set by Play and cleared by Stop; null means not playing.
		/// </summary>
		private DateTime? PlayStartTime;
		private bool isLooped;
		private float volume;
		private float pitch;
		private int soundID;
		/// <summary>
		/// Audio file duration in milliseconds
		/// </summary>
		private int audioFileDuration;
		/// <summary>
		/// Stream returned by the last Play; zero means Play found the sample unloaded, and volume
		/// and rate changes then only update the fields.
		/// </summary>
		private int streamID;
		private bool disposed;
		/// <summary>
		/// Keeps a cache of audio file durations
		/// </summary>
		static Dictionary<string, int> audioFileDurationCache;
		/// <summary>
		/// Keeps track of sound pools we've already created for given file names. 
		/// </summary>
		static Dictionary<string, SoundPool> playerSoundPools;
		private SoundPool soundPool;

		static SoundEffect2()
		{
			// Keyed by the name passed to Load, not the resolved asset path; values are
			// milliseconds.
			audioFileDurationCache = new Dictionary<string, int>(200);
			playerSoundPools = new Dictionary<string, SoundPool>();
		}

		public static void ClearPoolCache()
		{
			playerSoundPools.Clear();
		}

		protected void InitializePool()
		{
			if (soundPool != null)
			{
				return;
			}

			// Both branches allow five simultaneous streams; older versions lack the builder and
			// use the stream-type constructor.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				CreatePoolWithAttributes();
			}
			else
			{
				CreateLegacyPool();
			}

		}
		protected void CreatePoolWithAttributes()
		{
			Android.Media.AudioAttributes attrs = new Android.Media.AudioAttributes.Builder()
				.SetUsage(AudioUsageKind.Media)
				.SetContentType(AudioContentType.Music)
				.Build();

			soundPool = new SoundPool.Builder()
				.SetAudioAttributes(attrs)
				.SetMaxStreams(5)
				.Build();
		}
		protected void CreateLegacyPool()
		{
			soundPool = new SoundPool(5, Android.Media.Stream.Music, 0);
		}


		public float GetVolume()
		{
			return volume;
		}

		public void SetVolume(float value)
		{
			// Clamps to 0–0.99, e.g. 1.5 becomes 0.99 and -0.2 becomes 0, then applies it to both
			// channels of the current stream.
			if (value > 0.99f)
			{
				value = 0.99f;
			}
			else if (value < 0)
			{
				value = 0f;
			}
			volume = value;
			if (streamID != 0)
			{
				soundPool.SetVolume(streamID, volume, volume);
			}
		}

		public bool IsLooping()
		{
			return isLooped;
		}

		public void SetLooping(bool value)
		{
			if (value == isLooped)
			{
				return;
			}
			// Restarts playback so the new loop setting takes effect; this also starts the sound
			// when it was stopped.
			isLooped = value;
			Stop();
			Play();
		}

		public bool GetLooped() => IsLooping();

		public void SetLooped(bool value) => SetLooping(value);


		public float Duration
		{
			get { return audioFileDuration; }
		}

		public float GetPlaybackRate()
		{
			return pitch;
		}

		public void SetPlaybackRate(float value)
		{
			pitch = value;
			if (streamID != 0)
			{
				soundPool.SetRate(streamID, pitch);
			}
		}

		public float GetPitch() => GetPlaybackRate();

		public void SetPitch(float value) => SetPlaybackRate(value);



		/// <summary>
		/// Acts as a factory method for this class
		/// </summary>
		public static SoundEffect2 LoadWithLoopCount(string fileName, int maxSimultaneousPlays)
		{

			// Only whether more than one play is wanted is kept, e.g. 1 gives false and 3 gives
			// true.
			return Load(fileName, maxSimultaneousPlays > 1);


		}

		/// <summary>
		/// Acts as a factory method for this class
		/// </summary>
		public static SoundEffect2 Load(string fileName, bool allowsParallelPlay = true)
		{
			SoundEffect2 sp;

			sp = new SoundEffect2();
			AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(42548) + fileName);
			sp.assetName = fileName;
			sp.SetVolume(1f);
			sp.SetPlaybackRate(1f);
			sp.PlayStartTime = null;
			AppUtilities.InitializeLogging("Sound effect created for " + fileName);
			sp.InitializePool();

			AssetManager assets = Application.Context.Assets;
			AssetFileDescriptor assd = null;
			try
			{
				// The given extension is replaced, so "boom.wav" opens sfx/boom.mp3.
				assd = assets.OpenFd("sfx/" + Path.GetFileNameWithoutExtension(fileName) + ".mp3");

				/// Lookup to eliminate use of media player
				audioFileDurationCache.TryGetValue(fileName, out sp.audioFileDuration);

				// A cache miss leaves zero here, so a cached zero is measured again.
				if (sp.audioFileDuration == 0)
				{
					/// If that didn't work, try the media player and then add it to the cache
					AppUtilities.InitializeLogging($"Duration is zero for {fileName}");

					using (var mp = new MediaPlayer())
					{
						mp.Reset();
						mp.SetDataSource(assd.FileDescriptor, assd.StartOffset, assd.Length);
						mp.Prepare();
						sp.audioFileDuration = mp.Duration;
						audioFileDurationCache[fileName] = mp.Duration;
						mp.Release();
					}
				}


				// Loading is asynchronous, so a Play before it finishes gets stream zero. Any
				// exception is swallowed, leaving soundID and duration at zero.
				sp.soundID = sp.soundPool.Load(assd, 1);
			}
			catch (Exception ex)
			{
				AppUtilities.InitializeLogging(ex.Message);
			}
			finally
			{
				if (assd != null)
				{
					assd.Close();
				}
			}

			return sp;
		}


		public bool CheckIsPlaying()
		{
			return IsPlaying;
		}

		public bool CheckPlaying() => CheckIsPlaying();

		public bool IsPlaying
		{
			get
			{

				if (!PlayStartTime.HasValue)
				{
					return false;
				}
				if (isLooped)
				{
					return true;
				}
				DateTime now = DateTime.Now;

				// Estimated by elapsed wall time, e.g. a 1500 ms file started 1000 ms ago counts
				// as playing, and one started 2000 ms ago does not.
				return now.Subtract(PlayStartTime.Value).TotalMilliseconds < audioFileDuration;
			}
		}

		/// <summary>
		/// Play an Effect
		/// </summary>

		public void Play()
		{
			if (soundPool == null)
			{
				return;
			}

			// Loop count -1 repeats until stopped and 0 plays once.
			streamID = soundPool.Play(soundID, volume, volume, 1, isLooped ? -1 : 0, 1f);
			if (streamID == 0)
			{
				/// The sound isn't loaded yet, so play it again once loading has completed
				var silc = new PlayOnLoadListener();
				silc.Player = this;

				// The pool holds only this sample, so any load completion replays this effect.
				soundPool.SetOnLoadCompleteListener(silc);
			}

			// Set even when playback is deferred, so IsPlaying counts from this call.
			PlayStartTime = DateTime.Now;

		}

		/// <summary>
		/// Stop a playing sound
		/// </summary>
		public void Stop()
		{
			PlayStartTime = null;
			try
			{
				if (streamID != 0)
				{
					soundPool.Stop(streamID);
				}
				else
				{
					// Removes a pending deferred Play so the sound does not start after Stop.
					soundPool.SetOnLoadCompleteListener(null);
				}
			}
			catch (Exception ex)
			{
				AppUtilities.InitializeLogging(ex.Message);
			}

		}


		/// <summary>
		/// Implementation of IDisposable interface
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				Dispose(true);
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Called by Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}
			if (disposing)
			{
				if (soundPool != null)
				{
					AppUtilities.InitializeLogging("Disposing of sound file " + assetName);
					// Stops first so the stream or pending listener is cleared before the pool is
					// released.
					Stop();

					SoundPool b = soundPool;
					if (b != null)
					{
						b.Release();
					}
					// A null pool makes later Play calls return immediately.
					soundPool = null;
				}
			}
			disposed = true;
		}


	}
}
