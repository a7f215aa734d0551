/*
 * Shows open and save-as dialogs filtered by file types, returning a path or paths, or null when
 * none is chosen.
 */
namespace Playable.Application.Files
{
    public interface IFileDialogService
    {
        string GetOpenFilePathOrNull(FileType[] fileTypes);
        string[] GetOpenFilePathsOrNull(FileType[] fileTypes);
        string GetSaveAsFilePathOrNull(FileType fileType, string defaultFilePath, string dialogTitle = null, string actionName = null);
    }
}
