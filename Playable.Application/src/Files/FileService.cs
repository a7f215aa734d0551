/*
 * Wraps file dialogs, disk access and project-opening messages for the rest of the application.
 * Dialog methods pass straight to the file dialog service, while the read and write helpers use
 * System.IO and report access problems by logging and, for reads, a non-modal warning. Opening
 * files sorts paths with PathGroup and sends ProjectOpenFile or AddFilesToProject through the
 * message service. The platform file service is used only for cloud existence checks.
 */
using System;
using System.IO;
using System.Linq;
using Playable.Application.Settings;
using Playable.Application.Users;
using Playable.Common.Logging;
using Playable.Messaging;

namespace Playable.Application.Files
{
    internal class FileService : IFileService
    {
        private readonly IFileDialogService _fileDialogService;
        private readonly IUserDialogService _userDialogService;
        private readonly IMessageService _messageService;
        private readonly IPlatformFileService _platformFileService;

        public FileService(IFileDialogService fileDialogService,
            IUserDialogService userDialogService,
            IMessageService messageService,
            IPlatformFileService platformFileService)
        {
            _fileDialogService = fileDialogService;
            _userDialogService = userDialogService;
            _messageService = messageService;
            _platformFileService = platformFileService;
        }

        public string GetOpenFilePathOrNull(params FileType[] fileTypes)
        {
            return _fileDialogService.GetOpenFilePathOrNull(fileTypes);
        }

        public string[] GetOpenFilePathsOrNull(params FileType[] fileTypes)
        {
            return _fileDialogService.GetOpenFilePathsOrNull(fileTypes);
        }

        public string GetSaveAsFilePathOrNull(FileType fileType, string defaultFilePath, string dialogTitle = null, string actionName = null)
        {
            return _fileDialogService.GetSaveAsFilePathOrNull(fileType, defaultFilePath, dialogTitle, actionName);
        }

        public void WriteAllText(string filePath, string contents)
        {
            // A bare file name has no directory part, so no directory is created and the file is
            // written relative to the current directory.
            var directoryName = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrWhiteSpace(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            File.WriteAllText(filePath, contents);
        }

        public string ReadAllText(string path)
        {
            // A missing file and denied access both return null; only denied access warns the
            // user.
            if (!FileExists(path)) return null;

            try
            {
                return File.ReadAllText(path);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Instance.Error(e);

                _userDialogService.WarnNonModal($"Playable does not have access to {path}{Environment.NewLine}{Environment.NewLine}{UserStrings.FileLocationAccessAdviceSentence}");
            }

            return null;
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// A null path returns false without asking the cloud service.
        /// </summary>
        public bool FileExistsOnDiskOrInCloud(string path) => 
            path != null && (FileExists(path) || _platformFileService.FileExistsInCloud(path));

        /// <summary>
        /// This moves a file.
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="targetFilePath"></param>
        /// <param name="overwrite">Deletes any existing file at the target path before moving</param>
        public void MoveFile(string sourceFilePath, string targetFilePath, bool overwrite)
        {
            // File.Delete does nothing when the target is absent, so overwrite also works for a
            // new path; without overwrite, File.Move throws if the target exists.
            if (overwrite)
            {
                File.Delete(targetFilePath);
            }

            File.Move(sourceFilePath, targetFilePath);
        }
        
        public void DeleteFile(string path)
        {
            File.Delete(path);
        }
        
        public bool HasReadAccess(string path)
        {
            try
            {
                // Only access-denied errors become false; a missing file or other IO error still
                // throws to the caller.
                CheckReadAccess(path);
            }
            catch (System.UnauthorizedAccessException e)
            {
                Log.Instance.Error(e);
                return false;
            }

            return true;
        }

        public void CheckReadAccess(string path)
        {
            // Opening and then closing a read stream is the whole test; nothing is read.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read)) { }
        }

        public void OpenAllFiles(string[] paths)
        {
            var pathGroup = new PathGroup(paths);

            // Unknown paths are not checked, so a project plus unrecognised files opens the
            // project, and audio plus unrecognised files sends every path on.
            if (pathGroup.ProjectPaths.Any() && pathGroup.AudioPaths.Any())
            {
                _userDialogService.WarnNonModal("When opening a project, it must be the only file that is opened.");
                return;
            }

            if (pathGroup.ProjectPaths.Any())
            {
                // Even if we've been given many project paths, only open the last one. (If we do all, they will overlap
                // one another to such an extent that they will be barely visible.)
                _messageService.Send("ProjectOpenFile", pathGroup.ProjectPaths.Last());
            }
            else
            {
                _messageService.Send("AddFilesToProject", paths);
            }
        }

        public void OpenProjectFile()
        {
            var filePath = GetOpenFilePathOrNull(FileTypes.ProjectFileType);

            // A cancelled dialog returns null, which ends the method without sending anything.
            if (filePath == null)
            {
                return;
            }

            _messageService.Send("ProjectOpenFile", filePath);
        }

        public void OpenAudioFiles()
        {
            var paths = GetOpenFilePathsOrNull(FileTypes.AudioFileTypes);

            if (paths == null)
            {
                return;
            }

            _messageService.Send("AddFilesToProject", paths);
        }

        /// <summary>
        /// Throws if the file does not exist.
        /// </summary>
        public long GetFileSizeBytes(string filePath) => new FileInfo(filePath).Length;

        /// <summary>
        /// Built from the user profile folder on each read; the result is not cached.
        /// </summary>
        public string DefaultUserApplicationDirectory => 
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Playable");

        /// <summary>
        /// Appends a counter before the extension until no file by that name exists on disk or in
        /// the cloud. The counter starts at 2, so if song.wav is taken the result is song 2.wav,
        /// then song 3.wav.
        /// </summary>
        public string GetUniqueFilename(string directory, string filename)
        {
            var unique = filename;
            var uniqueTarget = Path.Combine(directory, unique ?? "");
            var perhapsUnique = 1;

            while (FileExistsOnDiskOrInCloud(uniqueTarget))
            {
                perhapsUnique++;
                var extension = Path.GetExtension(filename);
                var simpleName = Path.GetFileNameWithoutExtension(filename);
                // Each candidate is built from the original name rather than the previous
                // candidate, so numbers do not pile up.
                unique = $"{simpleName} {perhapsUnique}{extension}";
                uniqueTarget = Path.Combine(directory, unique);
            }

            // Returns the name only; the caller joins it with the directory.
            return unique;
        }
    }
}
