/*
 * Wraps a platform audio player behind IAudioPlayer, holding volume, loop and rate settings and a
 * callback that receives the SoundPlayer once playback starts. LoadFile replaces the player with
 * one created for the given name and sets it to loop, and Play then starts it and fires any
 * pending callback once. A name equal to one resource string marks the instance as a placeholder,
 * which skips starting the player and reports a duration of one second.
 */
using System;
using Audio2;
using AudioPlayback4;
using Localization;
using Randomness;

namespace App.Audio
{
	internal class AudioPlayer : IAudioPlayer
	{
		private global::Audio.AudioPlayer player;

		private Android.Content.Res.AssetFileDescriptor assetDescriptor;

		private float volume;

		private Action<SoundPlayer> readyCallback;

		private SoundPlayer sound;

		private bool isPlaceholder;

		private bool isPlayRequested;

		private string fileName;

		private float numberOfLoops;

		private bool enableRate;

		public Action<SoundPlayer> readyListener
		{
			set
			{
				// If audio is already playing, the listener runs at once, because Play would
				// return early and never invoke a stored callback.
				if (IsPlaying)
				{
					value.Invoke(sound);
				}
				else
				{
					readyCallback = value;
				}
			}
		}

		public void Release()
		{
			player.Dispose();
		}
	
		public float Volume
		{
			get
			{
				return volume;
			}
			set
			{
				// Negative values clamp to zero, so -0.5 becomes 0, and the player is only updated
				// when the stored value changes.
				if (value < 0f)
				{
					value = 0f;
				}
				if (volume != value)
				{
					volume = value;
					player.Volume = volume;
				}
			}
		}

		public float NumberOfLoops
		{
			get
			{
				return numberOfLoops;
			}
			set
			{
				numberOfLoops = value;
			}
		}

		public bool EnableRate
		{
			get
			{
				return enableRate;
			}
			set
			{
				enableRate = value;
			}
		}

		public bool IsPlaying
		{
			get
			{
				return player.IsPlaying;
			}
		}
	
		public AudioPlayer(SoundPlayer a)
		{
			AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(42066));
			player = new global::Audio.AudioPlayer();
			volume = 1f;
			sound = a;
		}

		public void LoadFile(string a)
		{
			Android.Content.Res.AssetManager assets = Android.App.Application.Context.Assets;
			if (a.Equals(ResourceStrings.DecryptResourceString(39834)))
			{
				isPlaceholder = true;
			}
			AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39764) + a);
			fileName = a;
			player = global::Audio.AudioPlayer.Create(a, false);
			// Looping is switched on after every load, whatever NumberOfLoops holds.
			player.SetLooping(true);
		}

		public float CurrentTime
		{
			get
			{
				return 0f;
			}
			set
			{
			}
		}

		public float Duration
		{
			get
			{
				if (isPlaceholder)
				{
					return 1f;
				}
				// Divides the player's duration by 1000, so 2500 becomes 2.5.
				return player.Duration / 1000f;
			}
		}

		public void Play()
		{
			if (IsPlaying)
			{
				return;
			}
			isPlayRequested = true;
			if (!isPlaceholder)
			{
				player.Play();
			}
			// The pending callback runs once and is cleared, so later Play calls don't repeat it.
			if (readyCallback != null)
			{
				readyCallback.Invoke(sound);
			}
			readyCallback = null;
		}

		public void Stop()
		{
			isPlayRequested = false;
			if (player == null)
			{
				return;
			}
			// An exception while stopping is logged with its message instead of being thrown to
			// the caller.
			try
			{
				if (player.IsPlaying)
				{
					player.Stop();
				}
			}
			catch (Exception ex)
			{
				AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(40058) + ex.Message);
			}
		}

		~AudioPlayer()
		{
			Release();
		}
	}
}
