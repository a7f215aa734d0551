/*
 * Holds CGColor values for drawing: fixed toolbar highlight, time-point line and active-object
 * colors, plus helpers converting between CGColor and 0xRRGGBBAA integers or hex strings. The
 * static constructor resolves the user settings provider from the dependency container, subscribes
 * to the "WindowAppearanceChanged" message so the cached wave colors are reset to null, and resets
 * them once.
 */
using System;
using CoreGraphics;
using Playable.Application.Settings;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Messaging;

namespace Playable.Mac.Styling
{
    public static class ApplicationColors
    {
        #region Fields
        private static readonly Random _random = new Random();
        private static IUserSettingsProvider _userSettingsProvider;
        /// <summary>
        /// Cached wave colors; InitializeColors sets both back to null on each appearance change.
        /// </summary>
        private static CGColor _waveColor;
        private static CGColor _waveTipsColor;

        // The toolbar color components were chosen by sampling the button highlight color
        // in Xcode.  The RGB components were grayscale, so that's why they all have 
        // the same value.  The highlight stroke color has a greater alpha value than the 
        // fill color.
        public static readonly CGColor ToolbarIconHighlightStrokeColor = new CGColor(0.5f, 0.5f, 0.5f, 0.6f);
        public static readonly CGColor ToolbarIconHighlightFillColor = new CGColor(0.5f, 0.5f, 0.5f, 0.1f);
        /// <summary>
        /// 0x959595FF gives red, green and blue of 149/255, about 0.584, at full alpha.
        /// </summary>
        public static readonly CGColor TimePointLineColor = ColorFromRgbaUint(0x959595FF);

        // This color chosen from sampling the text color of the TransportLabel.
        public static readonly CGColor ActiveObjectColor = new CGColor(0.015686275f, 0.35686275f, 0.87058824f, 1f);
        #endregion

        #region Constructors
        static ApplicationColors()
        {
            _userSettingsProvider = DependencyContainer.Instance.Resolve<IUserSettingsProvider>();

            // Clear the cached colors on general redraw events.
            Messaging.MessageService.Instance.Subscribe(typeof(ApplicationColors), "WindowAppearanceChanged", InitializeColors);

            InitializeColors();
        }

        private static void InitializeColors()
        {
            _waveColor = null;
            _waveTipsColor = null;
        }
        #endregion

        #region Properties
        public static CGColor BorderColor
        {
            // 0xFF decodes to red, green and blue 0 with alpha 1, opaque black; a new instance is
            // built on each get.
            get { return ColorFromRgbaUint(0xFF); }
        }
        #endregion

        #region Helpers
        private static CGColor ColorFromRgbaHexString(string rgbaHexString)
        {
            // The string must be bare hex digits; invalid text throws FormatException and more
            // than 32 bits throws OverflowException.
            uint rgba = uint.Parse(rgbaHexString, System.Globalization.NumberStyles.HexNumber | System.Globalization.NumberStyles.AllowHexSpecifier);
            return ColorFromRgbaUint(rgba);
        }

        private static CGColor ColorFromRgbaUint(uint rgbaValue)
        {
            // Each byte is masked out, shifted down and divided by 255.0, so the first byte is red
            // and the last alpha.
            float redComponent = (float)(((rgbaValue & 0xFF000000) >> 24) / 255.0);
            float greenComponent = (float)(((rgbaValue & 0x00FF0000) >> 16) / 255.0);
            float blueComponent = (float)(((rgbaValue & 0x0000FF00) >> 8) / 255.0);
            float alphaComponent = (float)((rgbaValue & 0x000000FF) / 255.0);

            return new CGColor(redComponent, greenComponent, blueComponent, alphaComponent);
        }

        private static string ColorToRgbaHexString(CGColor color)
        {
            // "X" drops leading zeros: opaque black, 0x000000FF, becomes "FF".
            return ColorToRgbaUint(color).ToString("X");
        }

        private static uint ColorToRgbaUint(CGColor color)
        {
            // Components are read as red, green, blue, alpha, so the color needs four components.
            var red = color.Components[0];
            var green = color.Components[1];
            var blue = color.Components[2];
            var alpha = color.Components[3];

            // Adding 0.5 before truncation rounds to nearest: 0.584 × 255 = 148.9, plus 0.5 gives
            // 149.4, truncated to 149.
            return (uint)((red * 255) + 0.5) << 24 |
                (uint)((green * 255) + 0.5) << 16 |
                (uint)((blue * 255) + 0.5) << 8 |
                (uint)((alpha * 255) + 0.5);
        }

        private static CGColor GetRandomColor()
        {
            // Next(256) yields 0 to 255, so each channel spans 0.0 to 1.0.
            float r = _random.Next(256) / 255.0f;
            float g = _random.Next(256) / 255.0f;
            float b = _random.Next(256) / 255.0f;

            return new CGColor(r, g, b);
        }
        #endregion
    }
}
