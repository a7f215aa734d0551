/*
 * Implements the platform audio system for one file by delegating to two objects. The AudioFile
 * answers the length, channel, frame and rate queries and builds waveform windows. The
 * AudioComponentGroup exposes the engine, plays the file, and takes the tempo, pitch, EQ and level
 * settings. Capture taps bus 0 of the main mixer and writes each played buffer to a file until
 * EndCapture or Dispose releases the tap and the file. Export puts the group in export mode,
 * renders the range offline chunk by chunk into a file, then leaves that mode.
 */
using AVFoundation;
using Foundation;
using Playable.Application.Audio;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Domain;
using Playable.Domain.Export;
using System;
using System.Threading;

namespace Playable.macOS.Audio
{
    /// <summary>
    /// The platform audio system for one file: the file gives the length, channels and waveform,
    /// the component group plays it, renders it offline for export and is tapped for capture.
    /// </summary>
    internal class NativeAudioPlayer : IPlatformAudioSystem
    {
        /// <summary>
        /// Frames requested per tap callback during capture.
        /// </summary>
        private const uint _captureBufferFrameCount = 4096;

        private readonly AudioFile _audioFile;
        private readonly AudioComponentGroup _audioComponentGroup;
        /// <summary>
        /// Volatile so that the render loop in Export sees a cancel set from another thread.
        /// </summary>
        private volatile bool _isExportCancelled;
        private AVAudioNode _captureNode;
        private AVAudioFile _captureFile;

        public NativeAudioPlayer(AudioFile audioFile, AudioComponentGroup audioComponentGroup)
        {
            _audioFile = audioFile;
            _audioComponentGroup = audioComponentGroup;
        }

        public bool IsFileLoaded => _audioFile.IsFileLoaded;

        public double TimeLength => _audioFile.TimeLength;

        public int ChannelCount => _audioFile.ChannelCount;

        public long FrameCount => _audioFile.FrameCount;

        public double SampleRate => _audioFile.SampleRate;

        public bool EqIsActive
        {
            set => _audioComponentGroup.EqIsActive = value;
        }

        public EqBand[] EqBands
        {
            set => _audioComponentGroup.EqBands = value;
        }

        public double Tempo
        {
            get => _audioComponentGroup.Tempo;
            set => _audioComponentGroup.Tempo = value;
        }

        public double Pitch
        {
            get => _audioComponentGroup.Pitch;
            set => _audioComponentGroup.Pitch = value;
        }

        public double Gain
        {
            set => _audioComponentGroup.Gain = value;
        }

        public double Volume
        {
            set => _audioComponentGroup.Volume = value;
        }

        public double Pan
        {
            set => _audioComponentGroup.Pan = value;
        }

        public FrameWindowCollection GetFrameWindows(long startFrameIndex, long frameCount, int frameWindowCount, CancellationToken cancellationToken)
        {
            return _audioFile.GetFrameWindows(startFrameIndex, frameCount, frameWindowCount, cancellationToken);
        }

        public void LoadFile()
        {
            _audioFile.LoadFile();
        }

        /// <summary>
        /// The graph holds the old file's player, so it is torn down with the file.
        /// </summary>
        public void InvalidateFile()
        {
            _audioComponentGroup.DeinitializeAudio();
            _audioFile.InvalidateFile();
        }

        public void PlayAudioFromPosition(double playPosition)
        {
            _audioComponentGroup.Play(playPosition);
        }

        public double GetPlayPosition()
        {
            return _audioComponentGroup.GetPlayPosition();
        }

        public void Stop()
        {
            _audioComponentGroup.Stop();
        }

        /// <summary>
        /// Writes what plays (the main mixer's output) to the file until EndCapture.
        /// </summary>
        public void StartCapture(string outputFilePath)
        {
            // Removes any earlier tap and closes its file, so repeated calls keep at most one
            // capture running.
            EndCapture();

            // The main mixer and its format are read next, so the engine must be set up first.
            _audioComponentGroup.EnsureAudioInitialized();

            var mainMixerNode = _audioComponentGroup.AudioEngine.MainMixerNode;
            // The tap and the file share the mixer's bus 0 format, so each tapped buffer can be
            // written as it is.
            var format = mainMixerNode.GetBusOutputFormat(0);
            var captureFile = GetOutputFile(outputFilePath, format);

            mainMixerNode.InstallTapOnBus(0, _captureBufferFrameCount, format, (buffer, when) =>
            {
                // Errors are logged rather than thrown, because the block runs for every buffer
                // and capture should go on.
                captureFile.WriteFromBuffer(buffer, out var error);
                AudioError.Log(error);
            });

            _captureNode = mainMixerNode;
            _captureFile = captureFile;
        }

        public void EndCapture()
        {
            _captureNode?.RemoveTapOnBus(0);
            _captureNode = null;

            _captureFile?.Dispose();
            _captureFile = null;
        }

        /// <summary>
        /// Blocks until the range (the whole file when null) is rendered offline into the file at the
        /// current tempo, or until CancelExport. Progress runs from 0 to 1.
        /// </summary>
        public void Export(ExportArguments exportArguments, DoubleRange? timeRange, IProgress<float> progress)
        {
            // Cleared at the start so that a cancel from an earlier export does not end this one
            // at once.
            _isExportCancelled = false;

            // The engine's manual rendering format and frame limit are read inside the try, so
            // export mode must come first. The finally then leaves export mode on every exit,
            // including a throw.
            _audioComponentGroup.EnableExportMode();

            try
            {
                var audioEngine = _audioComponentGroup.AudioEngine;

                // The output file takes the group's output node format. The buffer holds the most
                // frames that one RenderOffline call may give.
                using (var outputFile = GetOutputFile(exportArguments.ExportFilePath, _audioComponentGroup.GetOutputNodeFormat()))
                using (var buffer = new AVAudioPcmBuffer(audioEngine.ManualRenderingFormat, audioEngine.ManualRenderingMaximumFrameCount))
                {
                    _audioComponentGroup.Play(timeRange);

                    var renderFrameCount = GetRenderFrameCount(timeRange);

                    progress?.Report(0f);

                    // ManualRenderingSampleTime counts the frames rendered so far. For 10000
                    // frames and a capacity of 4096, the loop renders 4096, 4096 and then 1808.
                    while (audioEngine.ManualRenderingSampleTime < renderFrameCount && !_isExportCancelled)
                    {
                        var frameCount = (uint)Math.Min(buffer.FrameCapacity, renderFrameCount - audioEngine.ManualRenderingSampleTime);

                        var status = audioEngine.RenderOffline(frameCount, buffer, out var error);
                        AudioError.Throw(error);

                        // A non-success status that comes without an NSError still aborts the
                        // export.
                        if (status != AVAudioEngineManualRenderingStatus.Success)
                        {
                            throw new AudioException($"Offline rendering failed with status {status}.");
                        }

                        outputFile.WriteFromBuffer(buffer, out error);
                        AudioError.Throw(error);

                        // The last chunk brings this to 1, unless the export was cancelled first.
                        progress?.Report((float)audioEngine.ManualRenderingSampleTime / renderFrameCount);
                    }
                }
            }
            finally
            {
                _audioComponentGroup.DisableExportMode();
            }
        }

        public void CancelExport()
        {
            _isExportCancelled = true;
        }

        /// <summary>
        /// The rendered output lasts the file frames of the range divided by the tempo.
        /// </summary>
        private long GetRenderFrameCount(DoubleRange? timeRange)
        {
            // Without a range the whole file is rendered. The end is clamped to FrameCount.
            var startFrameIndex = timeRange.HasValue ? AudioConversion.TimeToFrameIndex(timeRange.Value.Start, SampleRate) : 0;
            var endFrameIndex = timeRange.HasValue ? Math.Min(AudioConversion.TimeToFrameIndex(timeRange.Value.End, SampleRate), FrameCount) : FrameCount;

            // If the range's times convert to frames 44100 and 132300, the 88200 file frames at
            // tempo 2 give ceil(88200 / 2) = 44100 rendered frames.
            return (long)Math.Ceiling((endFrameIndex - startFrameIndex) / Tempo);
        }

        private static AVAudioFile GetOutputFile(string outputFilePath, AVAudioFormat outputNodeFormat)
        {
            var settings = AudioSettingsFactory.GetOutputFileSettings(outputFilePath, outputNodeFormat);

            try
            {
                var file = new AVAudioFile(NSUrl.FromFilename(outputFilePath), settings, out var error);
                AudioError.Throw(error);
                return file;
            }
            catch (AudioException)
            {
                // AudioExceptions from AudioError.Throw pass through unchanged, so only other
                // exceptions are logged and wrapped with the path.
                throw;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                throw new AudioException($"The file {outputFilePath} cannot be written.", ex);
            }
        }

        public void Dispose()
        {
            // The tap is removed before the component group, which exposes the engine, is
            // disposed.
            EndCapture();
            _audioComponentGroup.Dispose();
        }
    }
}
