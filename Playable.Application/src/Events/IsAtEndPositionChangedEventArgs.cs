/*
 * Read-only argument object carrying whether the position is at the end.
 */
namespace Playable.Application.Events
{
    public class IsAtEndPositionChangedEventArgs
    {
        public bool IsAtEndPosition { get; }

        public IsAtEndPositionChangedEventArgs(bool isAtEndPosition)
        {
            IsAtEndPosition = isAtEndPosition;
        }
    }
}
