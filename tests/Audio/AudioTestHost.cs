using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using Playable.Application.Audio;
using Playable.Application.Files;
using Playable.Application.Platform;
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Common.DependencyInjection;
using Playable.Common.Tasks;
using Playable.Domain;

namespace Playable.Tests.Audio
{
    // The host's side of the audio jobs (main thread, dialogs, folders, Finder), which 009 gives the
    // program; the audio itself runs through 008, the Apple stand-in and 005's AudioSystem.

    public class AudioTestTaskRunner : ITaskRunner
    {
        public void Invoke(Action action) => action();
        public void InvokeOnMain(Action action) => action();
        public void StartInvokeOnBackground(Action action) => Task.Run(action);
        public void StartInvokeOnMain(Action action) => action();
    }

    public class AudioTestUserDialogService : IUserDialogService
    {
        public ConcurrentQueue<string> Warnings { get; } = new ConcurrentQueue<string>();
        public void WarnNonModal(string message) => Warnings.Enqueue(message);
        public void WarnModal(string message) => Warnings.Enqueue(message);
        public void CriticalModal(string message) => Warnings.Enqueue(message);
        public UserDialogResponse Question(string message, params UserDialogResponse[] possibleResponses) => UserDialogResponse.Cancel;
    }

    public class AudioTestFolderPathProvider : IFolderPathProvider
    {
        public string UserProfileFolder { get; } = Path.Combine(Path.GetTempPath(), "PlayableAudioTests", Guid.NewGuid().ToString("N"));
        public string LibraryFolder => UserProfileFolder;
        public string ApplicationSupportAppFolder => UserProfileFolder;
        public string LogsAppFolder => UserProfileFolder;
    }

    public class AudioTestFileDialogService : IFileDialogService
    {
        public string GetOpenFilePathOrNull(FileType[] fileTypes) => null;
        public string[] GetOpenFilePathsOrNull(FileType[] fileTypes) => null;
        public string GetSaveAsFilePathOrNull(FileType fileType, string defaultFilePath, string dialogTitle = null, string actionName = null) => null;
    }

    public class AudioTestPlatformFileService : IPlatformFileService
    {
        public void ShowInSystemWindow(string filePath) { }
        public void OpenFile(string filePath) { }
        public void RequestDownloadFromCloud(string filePath) { }
        public bool FileExistsInCloud(string filePath) => false;
        public string GetCloudPath(string filePath) => filePath;
    }

    public class AudioTestRuntimeContext : IRuntimeContext
    {
        public bool IsDeveloper => false;
    }

    public class AudioTestOperatingSystem : IOperatingSystem
    {
        public bool SupportsTheming => false;
    }

    public class ProgressRecorder : IProgress<float>
    {
        public ConcurrentQueue<float> Values { get; } = new ConcurrentQueue<float>();
        public void Report(float value) => Values.Enqueue(value);
    }

    /// <summary>
    /// The shared container filled as the program fills it: the application registrar and the
    /// macOS audio registrar, with the host doubles above. Also writes small WAV files.
    /// </summary>
    public class AudioTestHost : IDisposable
    {
        private static readonly object _lock = new object();
        private static IAudioPlayerFactory _audioPlayerFactory;
        private static AudioTestUserDialogService _userDialogService;
        private static ISampleAggregateProviderFactory _sampleAggregateProviderFactory;

        public AudioTestHost()
        {
            Folder = Path.Combine(Path.GetTempPath(), "PlayableAudioTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            lock (_lock)
            {
                if (_audioPlayerFactory != null) return;
                ObjCRuntime.NativeStubLibrary.Install();
                var container = DependencyContainer.Instance;
                Playable.Application.DependencyRegistrar.RegisterDependencies(container);
                Playable.macOS.Audio.DependencyRegistrar.RegisterDependencies();
                container.RegisterSingleton<ITaskRunner, AudioTestTaskRunner>();
                container.RegisterSingleton<IUserDialogService, AudioTestUserDialogService>();
                container.RegisterSingleton<IFolderPathProvider, AudioTestFolderPathProvider>();
                container.RegisterSingleton<IFileDialogService, AudioTestFileDialogService>();
                container.RegisterSingleton<IPlatformFileService, AudioTestPlatformFileService>();
                container.RegisterSingleton<IRuntimeContext, AudioTestRuntimeContext>();
                container.RegisterSingleton<IOperatingSystem, AudioTestOperatingSystem>();
                _userDialogService = (AudioTestUserDialogService)container.Resolve<IUserDialogService>();
                _sampleAggregateProviderFactory = container.Resolve<ISampleAggregateProviderFactory>();
                _audioPlayerFactory = container.Resolve<IAudioPlayerFactory>();
            }
        }

        public string Folder { get; }

        public AudioTestUserDialogService UserDialogService => _userDialogService;

        public ISampleAggregateProviderFactory SampleAggregateProviderFactory => _sampleAggregateProviderFactory;

        /// <summary>
        /// Loads the file and pushes a new track's settings, as the track view model does.
        /// </summary>
        public IAudioSystem Load(string filePath)
        {
            var audioSystem = _audioPlayerFactory.GetAudioSystem(filePath);
            audioSystem.LoadFile();
            audioSystem.Gain = 1;
            audioSystem.Volume = 1;
            audioSystem.EqBands = Enumerable.Range(0, 15).Select(_ => new EqBand()).ToArray();
            return audioSystem;
        }

        public const int SampleRate = 8000;

        /// <summary>
        /// A 16-bit stereo WAV whose frames all differ until the silent tail: left i - 16000, right
        /// -i / 2 (frameCount up to 32000).
        /// </summary>
        public string WriteWav(string name, int frameCount, int silentFrameCount = 0)
        {
            var path = Path.Combine(Folder, name);
            using (var writer = new WaveFileWriter(path, new WaveFormat(SampleRate, 16, 2)))
            {
                var samples = Enumerable.Range(0, frameCount)
                    .SelectMany(i => i < frameCount - silentFrameCount ? new[] { (short)(i - 16000), (short)(-i / 2) } : new short[2])
                    .ToArray();
                writer.WriteSamples(samples, 0, samples.Length);
            }
            return path;
        }

        /// <summary>The samples of WriteWav's frame i as they are read back.</summary>
        public static (float Left, float Right) Frame(int i) => ((i - 16000) / 32768f, -i / 2 / 32768f);

        public static float[][] ReadWav(string path)
        {
            using var reader = new WaveFileReader(path);
            var provider = reader.ToSampleProvider();
            var channels = reader.WaveFormat.Channels;
            var interleaved = new List<float>();
            var buffer = new float[4096];
            int count;
            while ((count = provider.Read(buffer.AsSpan())) > 0) interleaved.AddRange(buffer.Take(count));
            return Enumerable.Range(0, channels).Select(c => interleaved.Where((_, k) => k % channels == c).ToArray()).ToArray();
        }

        public static async Task WaitUntil(Func<bool> condition, int timeoutMilliseconds = 5000)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds > timeoutMilliseconds) throw new TimeoutException();
                await Task.Delay(10);
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
