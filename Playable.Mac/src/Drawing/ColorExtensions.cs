/*
 * Converts the domain Color to AppKit and CoreGraphics colors by passing its R, G, B and A
 * straight through.
 */
using AppKit;
using CoreGraphics;
using Playable.Domain;

namespace Playable.Mac.Drawing
{
    internal static class ColorExtensions
    {
        public static NSColor ToNsColor(this Color color)
        {
            return NSColor.FromRgba(color.R, color.G, color.B, color.A);
        }

        public static CGColor ToCgColor(this Color color)
        {
            return new CGColor(color.R, color.G, color.B, color.A);
        }
    }
}
