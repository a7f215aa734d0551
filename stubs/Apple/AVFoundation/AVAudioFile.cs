// Stands in for AVFoundation's audio data classes: AVAudioFormat, AVAudioTime, AVAudioPcmBuffer (float
// channels in native memory) and AVAudioFile, which reads WAV (NAudio) and MP3 (NLayer) into float
// samples and writes WAV (32-bit float). A file it can't read or write fails as Xamarin.Mac fails a nil
// init: the constructor throws, naming the NSError.
using System;
using System.IO;
using System.Runtime.InteropServices;
using AudioToolbox;
using Foundation;
using NAudio.Wave;
using NLayer;

namespace AVFoundation
{
    public enum AVAudioQuality : long { High = 0x60 }

    public partial class AudioSettings
    {
        public double? SampleRate { get; set; }
        public AudioFormatType? Format { get; set; }
        public int? NumberChannels { get; set; }
        public AVAudioQuality? AudioQuality { get; set; }
        public int? EncoderBitRate { get; set; }
    }

    /// <summary>The standard format: deinterleaved 32-bit float at a rate, with a channel count.</summary>
    public partial class AVAudioFormat : NSObject
    {
        public AVAudioFormat(double sampleRate, uint channels) { SampleRate = sampleRate; ChannelCount = channels; }
        public double SampleRate { get; }
        public uint ChannelCount { get; }
    }

    public partial class AVAudioTime : NSObject
    {
        public AVAudioTime(long sampleTime, double sampleRate) { SampleTime = sampleTime; SampleRate = sampleRate; }
        public long SampleTime { get; }
        public double SampleRate { get; }
        public bool SampleTimeValid => true;
    }

    public partial class AVAudioPcmBuffer : NSObject
    {
        readonly IntPtr[] _channels;
        IntPtr _channelTable;

        public AVAudioPcmBuffer(AVAudioFormat format, uint frameCapacity)
        {
            Format = format;
            FrameCapacity = frameCapacity;
            _channels = new IntPtr[format.ChannelCount];
            for (var c = 0; c < _channels.Length; c++) _channels[c] = Marshal.AllocHGlobal((int)Math.Max(1, frameCapacity) * sizeof(float));
            _channelTable = Marshal.AllocHGlobal(Math.Max(1, _channels.Length) * IntPtr.Size);
            Marshal.Copy(_channels, 0, _channelTable, _channels.Length);
        }

        public AVAudioFormat Format { get; }
        public uint FrameCapacity { get; }
        public uint FrameLength { get; set; }
        /// <summary>A pointer to one float* per channel.</summary>
        public IntPtr FloatChannelData => _channelTable;

        internal unsafe Span<float> Channel(int channel) => new Span<float>((void*)_channels[channel], (int)FrameCapacity);

        protected override void Dispose(bool disposing)
        {
            if (_channelTable != IntPtr.Zero)
            {
                foreach (var channel in _channels) Marshal.FreeHGlobal(channel);
                Marshal.FreeHGlobal(_channelTable);
                _channelTable = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }
    }

    public partial class AVAudioFile : NSObject
    {
        readonly float[][] _samples;
        WaveFileWriter _writer;
        long _writtenLength;

        /// <summary>Opens a file for reading: the whole file is decoded into float samples.</summary>
        public AVAudioFile(NSUrl fileUrl, out NSError outError)
        {
            outError = null;
            try
            {
                _samples = Decode(fileUrl.Path, out var sampleRate);
                // Both formats here are the decoded float layout. In AVFoundation, the file format
                // describes the samples as stored on disk (for example 16-bit integers or MP3),
                // and only the processing format is deinterleaved float.
                FileFormat = ProcessingFormat = new AVAudioFormat(sampleRate, (uint)_samples.Length);
            }
            catch (Exception ex)
            {
                throw InitFailure("initForReading:error:", ex);
            }
        }

        /// <summary>Opens a file for writing. Only linear PCM is written (as a WAV file).</summary>
        public AVAudioFile(NSUrl fileUrl, AudioSettings settings, out NSError outError)
        {
            outError = null;
            try
            {
                if ((settings.Format ?? AudioFormatType.LinearPCM) != AudioFormatType.LinearPCM)
                    throw new NotSupportedException($"The audio format {settings.Format} can't be encoded here.");
                FileFormat = ProcessingFormat = new AVAudioFormat(settings.SampleRate ?? 44100, (uint)(settings.NumberChannels ?? 2));
                _writer = new WaveFileWriter(fileUrl.Path, WaveFormat.CreateIeeeFloatWaveFormat((int)FileFormat.SampleRate, (int)FileFormat.ChannelCount));
            }
            catch (Exception ex)
            {
                throw InitFailure("initForWriting:settings:error:", ex);
            }
        }

        public AVAudioFormat FileFormat { get; }
        public AVAudioFormat ProcessingFormat { get; }
        public long Length => _samples != null ? _samples[0].Length : _writtenLength;
        public long FramePosition { get; set; }

        internal float[][] Samples => _samples;

        public bool ReadIntoBuffer(AVAudioPcmBuffer buffer, uint frames, out NSError outError)
        {
            outError = null;
            var count = (int)Math.Max(0, Math.Min(Math.Min(frames, buffer.FrameCapacity), Length - FramePosition));
            for (var c = 0; c < _samples.Length; c++) _samples[c].AsSpan((int)FramePosition, count).CopyTo(buffer.Channel(c));
            buffer.FrameLength = (uint)count;
            FramePosition += count;
            return true;
        }

        public bool WriteFromBuffer(AVAudioPcmBuffer buffer, out NSError outError)
        {
            outError = null;
            if (_writer == null)
            {
                outError = Error("The file is not open for writing.");
                return false;
            }
            // The buffer's format is not compared with the file's processing format; the buffer's
            // own channel count sets the interleaving. AVFoundation, by contrast, requires the
            // buffer to be in the processing format.
            var channelCount = (int)buffer.Format.ChannelCount;
            var interleaved = new float[buffer.FrameLength * channelCount];
            for (var c = 0; c < channelCount; c++)
            {
                var channel = buffer.Channel(c);
                for (var i = 0; i < buffer.FrameLength; i++) interleaved[i * channelCount + c] = channel[i];
            }
            _writer.WriteSamples(interleaved, 0, interleaved.Length);
            _writtenLength += buffer.FrameLength;
            FramePosition = _writtenLength;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            _writer?.Dispose();
            _writer = null;
            base.Dispose(disposing);
        }

        static float[][] Decode(string path, out double sampleRate)
        {
            using var stream = File.OpenRead(path);
            var head = new byte[4];
            // Only a RIFF header leads to the WAV reader. Every other file goes to the MP3
            // decoder, so formats Core Audio reads, such as AIFF, CAF or AAC, are not read here as
            // AVFoundation would read them.
            var isWav = stream.Read(head, 0, 4) == 4 && head[0] == 'R' && head[1] == 'I' && head[2] == 'F' && head[3] == 'F';
            stream.Position = 0;
            int channels;
            Func<float[], int, int, int> read;
            IDisposable reader;
            if (isWav)
            {
                var wav = new WaveFileReader(stream);
                var provider = wav.ToSampleProvider();
                (reader, sampleRate, channels, read) = (wav, wav.WaveFormat.SampleRate, wav.WaveFormat.Channels, (b, o, n) => provider.Read(b.AsSpan(o, n)));
            }
            else
            {
                var mpeg = new MpegFile(stream);
                (reader, sampleRate, channels, read) = (mpeg, mpeg.SampleRate, mpeg.Channels, mpeg.ReadSamples);
            }
            using (reader)
            {
                var interleaved = new System.Collections.Generic.List<float>();
                var chunk = new float[4096 * channels];
                int count;
                while ((count = read(chunk, 0, chunk.Length)) > 0) interleaved.AddRange(new ArraySegment<float>(chunk, 0, count));
                if (!isWav && interleaved.Count == 0) throw new InvalidDataException("No audio frames were found.");
                var samples = new float[channels][];
                var frames = interleaved.Count / channels;
                for (var c = 0; c < channels; c++)
                {
                    samples[c] = new float[frames];
                    for (var i = 0; i < frames; i++) samples[c][i] = interleaved[i * channels + c];
                }
                return samples;
            }
        }

        internal static NSError Error(string description) =>
            new NSError(new NSString("com.apple.coreaudio.avfaudio"), -1, NSDictionary.FromObjectAndKey(new NSString(description), NSError.LocalizedDescriptionKey));

        static Exception InitFailure(string selector, Exception cause) =>
            new Exception($"Could not initialize an instance of the type 'AVFoundation.AVAudioFile': the native '{selector}' method returned nil. {Error(cause.Message)}", cause);
    }
}
