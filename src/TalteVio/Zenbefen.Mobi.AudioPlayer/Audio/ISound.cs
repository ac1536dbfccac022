using System;

namespace AudioContracts
{
    /// <summary>
    /// A loaded sound that Audio.AudioPlayer drives (SoundEffect2 before Android O, AudioPlayback.SoundPlayer after).
    /// </summary>
    interface ISound : IDisposable
    {
        float Duration { get; }

        bool IsPlaying { get; }

        float GetVolume();

        void SetVolume(float value);

        bool GetLooped();

        void SetLooped(bool value);

        float GetPitch();

        void SetPitch(float value);

        bool CheckPlaying();

        void Play();

        void Stop();
    }
}
