/*
 * Builds the per-user macOS folder paths the app uses from the home folder and the application id.
 */
using System;
using System.IO;
using Playable.Application.Settings;

namespace Playable.macOS.Services
{
	public class FolderPathProvider : IFolderPathProvider
	{
		/// <summary>
		/// Paths are computed once here and never created on disk; an AppId of "Foo" gives
		/// ~/Library/Application Support/Foo and ~/Library/Logs/Foo.
		/// </summary>
		public FolderPathProvider(IApplicationSettings applicationSettings)
		{
			UserProfileFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			LibraryFolder = Path.Combine(UserProfileFolder, "Library");
			ApplicationSupportAppFolder = Path.Combine(LibraryFolder, "Application Support", applicationSettings.AppId);
			LogsAppFolder = Path.Combine(LibraryFolder, "Logs", applicationSettings.AppId);
		}

		public string UserProfileFolder { get; }
		public string LibraryFolder { get; }
		public string ApplicationSupportAppFolder { get; }
		public string LogsAppFolder { get; }
	}
}
