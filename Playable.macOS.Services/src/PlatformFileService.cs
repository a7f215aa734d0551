using AppKit;
using Foundation;
using Playable.Application.Files;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Common.Tasks;
using System.IO;

namespace Playable.macOS.Services
{
	public class PlatformFileService : IPlatformFileService
	{
		private readonly ITaskRunner _taskRunner;

		public PlatformFileService(ITaskRunner taskRunner)
		{
			_taskRunner = taskRunner;
		}

		public void ShowInSystemWindow(string filePath)
		{
			// false marks the URL as a file rather than a directory.
			var fileUrl = new NSUrl(filePath, false);
			NSWorkspace.SharedWorkspace.ActivateFileViewer(new NSUrl[] { fileUrl });
		}

		public void OpenFile(string filePath)
		{
			NSWorkspace.SharedWorkspace.OpenFile(filePath);
		}

		public void RequestDownloadFromCloud(string filePath)
		{
			var fileUrl = NSUrl.FromFilename(filePath);

			// Only run RequestDownloadFromCloud in background as it is very slow due to opening the file
			_taskRunner.StartInvokeOnBackground(() =>
			{
				using var fileCoordinator = new NSFileCoordinator();
				// Reading through a file coordinator makes the system fetch a cloud placeholder;
				// the callback has nothing else to do.
				fileCoordinator.CoordinateRead(fileUrl, NSFileCoordinatorReadingOptions.WithoutChanges, out var error, url =>
				{
					// Intentionally empty, we just want to access this file. Since we are accessing a cloud file, the actual file on disk will convert automatically on CoordinateRead
				});

				// Errors cannot reach the caller from the background, so they are only logged.
				if (error != null)
				{
					Log.Instance.Error($"{nameof(RequestDownloadFromCloud)} {nameof(NSFileCoordinator.CoordinateRead)} produced error: {error}");
				}
			});
		}

		/// <summary>
		/// Invalid paths return false before building the placeholder path.
		/// </summary>
		public bool FileExistsInCloud(string filePath)
		{
			if (!PathUtils.IsValidFilePath(filePath))
			{
				return false;
			}

			return File.Exists(GetCloudPath(filePath));
		}

		public string GetCloudPath(string filePath)
		{
			string? directoryPath = Path.GetDirectoryName(filePath);
			string fileName = Path.GetFileName(filePath);
			// For "/d/song.mp3" this gives "/d/.song.mp3.icloud", the hidden placeholder of a file
			// not yet downloaded.
			return Path.Combine(directoryPath!, $".{fileName}.icloud");
		}
	}
}
