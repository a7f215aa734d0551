/*
 * Inputs that move the file loader's state machine, covering lookup, cloud download, access
 * checks, processing outcome, cancellation and reload.
 */
namespace Playable.Application.Files
{
    internal enum FileLoadTrigger
    {
        LoadRequested,
        NotFound,
        FoundInFileSystem,
        FoundInCloud,
        Appeared,
        PathChanged,
        PreDownloadTimeoutExpired,
        CancelLoad,
        Accessible,
        Inaccessible,
        Processed,
        ProcessingFailed,
        Reload
    }
}
