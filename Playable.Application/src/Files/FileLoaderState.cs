/*
 * States of the internal file loader state machine, from initial lookup through cloud download,
 * access check and processing.
 */
namespace Playable.Application.Files
{
    internal enum FileLoaderState
    {
        Initial,
        Loading,
        CheckingExistence,
        NotFound,
        AvailableInCloud,
        DownloadingFromCloud,
        CheckingAccess,
        Processing,
        Complete,
        LoadFailed,
        Loaded
    }
}
