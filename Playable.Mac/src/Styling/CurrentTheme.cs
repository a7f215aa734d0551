/*
 * Defines a dark theme as a static palette of NSColor values: base colors built once from 0–255
 * components and exposed through role-named properties, so several roles share one color. For
 * example, the inactive title bar and the disabled overlay both return the same translucent gray.
 * The fixed base fields are created once, while the line, selection and overlay colors are built
 * anew on each access.
 */
using AppKit;

namespace Playable.Mac.Styling
{
    public static class CurrentTheme
    {
        #region Fields
        private static readonly NSColor _backgroundControl = NSColor.FromRgb(43, 49, 53);
        private static readonly NSColor _backgroundTitle = NSColor.FromRgb(53, 58, 61);
        private static readonly NSColor _backgroundDark = NSColor.FromRgb(47, 52, 55);
        private static readonly NSColor _backgroundDarker = NSColor.FromRgb(36, 43, 48);
        /// <summary>
        /// Alpha 76 of 255 is about 30 percent opacity.
        /// </summary>
        private static readonly NSColor _backgroundDisabled = NSColor.FromRgba(127, 127, 127, 76);

        private static readonly NSColor _foregroundEnabled = NSColor.FromRgb(240, 240, 250);
        private static readonly NSColor _foregroundActive = NSColor.FromRgb(4, 91, 222);
        #endregion

        #region Properties
        public static NSColor WindowTitleBarActiveColor => _backgroundTitle;
        public static NSColor WindowTitleBarInactiveColor => _backgroundDisabled;
        public static NSColor PanelBackgroundColor => _backgroundDarker;
        public static NSColor WaveBackgroundColor => _backgroundDark;
        public static NSColor DisabledOverlayColor => _backgroundDisabled;
        public static NSColor TimePointLabelBackgroundColor => _backgroundControl;

        public static NSColor LineHandleColor => _foregroundEnabled;
        public static NSColor LineHandleColorActive => _foregroundActive;

        /// <summary>
        /// Expression-bodied properties create a new NSColor on each access, unlike the cached
        /// fields above.
        /// </summary>
        public static NSColor SelectionStartLineColor => NSColor.FromRgba(0, 255, 255, 255);
        public static NSColor SelectionEndLineColor => NSColor.FromRgba(0, 255, 255, 255);
        public static NSColor PlayLineColor => NSColor.FromRgba(0, 255, 0, 204);
        public static NSColor PlayStartLineColor => NSColor.FromRgba(0, 255, 255, 127);

        /// <summary>
        /// Alpha 63 of 255 gives about 25 percent, so the waveform shows through the selection.
        /// </summary>
        public static NSColor WaveSelectionColor => NSColor.FromRgba(0, 15, 175, 63);

        /// <summary>
        /// Same RGB as the dark background, at alpha 229, about 90 percent opacity.
        /// </summary>
        public static NSColor InfoOverlayBackgroundColor => NSColor.FromRgba(47, 52, 55, 229);
        #endregion
    }
}
