/*
 * File-system facade covering save-as dialogs, text reads and writes, existence and access checks,
 * moves, deletes, opening project or audio files, size lookup and unique names within a directory.
 */
namespace Playable.Application.Files
{
    public interface IFileService
    {
        string GetSaveAsFilePathOrNull(FileType fileType, string defaultFilePath, string dialogTitle = null, string actionName = null);
        void WriteAllText(string filePath, string contents);
        string ReadAllText(string path);
        bool FileExists(string path);
        /// <summary>
        /// Unlike FileExists, this also covers a file that exists only in cloud storage.
        /// </summary>
        bool FileExistsOnDiskOrInCloud(string path);
        /// <summary>
        /// The overwrite flag decides whether an existing target may be replaced.
        /// </summary>
        void MoveFile(string sourceFilePath, string targetFilePath, bool overwrite);
        void DeleteFile(string path);
        bool HasReadAccess(string path);
        void CheckReadAccess(string path);
        void OpenAllFiles(string[] paths);
        void OpenProjectFile();
        void OpenAudioFiles();
        long GetFileSizeBytes(string filePath);
        string DefaultUserApplicationDirectory { get; }
        string GetUniqueFilename(string directory, string filename);
    }
}
