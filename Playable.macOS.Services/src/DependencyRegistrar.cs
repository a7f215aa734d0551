/*
 * Binds each platform-neutral service interface to its macOS implementation in the shared
 * container, one singleton per interface.
 */
using Playable.Application.Files;
using Playable.Application.Platform;
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Application.Versioning;
using Playable.Common.DependencyInjection;
using Playable.Common.Logging;
using Playable.Common.Tasks;

namespace Playable.macOS.Services
{
	public static class DependencyRegistrar
	{
		/// <summary>
		/// Call once at startup before anything resolves these interfaces. FileDialogService,
		/// PlatformFileService and UserDialogService take constructor arguments
		/// (IFileTypeConverter, ITaskRunner) that are also registered here, so all of them share
		/// the one TaskRunner and converter instance.
		/// </summary>
		public static void RegisterDependencies()
		{
			DependencyContainer.Instance.RegisterSingleton<IBundleInfoProvider, BundleInfoProvider>();
			DependencyContainer.Instance.RegisterSingleton<IFileDialogService, FileDialogService>();
			DependencyContainer.Instance.RegisterSingleton<IFileTypeConverter, FileTypeConverter>();
			DependencyContainer.Instance.RegisterSingleton<IFolderPathProvider, FolderPathProvider>();
			DependencyContainer.Instance.RegisterSingleton<IPlatformFileService, PlatformFileService>();
			DependencyContainer.Instance.RegisterSingleton<IRuntimeContext, RuntimeContext>();
			DependencyContainer.Instance.RegisterSingleton<ISystemLog, SystemLog>();
			DependencyContainer.Instance.RegisterSingleton<ITaskRunner, TaskRunner>();
			DependencyContainer.Instance.RegisterSingleton<IUserDialogService, UserDialogService>();
			DependencyContainer.Instance.RegisterSingleton<IOperatingSystem, OperatingSystem>();
		}
	}
}
