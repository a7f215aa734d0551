using AVFoundation;
using Foundation;
using Playable.Application.Audio;
using System;

namespace Playable.macOS.Audio
{
    /// <summary>
    /// Plays one segment of the file at a time. The position is the segment's start time plus the
    /// player time the node has rendered since it started.
    /// </summary>
    internal class PlayerNode : IDisposable
    {
        private readonly AVAudioFile _file;
        private double _segmentStartTime;
        // Set once the node had no render time, until the next Play or ResetIsValid.
        private bool _isInvalid;

        public PlayerNode(AVAudioFile file)
        {
            _file = file;
            Node = new AVAudioPlayerNode();
        }

        public AVAudioPlayerNode Node { get; }

        public bool Playing => Node.Playing;

        /// <summary>
        /// Schedules [fromTime, toTime) of the file, null meaning its start or end, and plays it.
        /// </summary>
        public void Play(double? fromTime, double? toTime)
        {
            var sampleRate = _file.ProcessingFormat.SampleRate;
            var startFrameIndex = Math.Min(fromTime.HasValue ? AudioConversion.TimeToFrameIndex(fromTime.Value, sampleRate) : 0, _file.Length);
            var endFrameIndex = toTime.HasValue ? Math.Min(AudioConversion.TimeToFrameIndex(toTime.Value, sampleRate), _file.Length) : _file.Length;

            try
            {
                Node.Stop();

                // From the end of the file there is nothing to schedule; the position still runs on
                // past the end, so the caller stops.
                if (endFrameIndex > startFrameIndex)
                {
                    Node.ScheduleSegment(_file, startFrameIndex, (uint)(endFrameIndex - startFrameIndex), null, null);
                }

                _segmentStartTime = AudioConversion.FrameIndexToTime(startFrameIndex, sampleRate);
                _isInvalid = false;

                Node.Play();
            }
            catch (ObjCException ex)
            {
                throw new AudioException($"The player node could not play from frame {startFrameIndex}.", ex);
            }
        }

        public void Stop()
        {
            Node.Stop();
        }

        public double GetPosition()
        {
            if (_isInvalid)
            {
                throw new InvalidPlayerNodeException("The player node has no valid render time.");
            }

            var nodeTime = Node.LastRenderTime;
            var playerTime = nodeTime != null && nodeTime.SampleTimeValid ? Node.PlayerTimeForNodeTime(nodeTime) : null;

            if (playerTime == null || !playerTime.SampleTimeValid)
            {
                _isInvalid = true;
                throw new InvalidPlayerNodeException("The player node has no valid render time.");
            }

            return _segmentStartTime + AudioConversion.FrameIndexToTime(playerTime.SampleTime, playerTime.SampleRate);
        }

        public void ResetIsValid()
        {
            _isInvalid = false;
        }

        public void Dispose()
        {
            Node.Dispose();
        }
    }
}
