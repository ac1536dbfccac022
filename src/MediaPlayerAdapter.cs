/*
 * Implements the same IAudioPlayer contract on Android's MediaPlayer, reading sounds from the
 * app's assets. LoadFile opens the asset, falling back to another asset and silent mode if opening
 * fails, then prepares it synchronously with looping on. The shouldPlay flag, set by Play and
 * cleared by Stop, lets the Volume setter pause on mute and restart on unmute without starting a
 * stopped sound. A ready callback runs at once if the player is already playing, otherwise on the
 * next Play.
 */
namespace MediaPlayerAdapter {
    using System;
    using Android.Media;
    using Android.Content.Res;
    using Localization;
    using Randomness;
    using AudioPlayback4;
    using Audio2;
    internal class MediaPlayerWrapper : IAudioPlayer
    {
        private MediaPlayer mediaPlayer;
        private AssetFileDescriptor fileDescriptor;

        public Action<SoundPlayer> readyListener
        {
            set
            {
                // If playback has already begun the listener is invoked immediately instead of
                // being stored, so it cannot be missed.
                if (IsPlaying)
                    value(owner);
                else
                    onReady = value;
            }
        }
        private Action<SoundPlayer> onReady;
        private SoundPlayer owner;
        public void Release()
        {
            mediaPlayer.Release();
        }
        public float Volume { get => volume; 
            set {
                // Negative volumes are clamped to 0 before comparison, so setting -0.5 after 0 is
                // a no-op.
                if(value < 0)
                {
                    value = 0;
                }
                // An unchanged value returns early and does not call Pause, Start or SetVolume.
                if(volume == value)
                {
                    return;
                }
                volume = value;

                {
                    // Muting pauses a running player. Any other change restarts it only when
                    // shouldPlay is set, i.e. after Play and before Stop.
                    if (volume <= 0 && mediaPlayer.IsPlaying)
                        mediaPlayer.Pause();
                    else if(shouldPlay)
                        mediaPlayer.Start();
                    mediaPlayer.SetVolume(volume, volume);
                }
            }
        }
        private float volume;
        public float NumberOfLoops { get => numberOfLoops; set => numberOfLoops = value; }
        private float numberOfLoops;
        public bool EnableRate { get => enableRate; set => enableRate = value; }
        private bool enableRate;
        public bool IsPlaying { get => mediaPlayer.IsPlaying; }
        public MediaPlayerWrapper(SoundPlayer owner)
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39860));
            mediaPlayer = new MediaPlayer();
            volume = 1f;
            this.owner = owner;
        }

        public void LoadFile(string fileName)
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39764) + fileName);
            AssetManager assets = Android.App.Application.Context.Assets;
            if (fileName.Equals(ResourceStrings.DecryptResourceString(39834)))
            {
                isSilent = true;
            }
            try
            {
                // Any exception here, e.g. a missing asset, switches to a fallback asset below and
                // forces silent mode, so the rest of LoadFile still gets a valid descriptor.
                fileDescriptor = assets.OpenFd(ResourceStrings.DecryptResourceString(32690) + fileName);
            }
            catch (Exception)
            {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39940));
                    fileDescriptor = assets.OpenFd(ResourceStrings.DecryptResourceString(40004));
                    isSilent = true;
                }
            this.fileName = fileName;
            mediaPlayer.SetDataSource(fileDescriptor.FileDescriptor, fileDescriptor.StartOffset, fileDescriptor.Length);
            mediaPlayer.Looping = true;
            // Prepare is synchronous, so the player is ready for Start once LoadFile returns.
            mediaPlayer.Prepare();
        }
        public float CurrentTime
        {
            get
            {
                if(isSilent)
                    return 0f;
                float position;
                try
                {
                    // A player in a state that rejects position queries reports 0 instead of
                    // throwing.
                    position = (float)mediaPlayer.CurrentPosition / 1000f;
                }
                catch (Exception)
                {
                    position = 0f;
                }

                return position;
            }
            set
            {
                if (isSilent) return;
                // Seconds to whole milliseconds, e.g. 3.5 becomes 3500.
                mediaPlayer.SeekTo((int)(value * 1000f));
                }
        }
        public float Duration
        {
            get
            {
                if (isSilent)
                    return 1f;
                return (float)mediaPlayer.Duration / 1000f;
            }
        }
        public void Play()
        {
            // Repeated Play calls while audible do nothing, including not firing onReady a second
            // time.
            if (IsPlaying)
            {
                return;
            }
            shouldPlay = true;
            if (!isSilent)
            {
                mediaPlayer.Start();
            }
            if(onReady != null)
            {
                onReady(owner);
            }
            // Cleared after use so each stored listener runs at most once.
            onReady = null;
        }
        public void Stop()
        {
            // Cleared before the null check so a later Volume change cannot restart playback even
            // if the player is gone.
            shouldPlay = false;
            if (mediaPlayer == null)
                return;
            try
            {
                if (mediaPlayer.IsPlaying)
                {
                    mediaPlayer.Pause();
                }
            }
            catch (Exception ex) { AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(40058) + ex.Message); }
        }
        ~MediaPlayerWrapper()
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(40090));
            // Finalization calls Release directly on the finalizer thread.
            Release();
        }
        private bool isSilent;
        private bool shouldPlay;
        private string fileName;
    }
}
