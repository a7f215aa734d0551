/*
 * Result of processing a file: succeeded, failed or canceled.
 */
namespace Playable.Application.Files
{
    public enum ProcessingOutcome
    {
        Succeeded,
        Failed,
        Canceled
    }
}
