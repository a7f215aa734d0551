// Stands in for AppKit's NSEvent (keyboard, mouse and scroll events with their macOS key codes and
// modifier flags), local event monitors and tracking areas. Events are made with the factory
// methods AppKit has (KeyEvent, MouseEvent) and delivered with NSWindow.SendEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public partial class NSEvent : NSObject
    {
        static readonly List<Monitor> Monitors = new List<Monitor>();

        public NSEventType Type { get; private set; }
        public NSEventModifierMask ModifierFlags { get; private set; }
        public string Characters { get; private set; } = "";
        public string CharactersIgnoringModifiers { get; private set; } = "";
        public ushort KeyCode { get; private set; }
        public bool IsARepeat { get; private set; }
        public CGPoint LocationInWindow { get; private set; }
        public nint WindowNumber { get; private set; }
        public NSWindow Window => NSApplication.SharedApplication.Windows.FirstOrDefault(w => w.WindowNumber == WindowNumber);
        public double Timestamp { get; private set; }
        public nint ClickCount { get; private set; }
        public nfloat DeltaX { get; private set; }
        public nfloat DeltaY { get; private set; }

        /// <summary>The modifier keys held now: those of the last event delivered.</summary>
        public static NSEventModifierMask CurrentModifierFlags { get; private set; }

        /// <summary>The mouse buttons held now (bit 0 = left), as the delivered events left them.</summary>
        public static nuint CurrentPressedMouseButtons { get; private set; }

        public static NSEvent KeyEvent(NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, string keys, string ukeys, bool isARepeat, ushort code)
            => new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, Timestamp = time, WindowNumber = wNum, Characters = keys, CharactersIgnoringModifiers = ukeys, IsARepeat = isARepeat, KeyCode = code };

        public static NSEvent MouseEvent(NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, nint eNum, nint cNum, float pressure)
            => new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, Timestamp = time, WindowNumber = wNum, ClickCount = cNum };

        /// <summary>A scroll-wheel event; AppKit makes these from CGEvents, which this stand-in does not have.</summary>
        public static NSEvent ScrollWheelEvent(CGPoint location, NSEventModifierMask flags, nint wNum, nfloat deltaX, nfloat deltaY)
            => new NSEvent { Type = NSEventType.ScrollWheel, LocationInWindow = location, ModifierFlags = flags, WindowNumber = wNum, DeltaX = deltaX, DeltaY = deltaY };

        public static NSObject AddLocalMonitorForEventsMatchingMask(NSEventMask mask, Func<NSEvent, NSEvent> handler)
        {
            var monitor = new Monitor { Mask = mask, Handler = handler };
            lock (Monitors) Monitors.Add(monitor);
            return monitor;
        }

        public static void RemoveMonitor(NSObject eventMonitor) { lock (Monitors) Monitors.Remove(eventMonitor as Monitor); }

        /// <summary>
        /// What the application does with an event before the window gets it: updates the
        /// current modifier and button state and runs the local monitors, which may replace or
        /// swallow it (null).
        /// </summary>
        internal static NSEvent Preprocess(NSEvent theEvent)
        {
            CurrentModifierFlags = theEvent.ModifierFlags;
            if (theEvent.Type == NSEventType.LeftMouseDown) CurrentPressedMouseButtons |= 1;
            if (theEvent.Type == NSEventType.LeftMouseUp) CurrentPressedMouseButtons &= ~(nuint)1;
            if (theEvent.Type == NSEventType.RightMouseDown) CurrentPressedMouseButtons |= 2;
            if (theEvent.Type == NSEventType.RightMouseUp) CurrentPressedMouseButtons &= ~(nuint)2;
            Monitor[] monitors;
            lock (Monitors) monitors = Monitors.ToArray();
            foreach (var monitor in monitors)
            {
                if (theEvent == null) break;
                if ((monitor.Mask & (NSEventMask)(1UL << (int)theEvent.Type)) != 0) theEvent = monitor.Handler(theEvent);
            }
            return theEvent;
        }

        sealed class Monitor : NSObject
        {
            public NSEventMask Mask;
            public Func<NSEvent, NSEvent> Handler;
        }
    }

    public partial class NSTrackingArea : NSObject
    {
        public NSTrackingArea(CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo) { Rect = rect; Options = options; Owner = owner; UserInfo = userInfo; }
        public CGRect Rect { get; }
        public NSTrackingAreaOptions Options { get; }
        public NSObject Owner { get; }
        public NSDictionary UserInfo { get; }
    }
}
