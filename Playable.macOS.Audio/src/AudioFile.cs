/*
 * Wraps an AVAudioFile that is opened on demand from a path, and tracks whether loading is still
 * required. LoadFile must run before File or any property derived from it, which throw
 * AudioFileNotProcessedException until then. A failed load leaves the state at Required so
 * LoadFile can be retried. InvalidateFile disposes the handle and makes the next LoadFile reopen
 * it. GetFrameWindows reads through a new AudioFileReader over the loaded file on each call.
 */
using AVFoundation;
using Foundation;
using Playable.Application.Audio;
using Playable.Application.Files;
using Playable.Common.Logging;
using System;
using System.Threading;

namespace Playable.macOS.Audio
{
    internal class AudioFile : IDisposable
    {
        private readonly string _filePath;
        private AVAudioFile _file;
        private FileLoad _fileLoad;

        public AudioFile(string filePath)
        {
            _filePath = filePath;
        }

        public int ChannelCount => (int)File.FileFormat.ChannelCount;

        public long FrameCount => File.Length;

        public double SampleRate => File.FileFormat.SampleRate;

        /// <summary>
        /// Frames divided by frames per second, so 441000 frames at 44100 Hz give 10 seconds; the
        /// long is promoted to double, so the fraction is kept.
        /// </summary>
        public double TimeLength => FrameCount / SampleRate;

        public AVFoundation.AVAudioFormat ProcessingFormat => File.ProcessingFormat;

        public AVAudioFile File
        {
            get
            {
                if (!IsFileProcessed)
                {
                    throw new AudioFileNotProcessedException($"The file has not been processed. Ensure {nameof(AudioFile)}.{nameof(LoadFile)} is called first.");
                }

                return _file;
            }
        }

        /// <summary>
        /// Only Required counts as unprocessed; Required is the first enum member and so the
        /// default, which means a new instance needs LoadFile.
        /// </summary>
        private bool IsFileProcessed { get => _fileLoad != FileLoad.Required; }

        public bool IsFileLoaded => _fileLoad.Equals(FileLoad.Successful);

        public void InvalidateFile()
        {
            _file?.Dispose();
            _file = null;

            _fileLoad = FileLoad.Required;
        }

        public void LoadFile()
        {
            // Once a load has succeeded, further calls return at once, so the file is opened only
            // once until InvalidateFile.
            if (IsFileProcessed)
            {
                return;
            }

            try
            {
                _file = GetFile(_filePath);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                // Resets to Required so a later LoadFile tries again, and wraps the cause with the
                // path.
                _fileLoad = FileLoad.Required;
                throw new AudioFileNotLoadableException("The file " + _filePath + " cannot be loaded. It may be of an unsupported format.", ex);
            }

            _fileLoad = FileLoad.Successful;
        }

        public FrameWindowCollection GetFrameWindows(long startFrameIndex, long frameCount, int frameWindowCount, CancellationToken cancellationToken)
        {
            var reader = new AudioFileReader(File);
            return reader.GetFrameWindows(startFrameIndex, frameCount, frameWindowCount, cancellationToken);
        }

        private AVAudioFile GetFile(string filePath)
        {
            // An error reported through the out parameter is thrown, so LoadFile reports the file as
            // not loadable.
            var file = new AVAudioFile(NSUrl.FromFilename(filePath), out var error);

            AudioError.Throw(error);

            return file;
        }

        public void Dispose()
        {
            _file?.Dispose();
        }

        private enum FileLoad
        {
            Required,
            Successful,
            Unsuccessful,
        }
    }
}
