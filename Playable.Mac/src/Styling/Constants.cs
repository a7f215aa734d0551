/*
 * Line widths shared by drawing code; the thick width is double the thin one.
 */
namespace Playable.Mac.Styling
{
    public static class Constants
    {
        public const float ThinLineWidth = 1.25f;
        public const float ThickLineWidth = 2.5f;
    }
}
