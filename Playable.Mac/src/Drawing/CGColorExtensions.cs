/*
 * Derives new CGColors from an existing one by replacing alpha, scaling the RGB channels, or
 * pushing them away from mid-grey. Components is read as red, green, blue, alpha, so the color
 * must carry at least four components in that order.
 */
using CoreGraphics;
using Playable.Common;

namespace Playable.Mac.Drawing
{
    internal static class CGColorExtensions
    {
        /// <summary>
        /// Lighter scales RGB by 1.25 and Darker by 1 / 1.25 = 0.8.
        /// </summary>
        private const float _defaultMultiplier = 1.25f;

        public static CGColor WithAlpha(this CGColor color, float alpha)
        {
            var red = color.Components[0];
            var green = color.Components[1];
            var blue = color.Components[2];

            // Unlike the other methods, nothing here is clamped, so alpha is used as passed.
            return new CGColor(red, green, blue, alpha);
        }

        public static CGColor Lighter(this CGColor color)
        {
            return Multiply(color, _defaultMultiplier);
        }

        public static CGColor Darker(this CGColor color)
        {
            return Multiply(color, 1 / _defaultMultiplier);
        }

        public static CGColor Multiply(this CGColor color, float multiplier)
        {
            var red = color.Components[0];
            var green = color.Components[1];
            var blue = color.Components[2];
            var alpha = color.Components[3];

            // Each channel is clamped after scaling, e.g. red 0.9 × 1.25 = 1.125 becomes 1; alpha
            // is kept unchanged.
            red = Constrain.InRange(red * multiplier, 0, 1);
            green = Constrain.InRange(green * multiplier, 0, 1);
            blue = Constrain.InRange(blue * multiplier, 0, 1);

            return new CGColor(red, green, blue, alpha);
        }

        public static CGColor MultiplyAwayFromMidPoint(this CGColor color, float multiplier)
        {
            var red = color.Components[0];
            var green = color.Components[1];
            var blue = color.Components[2];
            var alpha = color.Components[3];

            // Distance from 0.5 is scaled, e.g. multiplier 2 turns 0.7 into 0.9 and 0.3 into 0.1;
            // a multiplier below 1 pulls channels toward grey.
            red = Constrain.InRange((red - 0.5f) * multiplier + 0.5f, 0, 1);
            green = Constrain.InRange((green - 0.5f) * multiplier + 0.5f, 0, 1);
            blue = Constrain.InRange((blue - 0.5f) * multiplier + 0.5f, 0, 1);

            return new CGColor(red, green, blue, alpha);
        }
    }
}
