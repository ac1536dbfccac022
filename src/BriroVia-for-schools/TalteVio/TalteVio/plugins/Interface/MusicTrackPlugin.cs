/*
 * Defines the playback contract that SoundPlayer's backends implement; readyListener is write-only
 * and takes a callback that is given a SoundPlayer.
 */
using System;
using Audio2;

namespace AudioPlayback4
{
    interface IAudioPlayer
    {
        float Volume { get; set; }

        float NumberOfLoops { get; set; }

        bool EnableRate { get; set; }

        bool IsPlaying { get; }

        void LoadFile(string path);

        float CurrentTime { get; set; }

        float Duration { get; }


        void Play();

        void Stop();


        void Release();

        Action<SoundPlayer> readyListener { set; }
    }
}
