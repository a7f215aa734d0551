// Stands in for the macOS platform services of 004/009 (folders, files, dialogs, main thread,
// licence and trial dialogs): nothing is shown, questions answer Don't Save, the export dialog OK, work runs on the calling
// thread, and settings go to a temporary folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Playable.Application.ApplicationUpdates;
using Playable.Application.Export;
using Playable.Application.Files;
using Playable.Application.Licensing;
using Playable.Application.Licensing.Trial;
using Playable.Application.Platform;
using Playable.Application.RecordSession;
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Application.Versioning;
using Playable.Common.DependencyInjection;
using Playable.Common.Tasks;

namespace Playable.Tests.TrackTests
{
    public class TestPlatform : IRuntimeContext, IOperatingSystem, IFolderPathProvider, IFileDialogService,
        IFileTypeConverter, IUserDialogService, IUrlLauncher, IBundleInfoProvider, ITaskRunner,
        IPlatformFileService, IApplicationUpdateAvailableViewProvider, IRecordSessionViewFactory,
        IExportAudioDialogFactory, IExportAudioDialog, IExportingViewFactory, IExportingAudioDialog, ITrialDialogProvider, ILicenseDetailsDialogProvider,
        IAppRunInfoStoreProvider, IAppRunInfoStore
    {
        public static readonly string Folder = Directory.CreateTempSubdirectory("playable-tests").FullName;

        /// <summary>Registers the test platform, then the application as its registrar joins it.</summary>
        public static DependencyContainer NewContainer()
        {
            var container = new DependencyContainer();
            TestAudioFactory.Reset();
            container.RegisterSingleton<IRuntimeContext, TestPlatform>();
            container.RegisterSingleton<IOperatingSystem, TestPlatform>();
            container.RegisterSingleton<IFolderPathProvider, TestPlatform>();
            container.RegisterSingleton<IFileDialogService, TestPlatform>();
            container.RegisterSingleton<IFileTypeConverter, TestPlatform>();
            container.RegisterSingleton<IUserDialogService, TestPlatform>();
            container.RegisterSingleton<IUrlLauncher, TestPlatform>();
            container.RegisterSingleton<IBundleInfoProvider, TestPlatform>();
            container.RegisterSingleton<ITaskRunner, TestPlatform>();
            container.RegisterSingleton<IPlatformFileService, TestPlatform>();
            container.RegisterSingleton<IApplicationUpdateAvailableViewProvider, TestPlatform>();
            container.RegisterSingleton<IRecordSessionViewFactory, TestPlatform>();
            container.RegisterSingleton<IExportAudioDialogFactory, TestPlatform>();
            container.RegisterSingleton<IExportingViewFactory, TestPlatform>();
            container.RegisterSingleton<ITrialDialogProvider, TestPlatform>();
            container.RegisterSingleton<ILicenseDetailsDialogProvider, TestPlatform>();
            container.RegisterSingleton<IAppRunInfoStoreProvider, TestPlatform>();
            Playable.Application.DependencyRegistrar.RegisterDependencies(container);
            container.RegisterSingleton<Playable.Application.Audio.INativeAudioPlayerFactory, TestAudioFactory>();
            container.RegisterSingleton<Playable.Common.Timers.ITimerFactory, TestAudioFactory>();
            return container;
        }

        public bool IsDeveloper => false;
        public bool SupportsTheming => false;
        public string UserProfileFolder => Folder;
        public string LibraryFolder => Folder;
        public string ApplicationSupportAppFolder => Folder;
        public string LogsAppFolder => Folder;
        public string GetOpenFilePathOrNull(FileType[] fileTypes) => null;
        public string[] GetOpenFilePathsOrNull(FileType[] fileTypes) => null;
        public string GetSaveAsFilePathOrNull(FileType fileType, string defaultFilePath, string dialogTitle = null,
            string actionName = null) => null;
        public object Convert(FileType[] fileTypes) => fileTypes;
        public void WarnNonModal(string message) { }
        public void WarnModal(string message) { }
        public void CriticalModal(string message) { }
        public UserDialogResponse Question(string message, params UserDialogResponse[] possibleResponses) =>
            UserDialogResponses.DontSave;
        public void Launch(string url) { }
        public string BundleName => "Playable";
        public string BundleShortVersionString => "1.0";
        public string BundleVersion => "1";
        public string HumanReadableCopyright => "";
        public string GetBundleContentFilePath(string bundlePath) => Path.Combine(Folder, bundlePath);
        public void StartInvokeOnBackground(Action action) => Task.Run(action);
        public void StartInvokeOnMain(Action action) => action();
        public void InvokeOnMain(Action action) => action();
        public void Invoke(Action action) => action();
        public void ShowInSystemWindow(string filePath) { }
        public void OpenFile(string filePath) { }
        public void RequestDownloadFromCloud(string filePath) { }
        public bool FileExistsInCloud(string filePath) => false;
        public string GetCloudPath(string filePath) => filePath + ".icloud";
        public IApplicationUpdateAvailableView GetUpdateAvailableView(IApplicationUpdateAvailableViewModel viewModel) => null;
        public IRecordSessionIntroDialog CreateNewIntroDialog() => null;
        public IGetAudioFormatDialog CreateNewGetAudioFormatDialog(string[] filenameExtensions,
            string selectedFilenameExtension) => null;
        public IAwaitingCaptureOverlay CreateNewAwaitingCaptureOverlay() => null;
        public ICapturingOverlay CreateNewCapturingOverlay() => null;
        public IExportAudioDialog CreateNewExportAudioDialog(IExportAudioViewModel exportAudioViewModel) => this;
        public void ShowModal(Action<UserDialogResponse> onResponse) => onResponse(UserDialogResponse.Ok);
        public IExportingAudioDialog CreateNewExportingAudioDialog() => this;
        public event EventHandler Cancelled;
        public string ProgressText { set { } }
        public Playable.Domain.TimeRangeOption TimeRangeOption { set { } }
        public void ShowModal() { }
        public void Close() => Cancelled = null;
        public void ShowTrialReminderDialog() { }
        public void ShowTrialExpiredDialog() { }
        public void DismissTrialReminderDialog() { }
        public void ShowDialog() { }
        public IEnumerable<IAppRunInfoStore> InfoStores => new[] { this };
        public DateTime? GetFirstRunDateTime() => DateTime.UtcNow;
        public void SetFirstRunDateTime(DateTime value) { }
    }
}
