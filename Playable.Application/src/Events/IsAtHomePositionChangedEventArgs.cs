/*
 * Read-only argument object carrying whether the position is at home.
 */
namespace Playable.Application.Events
{
    public class IsAtHomePositionChangedEventArgs
    {
        public bool IsAtHomePosition { get; }

        public IsAtHomePositionChangedEventArgs(bool isAtHomePosition)
        {
            IsAtHomePosition = isAtHomePosition;
        }
    }
}
