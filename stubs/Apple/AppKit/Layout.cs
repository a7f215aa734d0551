// Stands in for AppKit's animation context, layout constraints, pasteboard and dragging info.
// Animations take effect at once (their completion runs right after the changes); constraints are
// accepted and not solved.
using System;
using System.Linq;
using Foundation;

namespace AppKit
{
    public partial class NSAnimationContext : NSObject
    {
        public static NSAnimationContext CurrentContext { get; } = new NSAnimationContext();
        public double Duration { get; set; } = 0.25;
        public static void BeginGrouping() { }
        public static void EndGrouping() { }

        public static void RunAnimation(Action<NSAnimationContext> changes, Action completionHandler)
        {
            changes(CurrentContext);
            completionHandler?.Invoke();
        }
    }

    public partial class NSLayoutConstraint : NSObject
    {
        NSLayoutConstraint(string format, NSDictionary views) { Format = format; Views = views; }
        public string Format { get; }
        public NSDictionary Views { get; }
        public static NSLayoutConstraint[] FromVisualFormat(string format, NSLayoutFormatOptions formatOptions, NSDictionary metrics, NSDictionary views) => new[] { new NSLayoutConstraint(format, views) };
    }

    public partial class NSPasteboard : NSObject
    {
        public static readonly NSString NSFilenamesType = new NSString("NSFilenamesPboardType");
        readonly System.Collections.Generic.Dictionary<string, NSObject> _items = new System.Collections.Generic.Dictionary<string, NSObject>();
        public string[] Types => _items.Keys.ToArray();
        public NSObject GetPropertyListForType(string dataType) => _items.TryGetValue(dataType, out var value) ? value : null;
        public bool SetPropertyListForType(NSObject plist, string dataType) { _items[dataType] = plist; return true; }

        /// <summary>Clears the pasteboard and declares the types that will be written.</summary>
        public nint DeclareTypes(string[] newTypes, NSObject newOwner) { _items.Clear(); foreach (var type in newTypes) _items[type] = null; return 0; }

        public bool SetStringForType(string str, string dataType) => SetPropertyListForType(new NSString(str), dataType);
        public string GetStringForType(string dataType) => GetPropertyListForType(dataType)?.ToString();
    }

    public partial class NSDraggingInfo : NSObject
    {
        public NSDraggingInfo(NSPasteboard pasteboard) { DraggingPasteboard = pasteboard; }
        public NSPasteboard DraggingPasteboard { get; }
    }
}
