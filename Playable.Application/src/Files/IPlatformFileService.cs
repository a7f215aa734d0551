/*
 * Platform file operations: reveal in the system window, open, and check, locate or request
 * download of cloud copies.
 */
namespace Playable.Application.Files
{
    public interface IPlatformFileService
    {
        void ShowInSystemWindow(string filePath);
        void OpenFile(string filePath);
        void RequestDownloadFromCloud(string filePath);
        bool FileExistsInCloud(string filePath);
        string GetCloudPath(string filePath);
    }
}
