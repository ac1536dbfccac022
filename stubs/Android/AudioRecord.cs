// Stand-in for Mono.Android: Android.Media.AudioRecord (the microphone). It "hears" the 16-bit PCM WAV file the host
// names in Device.MicrophoneWav, else silence; Read blocks until that much audio would have been captured, by
// the game clock (Stubs.Hosting.GameClock), so a recording lasts as many frames as the audio it holds.
using System;
using Stubs.Hosting;

namespace Android.Media
{
    public enum AudioSource
    {
        Mic = 1,
    }

    public enum ChannelIn
    {
        Stereo = 12,
        Mono = 16,
    }

    public enum Encoding
    {
        Pcm16bit = 2,
    }

    public enum State
    {
        Uninitialized = 0,
        Initialized = 1,
    }

    public enum RecordState
    {
        Stopped = 1,
        Recording = 3,
    }

    public class AudioRecord : Java.Lang.Object
    {
        private readonly int sampleRate;
        private readonly int channels;
        private short[] source;
        private int sourceRate;
        private int sourceChannels;
        private long framesDelivered;
        private TimeSpan startedAt;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            sampleRate = sampleRateInHz;
            channels = channelConfig == ChannelIn.Stereo ? 2 : 1;
            bool valid = audioFormat == Encoding.Pcm16bit && sampleRateInHz >= 4000 && sampleRateInHz <= 192000 &&
                bufferSizeInBytes >= GetMinBufferSize(sampleRateInHz, channelConfig, audioFormat);
            State = valid ? State.Initialized : State.Uninitialized;
            RecordingState = RecordState.Stopped;
        }

        public State State { get; private set; }

        public RecordState RecordingState { get; private set; }

        // 40 ms of audio; Android answers -2 (ERROR_BAD_VALUE) for parameters it can't record with.
        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat)
        {
            if (audioFormat != Encoding.Pcm16bit || sampleRateInHz < 4000 || sampleRateInHz > 192000)
            {
                return -2;
            }
            return sampleRateInHz / 25 * (channelConfig == ChannelIn.Stereo ? 2 : 1) * 2;
        }

        public void StartRecording()
        {
            if (State != State.Initialized)
            {
                throw new Java.Lang.IllegalStateException("startRecording() called on an uninitialized AudioRecord.");
            }
            LoadSource();
            framesDelivered = 0;
            startedAt = GameClock.Elapsed;
            RecordingState = RecordState.Recording;
        }

        public void Stop()
        {
            if (State != State.Initialized)
            {
                throw new Java.Lang.IllegalStateException("stop() called on an uninitialized AudioRecord.");
            }
            RecordingState = RecordState.Stopped;
        }

        public void Release()
        {
            RecordingState = RecordState.Stopped;
            State = State.Uninitialized;
            source = null;
        }

        // Answers the number of shorts read, or -3 (ERROR_INVALID_OPERATION) when not recording.
        public int Read(short[] audioData, int offsetInShorts, int sizeInShorts)
        {
            if (State != State.Initialized || RecordingState != RecordState.Recording)
            {
                return -3;
            }
            int frames = sizeInShorts / channels;
            WaitFor(frames);
            for (int f = 0; f < frames; f++)
            {
                for (int c = 0; c < channels; c++)
                {
                    audioData[offsetInShorts + f * channels + c] = Sample(framesDelivered + f, c);
                }
            }
            framesDelivered += frames;
            return frames * channels;
        }

        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            var samples = new short[sizeInBytes / 2];
            int read = Read(samples, 0, samples.Length);
            if (read < 0)
            {
                return read;
            }
            Buffer.BlockCopy(samples, 0, audioData, offsetInBytes, read * 2);
            return read * 2;
        }

        // The sample the microphone hears at a frame: the WAV's nearest frame at this rate, its first channel for
        // a mono recording of a stereo file; silence past its end or without a file.
        private short Sample(long frame, int channel)
        {
            if (source == null)
            {
                return 0;
            }
            long sourceFrame = frame * sourceRate / sampleRate;
            long index = sourceFrame * sourceChannels + Math.Min(channel, sourceChannels - 1);
            return index < source.Length ? source[index] : (short)0;
        }

        private void WaitFor(int frames)
        {
            GameClock.WaitUntil(startedAt + TimeSpan.FromTicks((framesDelivered + frames) * TimeSpan.TicksPerSecond / sampleRate));
        }

        private void LoadSource()
        {
            source = null;
            string path = Device.MicrophoneWav;
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                return;
            }
            byte[] d = System.IO.File.ReadAllBytes(path);
            if (d.Length < 12 || System.Text.Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
            {
                return;
            }
            int pos = 12;
            int bits = 0;
            while (pos + 8 <= d.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                if (id == "fmt " && pos + 24 <= d.Length)
                {
                    sourceChannels = BitConverter.ToInt16(d, pos + 10);
                    sourceRate = BitConverter.ToInt32(d, pos + 12);
                    bits = BitConverter.ToInt16(d, pos + 22);
                }
                else if (id == "data" && bits == 16 && sourceChannels > 0 && sourceRate > 0)
                {
                    int length = (int)Math.Min((uint)size, d.Length - pos - 8) / 2;
                    source = new short[length];
                    Buffer.BlockCopy(d, pos + 8, source, 0, length * 2);
                    return;
                }
                pos += 8 + size + (size & 1);
            }
        }
    }
}
