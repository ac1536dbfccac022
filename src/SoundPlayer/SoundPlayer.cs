/*
 * Plays a sound from Android assets through a SequentialAudioPlayer for one Audio2.SoundPlayer
 * owner. LoadFile must run before Play: it swaps the file extension, sets the source path and
 * opens an asset descriptor, falling back to another asset and marking the sound silent if opening
 * fails. Play prepares from that descriptor and then fires the stored ready callback once. Volume
 * also acts as pause and resume, and silent sounds report position 0 and duration 1 without
 * touching the player.
 */
using AudioPlayback3;
using System;
using BriroVia;
using Audio2;
using AudioPlayback2;
using AudioPlayback4;
using Localization;
using Randomness;
namespace AudioPlayback2
{
    class SoundPlayer : IAudioPlayer
    {
        SequentialAudioPlayer player;
        Android.Content.Res.AssetFileDescriptor fd;
        private float volume;
        private System.Action<Audio2.SoundPlayer> readyCallback;
        private Audio2.SoundPlayer owner;
        /// <summary>
        /// If the player already counts as playing, the callback runs at once with the owner
        /// instead of being stored until Play.
        /// </summary>
        public System.Action<Audio2.SoundPlayer> readyListener { set { if (IsPlaying) { value(owner); } else { readyCallback = value; } } }

        public void Release()
        {
            player.stop();
        }
        public float Volume 
        {
            get { return volume; }
            set
            {
                if (volume == value) { return; } volume = value;
                // A volume of 0 pauses rather than mutes, and a later positive volume resumes only
                // when the state is Paused.
                if (volume > 0) { if (player.GetPlaybackState() == SequentialAudioPlayer.Paused) { player.Play(); } } else { player.Pause2(); }
                player.SetVolume2(volume);
            }
        }

        public float NumberOfLoops { get; set; }
        public bool EnableRate { get; set; }
        public bool IsPlaying
        {
            get
            {
                if (player.GetPlaybackState() == SequentialAudioPlayer.Playing) { return true; }
                if (player.GetPlaybackState() != SequentialAudioPlayer.Paused) { return false; }
                // A pause caused by zero volume still counts as playing, so Play will not prepare
                // the source a second time.
                return volume == 0;
            }
        }

        public SoundPlayer(Audio2.SoundPlayer owner)
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(41982));
            player = new SequentialAudioPlayer(Android.App.Application.Context);
            volume = 1;
            this.owner = owner;
        }
        private bool isSilent;
        public void LoadFile(string fileName)
        {
            Android.Content.Res.AssetManager aas = Android.App.Application.Context.Assets;
            if (fileName != null)
            {
                // Names longer than five characters lose their last four, e.g. "ab.mp3" becomes
                // "ab" before the new suffix is added, while "a.mp3" is left as it is.
                if (fileName.Length > 5)
                {
                    fileName = fileName.Substring(0, fileName.Length - 4);//去后缀
                    fileName += ResourceStrings.DecryptResourceString(32678);
                }
            }
            if (fileName.Equals(ResourceStrings.DecryptResourceString(39834)))
            {
                isSilent = true;
            }
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39764) + fileName);
            player.SourcePath = fileName;//使用播放路径
            // If the asset cannot be opened, the fallback descriptor is kept and isSilent makes
            // the time properties and Play skip the player.
            try { fd = aas.OpenFd(ResourceStrings.DecryptResourceString(32690) + fileName); }
            catch(Exception ){AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39940));
                 fd = aas.OpenFd(ResourceStrings.DecryptResourceString(40004)); isSilent = true; }
        }


        public float CurrentTime { get { if (isSilent) { return 0; } else { return player.GetPosition(); } } set { if (isSilent) { return; } player.Seek(value); } }
        public float Duration { get { if (isSilent) { return 1; } else { return player.GetDuration(); } } }

        public void Play()
        {
            if (IsPlaying) { return; }
            // Silent sounds still fire and clear the ready callback, so the owner gets its
            // notification without any preparation.
            if (isSilent) { if (readyCallback != null) { readyCallback(owner); } readyCallback = null; return; }
            else { player.PrepareFromDescriptor(fd); if (readyCallback != null) { readyCallback(owner); } readyCallback = null; }
        }
        public void Stop()
        {
            player.Pause2();
        }
    }
}
