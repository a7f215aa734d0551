/*
 * Converts an NSColor to the domain Color by reading its red, green, blue and alpha components as
 * floats.
 */
using AppKit;
using Playable.Domain;

namespace Playable.Mac.Drawing
{
    internal static class NSColorExtensions
    {
        public static Color ToColor(this NSColor nsColor)
        {
            return new Color((float) nsColor.RedComponent, (float) nsColor.GreenComponent, (float) nsColor.BlueComponent,
                (float) nsColor.AlphaComponent);
        }
    }
}
