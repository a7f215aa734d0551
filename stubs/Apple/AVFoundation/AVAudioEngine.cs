// Stands in for AVFoundation's AVAudioEngine and its nodes, with no device: the graph is pulled from the
// output node. While the engine runs (not in manual rendering mode) a clock renders it at real time, so a
// playing player node advances at the time-pitch unit's Rate, its scheduled segments end on time and call
// their completion, and taps receive the frames that play. In offline manual rendering, RenderOffline
// pulls the frames. The only processing is gain (player Volume, mixer OutputVolume) and the time-pitch
// rate (nearest-sample); EQ, pan and pitch pass the samples through.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Foundation;

namespace AVFoundation
{
    /// <summary>
    /// Offline is the only mode in this stub, whereas AVFoundation also has a realtime mode.
    /// </summary>
    public enum AVAudioEngineManualRenderingMode : long { Offline = 0 }

    /// <summary>
    /// The stub has only these two statuses. AVFoundation also has statuses for insufficient input
    /// data and for a call it can't make in the current context.
    /// </summary>
    public enum AVAudioEngineManualRenderingStatus : long { Error = -1, Success = 0 }

    public enum AVAudioUnitEQFilterType : long { Parametric = 0, LowShelf = 7, HighShelf = 8 }

    public delegate void AVAudioNodeTapBlock(AVAudioPcmBuffer buffer, AVAudioTime when);

    public partial class AVAudioNode : NSObject
    {
        internal AVAudioEngine EngineInternal;
        internal readonly List<AVAudioNode> Inputs = new List<AVAudioNode>();
        internal AVAudioFormat OutputFormat;
        AVAudioNodeTapBlock _tap;
        AVAudioPcmBuffer _tapBuffer;

        public AudioUnit.AUAudioUnit AUAudioUnit { get; } = new AudioUnit.AUAudioUnit();

        /// <summary>
        /// An unconnected node without a set format falls back to a fixed 44100 Hz stereo here,
        /// whereas AVFoundation takes the output node's format from the hardware.
        /// </summary>
        public AVAudioFormat GetBusOutputFormat(nuint bus) =>
            OutputFormat ?? Inputs.FirstOrDefault()?.GetBusOutputFormat(0) ?? new AVAudioFormat(44100, 2);

        /// <summary>
        /// In this stub a second tap replaces the first, whereas AVFoundation raises an exception
        /// when the bus already has a tap. The stub also delivers buffers of exactly bufferSize
        /// frames, which AVFoundation only treats as a request.
        /// </summary>
        public void InstallTapOnBus(nuint bus, uint bufferSize, AVAudioFormat format, AVAudioNodeTapBlock tapBlock)
        {
            EngineInternal?.Advance();
            lock (AVAudioEngine.RenderLock)
            {
                _tapBuffer = new AVAudioPcmBuffer(format ?? GetBusOutputFormat(bus), Math.Max(bufferSize, 1));
                _tap = tapBlock;
            }
        }

        public void RemoveTapOnBus(nuint bus)
        {
            EngineInternal?.Advance();
            lock (AVAudioEngine.RenderLock)
            {
                _tap = null;
                _tapBuffer?.Dispose();
                _tapBuffer = null;
            }
        }

        /// <summary>Renders the next frames of this node and hands them to its tap.</summary>
        internal float[][] Pull(int frames, long sampleTime)
        {
            var samples = Render(frames, sampleTime);
            for (var offset = 0; _tap != null && offset < frames; offset += (int)_tapBuffer.FrameCapacity)
            {
                var count = Math.Min(frames - offset, (int)_tapBuffer.FrameCapacity);
                for (var c = 0; c < _tapBuffer.Format.ChannelCount && c < samples.Length; c++) samples[c].AsSpan(offset, count).CopyTo(_tapBuffer.Channel(c));
                _tapBuffer.FrameLength = (uint)count;
                _tap(_tapBuffer, new AVAudioTime(sampleTime + offset, GetBusOutputFormat(0).SampleRate));
            }
            return samples;
        }

        /// <summary>Sums the inputs; a node without inputs gives silence.</summary>
        internal virtual float[][] Render(int frames, long sampleTime)
        {
            var samples = Silence(frames);
            foreach (var input in Inputs.ToArray())
            {
                var inputSamples = input.Pull(frames, sampleTime);
                for (var c = 0; c < samples.Length && c < inputSamples.Length; c++)
                    for (var i = 0; i < frames; i++) samples[c][i] += inputSamples[c][i];
            }
            return samples;
        }

        internal float[][] Silence(int frames) => Enumerable.Range(0, (int)GetBusOutputFormat(0).ChannelCount).Select(_ => new float[frames]).ToArray();

        internal static void Scale(float[][] samples, float factor)
        {
            if (factor == 1) return;
            foreach (var channel in samples)
                for (var i = 0; i < channel.Length; i++) channel[i] *= factor;
        }
    }

    public partial class AVAudioIONode : AVAudioNode { }

    public partial class AVAudioOutputNode : AVAudioIONode { }

    public partial class AVAudioMixerNode : AVAudioNode
    {
        public float OutputVolume { get; set; } = 1;

        internal override float[][] Render(int frames, long sampleTime)
        {
            var samples = base.Render(frames, sampleTime);
            Scale(samples, OutputVolume);
            return samples;
        }
    }

    public partial class AVAudioPlayerNode : AVAudioNode
    {
        readonly Queue<Segment> _segments = new Queue<Segment>();
        long _playerSampleTime;

        public float Volume { get; set; } = 1;
        public float Pan { get; set; }
        public bool Playing { get; private set; }
        public AVAudioEngine Engine => EngineInternal;

        /// <summary>
        /// The when argument is ignored here, and segments play back to back as soon as the node
        /// plays. AVFoundation instead starts a segment at the given time.
        /// </summary>
        public void ScheduleSegment(AVAudioFile file, long startFrame, uint numberFrames, AVAudioTime when, Action completionHandler)
        {
            lock (AVAudioEngine.RenderLock) _segments.Enqueue(new Segment { File = file, Position = startFrame, End = startFrame + numberFrames, Completion = completionHandler });
        }

        public void Play()
        {
            EngineInternal?.Advance();
            lock (AVAudioEngine.RenderLock) Playing = true;
        }

        /// <summary>Stops, clears the schedule (calling the completions of what is dropped) and resets the player time.</summary>
        public void Stop()
        {
            EngineInternal?.Advance();
            Segment[] dropped;
            lock (AVAudioEngine.RenderLock)
            {
                Playing = false;
                _playerSampleTime = 0;
                dropped = _segments.ToArray();
                _segments.Clear();
            }
            foreach (var segment in dropped) segment.Completion?.Invoke();
        }

        /// <summary>The engine's current sample time, while the engine runs and the node is attached.</summary>
        public AVAudioTime LastRenderTime
        {
            get
            {
                var engine = EngineInternal;
                if (engine == null || !engine.Running) return null;
                engine.Advance();
                return new AVAudioTime(engine.SampleTime, engine.SampleRate);
            }
        }

        /// <summary>The frames this player has rendered since Play, or null when it is not playing.</summary>
        public AVAudioTime PlayerTimeForNodeTime(AVAudioTime nodeTime)
        {
            lock (AVAudioEngine.RenderLock) return Playing && nodeTime != null ? new AVAudioTime(_playerSampleTime, GetBusOutputFormat(0).SampleRate) : null;
        }

        internal override float[][] Render(int frames, long sampleTime)
        {
            var samples = Silence(frames);
            if (!Playing) return samples;
            var done = 0;
            while (done < frames && _segments.Count > 0)
            {
                var segment = _segments.Peek();
                var source = segment.File.Samples;
                var count = (int)Math.Min(frames - done, segment.End - segment.Position);
                for (var c = 0; c < samples.Length && c < source.Length; c++) source[c].AsSpan((int)segment.Position, count).CopyTo(samples[c].AsSpan(done));
                segment.Position += count;
                done += count;
                if (segment.Position >= segment.End)
                {
                    _segments.Dequeue();
                    segment.Completion?.Invoke();
                }
            }
            _playerSampleTime += frames;
            Scale(samples, Volume);
            return samples;
        }

        sealed class Segment
        {
            public AVAudioFile File;
            public long Position;
            public long End;
            public Action Completion;
        }
    }

    public partial class AVAudioUnit : AVAudioNode { }

    public partial class AVAudioUnitEffect : AVAudioUnit
    {
        public bool Bypass { get; set; }
    }

    public partial class AVAudioUnitTimeEffect : AVAudioUnit
    {
        public bool Bypass { get; set; }
    }

    /// <summary>Plays its input at Rate: it pulls Rate times the frames it gives (nearest sample, pitch ignored).</summary>
    public partial class AVAudioUnitTimePitch : AVAudioUnitTimeEffect
    {
        double _pendingInputFrames;

        public float Rate { get; set; } = 1;
        public float Pitch { get; set; }

        internal override float[][] Render(int frames, long sampleTime)
        {
            if (Bypass || Rate == 1) return base.Render(frames, sampleTime);
            _pendingInputFrames += frames * (double)Rate;
            var inputFrames = (int)_pendingInputFrames;
            _pendingInputFrames -= inputFrames;
            var input = base.Render(inputFrames, sampleTime);
            var samples = Silence(frames);
            for (var c = 0; c < samples.Length && c < input.Length && inputFrames > 0; c++)
                for (var i = 0; i < frames; i++) samples[c][i] = input[c][Math.Min(inputFrames - 1, (int)((long)i * inputFrames / frames))];
            return samples;
        }
    }

    public partial class AVAudioUnitEQFilterParameters : NSObject
    {
        public AVAudioUnitEQFilterType FilterType { get; set; }
        public float Frequency { get; set; }
        public float Bandwidth { get; set; }
        public float Gain { get; set; }
        public bool Bypass { get; set; }
    }

    public partial class AVAudioUnitEQ : AVAudioUnitEffect
    {
        public AVAudioUnitEQ(nuint numberOfBands) { Bands = Enumerable.Range(0, (int)numberOfBands).Select(_ => new AVAudioUnitEQFilterParameters()).ToArray(); }
        public AVAudioUnitEQFilterParameters[] Bands { get; }
        public float GlobalGain { get; set; }
    }

    public partial class AVAudioEngine : NSObject
    {
        /// <summary>One lock for every graph's rendering and changes (the render thread of the host).</summary>
        internal static readonly object RenderLock = new object();
        readonly List<AVAudioNode> _nodes = new List<AVAudioNode>();
        AVAudioMixerNode _mainMixerNode;
        AVAudioOutputNode _outputNode;
        Timer _clock;
        Stopwatch _stopwatch;
        long _clockStartSampleTime;

        public bool AutoShutdownEnabled { get; set; }
        public bool Running { get; private set; }
        public bool IsInManualRenderingMode { get; private set; }
        public AVAudioFormat ManualRenderingFormat { get; private set; }
        public uint ManualRenderingMaximumFrameCount { get; private set; }
        public long ManualRenderingSampleTime => IsInManualRenderingMode ? SampleTime : 0;

        internal long SampleTime { get; private set; }
        internal double SampleRate => OutputNode.GetBusOutputFormat(0).SampleRate;

        public AVAudioOutputNode OutputNode
        {
            get
            {
                lock (RenderLock)
                {
                    if (_outputNode == null) AttachNode(_outputNode = new AVAudioOutputNode());
                    return _outputNode;
                }
            }
        }

        /// <summary>Created on first use and connected to the output node.</summary>
        public AVAudioMixerNode MainMixerNode
        {
            get
            {
                lock (RenderLock)
                {
                    if (_mainMixerNode == null)
                    {
                        AttachNode(_mainMixerNode = new AVAudioMixerNode());
                        Connect(_mainMixerNode, OutputNode, null);
                    }
                    return _mainMixerNode;
                }
            }
        }

        public void AttachNode(AVAudioNode node)
        {
            lock (RenderLock)
            {
                node.EngineInternal = this;
                if (!_nodes.Contains(node)) _nodes.Add(node);
            }
        }

        public void DetachNode(AVAudioNode node)
        {
            if (node == null) return;
            lock (RenderLock)
            {
                foreach (var other in _nodes) other.Inputs.Remove(node);
                node.Inputs.Clear();
                node.EngineInternal = null;
                _nodes.Remove(node);
            }
        }

        /// <summary>Connects the source's output to the target, replacing the source's earlier connection.</summary>
        public void Connect(AVAudioNode sourceNode, AVAudioNode targetNode, AVAudioFormat format)
        {
            // There is no check that both nodes are attached to this engine, which AVFoundation
            // requires and enforces with an exception.
            lock (RenderLock)
            {
                foreach (var other in _nodes) other.Inputs.Remove(sourceNode);
                sourceNode.OutputFormat = format;
                targetNode.Inputs.Add(sourceNode);
            }
        }

        /// <summary>
        /// Starting never fails in the stub and gives no error, while AVFoundation returns false
        /// with an error, for example when the hardware can't start.
        /// </summary>
        public bool StartAndReturnError(out NSError outError)
        {
            outError = null;
            lock (RenderLock)
            {
                if (Running) return true;
                Running = true;
                if (!IsInManualRenderingMode)
                {
                    _stopwatch = Stopwatch.StartNew();
                    _clockStartSampleTime = SampleTime;
                    _clock = new Timer(_ => Tick(), null, 10, Timeout.Infinite);
                }
            }
            return true;
        }

        public void Stop()
        {
            Advance();
            lock (RenderLock)
            {
                _clock?.Dispose();
                _clock = null;
                Running = false;
            }
        }

        public bool EnableManualRenderingMode(AVAudioEngineManualRenderingMode mode, AVAudioFormat pcmFormat, uint maximumFrameCount, out NSError outError)
        {
            outError = null;
            lock (RenderLock)
            {
                if (Running)
                {
                    outError = AVAudioFile.Error("The engine must be stopped to enable manual rendering mode.");
                    return false;
                }
                IsInManualRenderingMode = true;
                ManualRenderingFormat = pcmFormat;
                ManualRenderingMaximumFrameCount = maximumFrameCount;
                SampleTime = 0;
            }
            return true;
        }

        public void DisableManualRenderingMode()
        {
            Stop();
            lock (RenderLock) IsInManualRenderingMode = false;
        }

        public AVAudioEngineManualRenderingStatus RenderOffline(uint numberOfFrames, AVAudioPcmBuffer buffer, out NSError outError)
        {
            outError = null;
            lock (RenderLock)
            {
                if (!IsInManualRenderingMode || !Running || numberOfFrames > buffer.FrameCapacity || numberOfFrames > ManualRenderingMaximumFrameCount)
                {
                    outError = AVAudioFile.Error("The engine can't render offline now.");
                    return AVAudioEngineManualRenderingStatus.Error;
                }
                var samples = OutputNode.Pull((int)numberOfFrames, SampleTime);
                for (var c = 0; c < buffer.Format.ChannelCount && c < samples.Length; c++) samples[c].CopyTo(buffer.Channel(c));
                buffer.FrameLength = numberOfFrames;
                SampleTime += numberOfFrames;
            }
            return AVAudioEngineManualRenderingStatus.Success;
        }

        /// <summary>Renders, in real time, the frames due since the engine started.</summary>
        internal void Advance()
        {
            lock (RenderLock)
            {
                if (!Running || IsInManualRenderingMode) return;
                var due = _clockStartSampleTime + (long)(_stopwatch.Elapsed.TotalSeconds * SampleRate);
                while (SampleTime < due)
                {
                    var frames = (int)Math.Min(due - SampleTime, 4096);
                    OutputNode.Pull(frames, SampleTime);
                    SampleTime += frames;
                }
            }
        }

        /// <summary>One tick at a time: the next is set when this one has rendered.</summary>
        void Tick()
        {
            try
            {
                Advance();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"AVAudioEngine render: {ex}");
            }
            lock (RenderLock) _clock?.Change(10, Timeout.Infinite);
        }

        protected override void Dispose(bool disposing)
        {
            lock (RenderLock)
            {
                _clock?.Dispose();
                _clock = null;
                Running = false;
            }
            base.Dispose(disposing);
        }
    }
}
