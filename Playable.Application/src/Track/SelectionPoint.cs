/*
 * Names which end of a selection is meant, if either: none, start or end.
 */
namespace Playable.Application.Track
{
    public enum SelectionPoint
    {
        None,
        Start,
        End
    }
}
