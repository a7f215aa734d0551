/*
 * Alignment choices for each axis; HandleView reads the vertical one to place itself.
 */
namespace Playable.Mac.Controls
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
