/*
 * Wraps one IAudioPlayer backend, chosen per file in Load, and forwards volume, time, play, stop
 * and release calls to it. Load must run before any forwarding member, because musicPlayer is only
 * assigned there. The playback-rate and loop accessors only store values locally.
 */
using System;
using System.Collections.Generic;
using App.Audio;
using AudioPlayback4;
using Localization;
using MediaPlayerAdapter;
using Randomness;

namespace Audio2
{
    class SoundPlayer
    {
		/// <summary>
		/// Static, so the backend decision for each file name is computed once and shared by all
		/// instances.
		/// </summary>
		static Dictionary<string, bool> lameCache = new Dictionary<string, bool>();
		IAudioPlayer musicPlayer;
		float loopCount = 0;
		bool enableRate;

		public SoundPlayer()
		{
		}

		public void SetReadyListener(Action<SoundPlayer> listener) { musicPlayer.readyListener = listener; }

		public float GetVolume() => musicPlayer.Volume;

		public void SetVolume(float value) { musicPlayer.Volume = value; }

		public float Volume { get => GetVolume(); set => SetVolume(value); }

		public float GetPlaybackRate() => loopCount;

		public void SetPlaybackRate(float value) { loopCount = value; }

		public bool GetLoopsEnabled() => enableRate;

		public void SetLoopsEnabled(bool value) { enableRate = value; }

		public bool GetIsPlaying() => musicPlayer.IsPlaying;

		public bool IsPlaying() => GetIsPlaying();

		public void Load(string path)
		{
			// The cache key and the loaded path are the bare file name plus a resource-string
			// suffix, so different directories or extensions map to one entry.
			path = System.IO.Path.GetFileNameWithoutExtension(path) + ResourceStrings.DecryptResourceString(32678);

			if (!lameCache.ContainsKey (path))
			{
				// At SDK level 26 or below the flag is false; above that it is true only for
				// assets shorter than 100000.
				if((int) Android.OS.Build.VERSION.SdkInt <= 26)
					lameCache[path] = false;
				else
					lameCache[path] = AppUtilities.GetAssetLength (ResourceStrings.DecryptResourceString(32690) + path) < 100000;
			}
			// A cached true selects AudioPlayer; otherwise SDK level 17 or below gets
			// MediaPlayerWrapper, and higher levels get AudioPlayback2.SoundPlayer.
			if (lameCache[path])
				musicPlayer = new AudioPlayer (this);
			else if((int) Android.OS.Build.VERSION.SdkInt <= 17)
				musicPlayer = new MediaPlayerWrapper (this);
			else
				musicPlayer = new AudioPlayback2.SoundPlayer (this);
			musicPlayer.LoadFile (path);
		}

		public float GetCurrentTime() => musicPlayer.CurrentTime;

		public void SetCurrentTime(float value) { musicPlayer.CurrentTime = value; }

		public float GetDuration() => musicPlayer.Duration;

		public void Play()
		{
			musicPlayer.Play ();
		}

		public void Stop()
		{
			musicPlayer.Stop();
		}

		public void Release()
		{
			musicPlayer.Release();
		}
	}
}
