/*
 * Stages of a selection gesture, from unknown through started and changed to ended.
 */
namespace Playable.Application.Commands
{
    public enum SelectionState
    {
        Unknown,
        Started,
        Changed,
        Ended
    }
}
