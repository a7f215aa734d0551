// Stands in for AppKit's drawing classes (NSColor, NSFont, NSImage, NSGraphicsContext, NSGraphics,
// NSBezierPath, NSCursor): colours keep their components; drawing calls are accepted and nothing
// is drawn. Named images are read from the main bundle's resources.
using System;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public enum NSCompositingOperation : ulong { Clear = 0, Copy = 1, SourceOver = 2, SourceIn = 3, SourceOut = 4, SourceAtop = 5 }

    public partial class NSColor : NSObject
    {
        public NSColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { RedComponent = red; GreenComponent = green; BlueComponent = blue; AlphaComponent = alpha; }
        public static NSColor FromRgb(int red, int green, int blue) => FromRgba(red, green, blue, 255);
        public static NSColor FromRgba(int red, int green, int blue, int alpha) => new NSColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
        public static NSColor FromRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new NSColor(red, green, blue, alpha);
        public static NSColor Clear => new NSColor(0, 0, 0, 0);
        public static NSColor LightGray => new NSColor(2 / 3f, 2 / 3f, 2 / 3f, 1);
        /// <summary>
        /// This is a fixed near-white colour whatever the appearance. In AppKit the label colour is
        /// dynamic and resolves to a dark colour in a light appearance.
        /// </summary>
        public static NSColor LabelColor => new NSColor(1, 1, 1, 0.85f);
        public static NSColor SystemRedColor => new NSColor(1, 69 / 255f, 58 / 255f, 1);
        public static NSColor DisabledControlText => new NSColor(1, 1, 1, 0.25f);
        public nfloat RedComponent { get; }
        public nfloat GreenComponent { get; }
        public nfloat BlueComponent { get; }
        public nfloat AlphaComponent { get; }
        public CGColor CGColor => new CGColor(RedComponent, GreenComponent, BlueComponent, AlphaComponent);
        public void Set() { }
        public void SetFill() { }
    }

    public partial class NSFont : NSObject { }

    public partial class NSImage : NSObject
    {
        public NSImage(CGSize size) { Size = size; }

        /// <summary>The image of that name in the main bundle's resources (any extension), or null.</summary>
        public static NSImage ImageNamed(string name)
        {
            var folder = NSBundle.MainBundle.ResourcePath;
            // Each call builds a new image from the resources folder. AppKit caches named images
            // and also finds system images by name.
            var file = Directory.Exists(folder) ? Directory.EnumerateFiles(folder, name + ".*", SearchOption.AllDirectories).FirstOrDefault() : null;
            return file == null ? null : new NSImage(PngSize(file)) { Name = name };
        }

        public static NSImage ImageWithSize(CGSize size, bool flipped, Func<CGRect, bool> drawingHandler) => new NSImage(size);
        public string Name { get; private set; }
        public CGSize Size { get; set; }
        public void DrawInRect(CGRect dstRect, CGRect srcRect, NSCompositingOperation operation, nfloat delta) { }

        static CGSize PngSize(string file)
        {
            var bytes = new byte[24];
            using (var stream = File.OpenRead(file)) if (stream.Read(bytes, 0, 24) < 24 || bytes[1] != 'P') return new CGSize(0, 0);
            // The size read from the file's header is used as it is. AppKit gives an image's size
            // in points, so a high-resolution image reports a different size there.
            return new CGSize(bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19], bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23]);
        }
    }

    public partial class NSGraphicsContext : NSObject
    {
        public static NSGraphicsContext CurrentContext { get; } = new NSGraphicsContext();
        public CGContext CGContext { get; } = new CGContext();
    }

    public static partial class NSGraphics { public static void RectFill(CGRect rect, NSCompositingOperation op) { } }

    public partial class NSBezierPath : NSObject
    {
        public static NSBezierPath FromRoundedRect(CGRect rect, nfloat xRadius, nfloat yRadius) => new NSBezierPath();
        public void Fill() { }
        public void Stroke() { }
    }

    public partial class NSCursor : NSObject
    {
        public static NSCursor PointingHandCursor { get; } = new NSCursor();
        public static NSCursor ResizeLeftRightCursor { get; } = new NSCursor();
    }
}
