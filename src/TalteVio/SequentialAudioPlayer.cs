/*
 * Loops one audio source without gaps on Android by keeping three MediaPlayer instances chained
 * with SetNextMediaPlayer, so each hands off to the next when it ends. Either Prepare method
 * releases existing players, builds all three from an asset descriptor or a resource id, chains
 * 0→1→2 and starts player 0. OnCompletion then rebuilds and re-chains the player after the one now
 * sounding, so the cycle keeps going. Pause, resume, seek, duration and position calls act on the
 * player at currentIndex.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Localization;
using Randomness;

namespace AudioPlayback3
{
    /// <summary>
    /// Audio Player for Android
    /// </summary>
    class SequentialAudioPlayer : Java.Lang.Object, MediaPlayer.IOnCompletionListener
    {
        /// <summary>
        /// Initialized and Loading are written to sourceKind to record which source the rebuild in
        /// OnCompletion must use; Playing, Paused and Stopped are the values of state.
        /// </summary>
        public static int Initialized = 1;
        public static int Loading = 2;
        public static int Playing = 1;
        public static int Paused = 2;
        public static int Stopped = 3;

        public string SourcePath;

        private Context context;
        private AssetFileDescriptor descriptor;
        private int resourceId;
        private int sourceKind;
        private float volume;
        private int state = Stopped;
        /// <summary>
        /// Index of the player now sounding; it stays -1 until a Prepare method runs, so position,
        /// duration and seek calls need one of them first.
        /// </summary>
        private int currentIndex = -1;
        /// <summary>
        /// Fixed ring of three players; OnCompletion relies on this count when it maps a finished
        /// player to the current and next slots.
        /// </summary>
        private MediaPlayer[] players = new MediaPlayer[3];

        /// <summary>
        /// Create an audio player
        /// </summary>
        /// <param name="context">Audio Context</param>
        public SequentialAudioPlayer(Context context)
        {
            this.context = context;
            volume = 1.0f;
        }

        /// <summary>
        /// Set the music for this player
        /// </summary>
        /// <param name="descriptor">A handle to the music file description</param>
        public void PrepareFromDescriptor(AssetFileDescriptor descriptor)
        {
            this.descriptor = descriptor;
            sourceKind = Initialized;
            // Releases any players from an earlier source before the slots are overwritten.
            stop();
            for (int i = 0; i < players.Length; i++)
            {
                players[i] = new MediaPlayer();
                players[i].SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
                players[i].Prepare();
                players[i].SetOnCompletionListener(this);
                players[i].SetVolume(volume, volume);
            }
            // Only 0→1→2 is chained here; the link from 2 back to 0 is made later by OnCompletion
            // once player 0 has been recreated.
            players[0].SetNextMediaPlayer(players[1]);
            players[1].SetNextMediaPlayer(players[2]);
            players[0].Start();
            currentIndex = 0;
            state = Playing;
        }

        public void PrepareFromResource(int resourceId)
        {
            this.resourceId = resourceId;
            sourceKind = Loading;
            stop();
            for (int i = 0; i < players.Length; i++)
            {
                // MediaPlayer.Create returns an already prepared player, so this path needs no
                // Prepare call.
                players[i] = MediaPlayer.Create(context, resourceId);
                players[i].SetOnCompletionListener(this);
                players[i].SetVolume(volume, volume);
            }
            players[0].SetNextMediaPlayer(players[1]);
            players[1].SetNextMediaPlayer(players[2]);
            players[0].Start();
            currentIndex = 0;
            state = Playing;
        }

        public void Play()
        {
            // Only resumes from Paused; after stop or before any Prepare this does nothing.
            if (state == Paused)
            {
                players[currentIndex].Start();
                state = Playing;
            }
        }

        public void Pause2()
        {
            if (state == Playing)
            {
                try
                {
                    players[currentIndex].Pause();
                }
                catch (Exception e)
                {
                    AppUtilities.InitializeLogging(e.ToString());
                }
                // State becomes Paused even if Pause threw, so a later Play will call Start on the
                // same player.
                state = Paused;
            }
        }

        public int GetPlaybackState()
        {
            return state;
        }

        public void stop()
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] == null)
                {
                    continue;
                }
                try
                {
                    players[i].Release();
                }
                catch (Exception ex)
                {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(32722));
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
                // The slot is cleared even when Release failed, so a second stop skips it.
                players[i] = null;
            }
            state = Stopped;
        }

        public void SetVolume2(float volume)
        {
            this.volume = volume;
            for (int i = 0; i < players.Length; i++)
            {
                // Players that are not playing keep their old volume until OnCompletion applies
                // the stored value when it rebuilds or re-chains them.
                if (players[i] != null && players[i].IsPlaying)
                {
                    players[i].SetVolume(volume, volume);
                }
            }
        }

        public float GetDuration()
        {
            // Duration is in milliseconds, so 2500 becomes 2.5 seconds.
            return players[currentIndex].Duration / 1000f;
        }

        public float GetPosition()
        {
            return players[currentIndex].CurrentPosition / 1000f;
        }

        public void Seek(float seconds)
        {
            // Seconds become whole milliseconds by truncation: 1.2507 seconds seeks to 1250.
            players[currentIndex].SeekTo((int)(seconds * 1000f));
        }

        /// <summary>
        /// Releases the players if the object is collected without an explicit stop.
        /// </summary>
        ~SequentialAudioPlayer()
        {
            stop();
        }

        public void OnCompletion(MediaPlayer mp)
        {
            if (SourcePath != null)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(32752) + SourcePath);
            }

            // Maps the finished player to the one now sounding and the one after it; for example,
            // when player 0 ends, player 1 is current and player 2 is rebuilt. A player not in the
            // array leaves both at 0.
            int current = 0;
            int next = 0;
            if (mp == players[0])
            {
                current = 1;
                next = 2;
            }
            else if (mp == players[1])
            {
                current = 2;
                next = 0;
            }
            else if (mp == players[2])
            {
                current = 0;
                next = 1;
            }

            currentIndex = current;
            try
            {
                // The next slot is released and recreated before the current player hands off to
                // it.
                if (players[next] != null)
                {
                    players[next].Release();
                    players[next] = null;
                }

                if (sourceKind == Initialized)
                {
                    players[next] = new MediaPlayer();
                    players[next].SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
                    players[next].Prepare();
                }
                else
                {
                    players[next] = MediaPlayer.Create(context, resourceId);
                }

                players[next].SetOnCompletionListener(this);
                players[next].SetVolume(volume, volume);
                // Re-chaining keeps the loop going: without it, playback would end when the
                // current player finishes.
                players[current].SetNextMediaPlayer(players[next]);
                players[current].SetVolume(volume, volume);
            }
            catch (Exception ex)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(32790));
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
