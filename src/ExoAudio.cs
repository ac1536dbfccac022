/*
 * Wraps an ExoPlayer instance behind the IAudioPlayer interface so a SoundPlayer can load, loop,
 * start, stop and mute one sound. The constructor builds the player and registers the wrapper as
 * its listener, and LoadFile prepares a source with playback held off, so nothing is heard until
 * Play. Play and Stop only flip isStopped and then rely on the Volume setter, which is the one
 * place that decides PlayWhenReady from volume, isStopped and isSilent. A ready callback fires
 * once, when the player first reports the ready state. Release frees the native player, and the
 * finalizer queues it on the main looper.
 */
namespace ExoAudio {
    using System;
    using Com.Google.Android.Exoplayer2;
    using Com.Google.Android.Exoplayer2.Trackselection;
    using Com.Google.Android.Exoplayer2.Source;
    using Com.Google.Android.Exoplayer2.Upstream;
    using GameData;
    using Localization;
    using Randomness;
    using AudioPlayback4;
    using Audio2;
    internal class ExoPlayerWrapper : Java.Lang.Object, IPlayerEventListener, IAudioPlayer
    {
        /// <summary>
        /// Starts true so that a Volume change before the first Play cannot start playback.
        /// </summary>
        private bool isStopped = true;
        public ExoPlayerWrapper(SoundPlayer owner)
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39668));
            dataSourceFactory = new Com.Google.Android.Exoplayer2.Upstream.DefaultDataSourceFactory(ResourceCache.CurrentActivity, Com.Google.Android.Exoplayer2.Util.Util.GetUserAgent(ResourceCache.CurrentActivity, ResourceStrings.DecryptResourceString(39744)));
            trackSelectionFactory = new Com.Google.Android.Exoplayer2.Trackselection.FixedTrackSelection.Factory();
            trackSelector = new Com.Google.Android.Exoplayer2.Trackselection.DefaultTrackSelector(trackSelectionFactory);
            // The wrapper registers itself as listener here so that OnPlayerStateChanged can
            // deliver the one-shot ready callback.
            player = Com.Google.Android.Exoplayer2.ExoPlayerFactory.NewSimpleInstance(ResourceCache.CurrentActivity, trackSelector);
            volume = 1f;
            player.AddListener(this);
            this.owner = owner;
        }

        public void LoadFile(string fileName)
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39764) + fileName);
            // The URI is a fixed string prefix followed by fileName, read through whatever factory
            // SetDataSourceFactory last installed.
            IMediaSource mediaSource = new Com.Google.Android.Exoplayer2.Source.ExtractorMediaSource.Factory(GetDataSourceFactory()).CreateMediaSource(Android.Net.Uri.Parse(ResourceStrings.DecryptResourceString(39784) + fileName));
            // Playback is held off so preparing does not start sound; Play must be called
            // afterwards.
            player.PlayWhenReady = false;
            // ExoPlayer repeat mode 2 repeats everything, so the sound loops.
            player.RepeatMode = 2;
            player.Prepare(mediaSource);
            if (fileName.Equals(ResourceStrings.DecryptResourceString(39834)))
            {
                // isSilent is only ever set here, never cleared, so a wrapper that loaded this
                // name stays silent for later loads.
                isSilent = true;
            }
        }
        public float Volume
        {
            get => volume;
            set
            {
                volume = value;
                // Zero or negative volume always pauses. A positive volume resumes only if Play
                // has run since the last Stop and the file is not silent.
                if (volume <= 0)
                {
                    player.PlayWhenReady = false;
                }
                else
                {
                    player.PlayWhenReady = isStopped || isSilent ? false : true;
                }
                player.Volume = value;
            }
        }
        private float volume;
        public float CurrentTime
        {
            get
            {
                if (isSilent)
                    return 0f;
                // Converts milliseconds to seconds, e.g. 2500 ms gives 2.5.
                return (float)player.CurrentPosition / 1000f;
            }
            set
            {
                if (isSilent) return;
                // Seconds to milliseconds, truncated: 1.2505 s seeks to 1250 ms.
                player.SeekTo((long)(value * 1000f));
            }
        }
        public float Duration
        {
            get
            {
                if (isSilent)
                    return 1f;
                return (float)player.Duration / 1000f;
            }
        }
        public float NumberOfLoops { get => numberOfLoops; set => numberOfLoops = value; }
        private float numberOfLoops;
        public bool EnableRate { get => enableRate; set => enableRate = value; }
        private bool enableRate;
        public bool IsPlaying { get
            {
                // Also true when volume is exactly 0, whether or not Play was called, so a muted
                // sound counts as playing.
                if (player.PlayWhenReady)
                    return true;
                else
                    return volume == 0;
            }}
        public IDataSourceFactory GetDataSourceFactory()
        {
            return dataSourceFactory;
        }
        public void SetDataSourceFactory(IDataSourceFactory factory)
        {
            dataSourceFactory = factory;
        }

        public void Play()
        {
            isStopped = false;
            // Reassigning the current volume reruns the setter, which now sees isStopped false and
            // sets PlayWhenReady.
            Volume = Volume;
        }
        public void Stop()
        {
            isStopped = true;
            player.PlayWhenReady = false;
        }
        public void Release()
        {
            // Makes Release idempotent, so the finalizer's later call does nothing after an
            // explicit Release.
            if(player == null)
            {
                return;
            }
            player.Stop();
            player.Release();
            player = null;
        }
        ~ExoPlayerWrapper()
        {
            // The finalizer does not release directly. It posts the work to the main looper so the
            // player is touched on the main thread, and it skips players already released or whose
            // Java peer handle is gone.
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                if (player != null && player.Handle != IntPtr.Zero)
                    Release();
            });
        }
        private SimpleExoPlayer player;
        private IDataSourceFactory dataSourceFactory;
        private FixedTrackSelection.Factory trackSelectionFactory;
        private DefaultTrackSelector trackSelector;
        private SoundPlayer owner;
        public Action<SoundPlayer> readyListener { set => onReady = value; }

        private Action<SoundPlayer> onReady;
        public void OnPlayerStateChanged(bool playWhenReady, int playbackState)
        {
            // State 3 is ExoPlayer's ready state. The listener is removed after the callback, so
            // later ready transitions, such as after a seek, do not call onReady again.
            if (playbackState == 3)
            {
                if (onReady != null)
                    onReady(owner);
                player.RemoveListener(this);
            }
        }
        public void OnLoadingChanged(bool isLoading)
        {

        }
        public void OnPlaybackParametersChanged(PlaybackParameters playbackParameters)
        {
        }
        public void OnPlayerError(ExoPlaybackException exoPlaybackException)
        {
        }

        public void OnIsPlayingChanged(bool isPlaying)
        {
        }

        public void OnPositionDiscontinuity(int p0)
        {
        }

        public void OnRepeatModeChanged(int repeatMode)
        {
        }

        public void OnSeekProcessed()
        {
        }

        public void OnShuffleModeEnabledChanged(bool shuffleModeEnabled)
        {
        }

        public void OnTimelineChanged2(Timeline timeline, Java.Lang.Object manifest, int reason)
        {
        }

        public void OnTimelineChanged(Timeline timeline, int reason)
        {
        }

        public void OnTracksChanged(TrackGroupArray trackGroups, TrackSelectionArray trackSelections)
        {
        }

        private bool isSilent;

    }
}
