/*
 * Forwards a SoundPool load-complete callback to the stored effect's Play, ignoring the sample and
 * status.
 */
using Android.Media;
using AudioContracts;
using System;

namespace PlaybackListeners
{
    class PlayOnLoadListener : Java.Lang.Object, SoundPool.IOnLoadCompleteListener
    {
        public ISoundEffect Player;
        public void OnLoadComplete(SoundPool soundPool, int sampleId, int status)
        {
            Player.Play();
        }
    }
}
