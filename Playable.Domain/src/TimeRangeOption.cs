/*
 * Chooses whether an operation covers the whole track or only the selection.
 */
namespace Playable.Domain
{
    public enum TimeRangeOption
    {
        Track,
        Selection
    }
}
