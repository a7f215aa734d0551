using System;
using System.Collections.Generic;
using System.IO;
using Playable.Application.Files;
using Playable.Application.Licensing;
using Playable.Application.Licensing.Trial;
using Playable.Application.Platform;
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Application.Versioning;
using Playable.Common.DependencyInjection;

namespace Playable.Tests.Licensing
{
    // Test doubles for the host's (macOS) side of the licensing jobs: 004/009 implement these
    // interfaces in the program.

    public class TestFolderPathProvider : IFolderPathProvider
    {
        public string UserProfileFolder { get; } = Path.Combine(Path.GetTempPath(), "PlayableLicensingTests", Guid.NewGuid().ToString("N"));
        public string LibraryFolder => UserProfileFolder;
        public string ApplicationSupportAppFolder => UserProfileFolder;
        public string LogsAppFolder => UserProfileFolder;
    }

    /// <summary>
    /// Three in-memory stores, as the Mac provider has three.
    /// </summary>
    public class TestAppRunInfoStoreProvider : IAppRunInfoStoreProvider
    {
        public TestAppRunInfoStore[] Stores { get; } = { new TestAppRunInfoStore(), new TestAppRunInfoStore(), new TestAppRunInfoStore() };
        public IEnumerable<IAppRunInfoStore> InfoStores => Stores;
    }

    public class TestAppRunInfoStore : IAppRunInfoStore
    {
        public DateTime? Value { get; set; }
        public DateTime? GetFirstRunDateTime() => Value;
        public void SetFirstRunDateTime(DateTime value) => Value = value;
    }

    public class TestTrialDialogProvider : ITrialDialogProvider
    {
        public List<string> Shown { get; } = new List<string>();
        public void ShowTrialReminderDialog() => Shown.Add("Reminder");
        public void ShowTrialExpiredDialog() => Shown.Add("Expired");
        public void DismissTrialReminderDialog() => Shown.Add("Dismissed");
    }

    public class TestLicenseDetailsDialogProvider : ILicenseDetailsDialogProvider
    {
        public int ShowCount { get; private set; }
        public void ShowDialog() => ShowCount++;
    }

    public class TestUrlLauncher : IUrlLauncher
    {
        public List<string> Launched { get; } = new List<string>();
        public void Launch(string url) => Launched.Add(url);
    }

    public class TestBundleInfoProvider : IBundleInfoProvider
    {
        public string BundleName => "Playable";
        public string BundleShortVersionString => "1.0.0";
        public string BundleVersion => "1";
        public string HumanReadableCopyright => "";
        public string GetBundleContentFilePath(string bundlePath) => bundlePath;
    }

    public class TestRuntimeContext : IRuntimeContext
    {
        public bool IsDeveloper => false;
    }

    public class TestOperatingSystem : IOperatingSystem
    {
        public bool SupportsTheming => true;
    }

    public class TestPlatformFileService : IPlatformFileService
    {
        public void ShowInSystemWindow(string filePath) { }
        public void OpenFile(string filePath) { }
        public void RequestDownloadFromCloud(string filePath) { }
        public bool FileExistsInCloud(string filePath) => false;
        public string GetCloudPath(string filePath) => filePath;
    }

    public class TestFileDialogService : IFileDialogService
    {
        public string GetOpenFilePathOrNull(FileType[] fileTypes) => null;
        public string[] GetOpenFilePathsOrNull(FileType[] fileTypes) => null;
        public string GetSaveAsFilePathOrNull(FileType fileType, string defaultFilePath, string dialogTitle = null, string actionName = null) => null;
    }

    public class TestUserDialogService : IUserDialogService
    {
        public void WarnNonModal(string message) { }
        public void WarnModal(string message) { }
        public void CriticalModal(string message) { }
        public UserDialogResponse Question(string message, params UserDialogResponse[] possibleResponses) => UserDialogResponse.Cancel;
    }

    public static class LicensingContainer
    {
        /// <summary>
        /// A container filled by the application registrar, with the host's side played by the
        /// doubles above.
        /// </summary>
        public static DependencyContainer Create()
        {
            var container = new DependencyContainer();
            Playable.Application.DependencyRegistrar.RegisterDependencies(container);
            container.RegisterSingleton<IFolderPathProvider, TestFolderPathProvider>();
            container.RegisterSingleton<IAppRunInfoStoreProvider, TestAppRunInfoStoreProvider>();
            container.RegisterSingleton<ITrialDialogProvider, TestTrialDialogProvider>();
            container.RegisterSingleton<ILicenseDetailsDialogProvider, TestLicenseDetailsDialogProvider>();
            container.RegisterSingleton<IUrlLauncher, TestUrlLauncher>();
            container.RegisterSingleton<IBundleInfoProvider, TestBundleInfoProvider>();
            container.RegisterSingleton<IRuntimeContext, TestRuntimeContext>();
            container.RegisterSingleton<IOperatingSystem, TestOperatingSystem>();
            container.RegisterSingleton<IPlatformFileService, TestPlatformFileService>();
            container.RegisterSingleton<IFileDialogService, TestFileDialogService>();
            container.RegisterSingleton<IUserDialogService, TestUserDialogService>();
            return container;
        }
    }
}
