/*
 * Moves a window so that it is centred on another window, or on its own screen when no window is
 * given. The move is animated.
 */
using AppKit;

namespace Playable.Mac.Extensions
{
    public static class NSWindowExtensions
    {
        public static void CenterOn(this NSWindow @this, NSWindow window)
        {
            var referenceFrame = window != null
                ? window.Frame
                : @this.Screen.Frame;
            
            // Example: reference X 100 and width 1000 with a 400-wide window gives x = 100 + 600 /
            // 2 = 400.
            var x = referenceFrame.X + (referenceFrame.Width - @this.Frame.Width) / 2;
            var y = referenceFrame.Y + (referenceFrame.Height - @this.Frame.Height) / 2;

            @this.SetFrame(new CoreGraphics.CGRect(x, y, @this.Frame.Width, @this.Frame.Height), true);
        }
    }
}
