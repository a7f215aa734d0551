// Stands in for AppKit's NSResponder and NSView: the responder chain and the view tree. Views keep
// their frame, bounds, subviews, superview, hidden state, tracking areas and cursor rects; they
// post NSViewFrameDidChangeNotification when their frame changes and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public partial class NSResponder : NSObject
    {
        public NSResponder() { }
        protected internal NSResponder(IntPtr handle) : base(handle) { }
        protected NSResponder(NSObjectFlag t) : base(t) { }
        protected NSResponder(NSCoder coder) { }

        public virtual NSResponder NextResponder { get; set; }
        public NSMenu Menu { get; set; }
        public virtual bool AcceptsFirstResponder() => false;
        public virtual bool BecomeFirstResponder() => true;
        public virtual bool ResignFirstResponder() => true;
        public virtual void KeyDown(NSEvent theEvent) => NextResponder?.KeyDown(theEvent);
        public virtual void KeyUp(NSEvent theEvent) => NextResponder?.KeyUp(theEvent);
        public virtual void MouseDown(NSEvent theEvent) => NextResponder?.MouseDown(theEvent);
        public virtual void MouseUp(NSEvent theEvent) => NextResponder?.MouseUp(theEvent);
        public virtual void MouseDragged(NSEvent theEvent) => NextResponder?.MouseDragged(theEvent);
        public virtual void MouseMoved(NSEvent theEvent) => NextResponder?.MouseMoved(theEvent);
        public virtual void MouseEntered(NSEvent theEvent) => NextResponder?.MouseEntered(theEvent);
        public virtual void MouseExited(NSEvent theEvent) => NextResponder?.MouseExited(theEvent);
        public virtual void RightMouseDown(NSEvent theEvent) => NextResponder?.RightMouseDown(theEvent);
        public virtual void ScrollWheel(NSEvent theEvent) => NextResponder?.ScrollWheel(theEvent);
    }

    public partial class NSView : NSResponder
    {
        public static readonly NSString FrameChangedNotification = new NSString("NSViewFrameDidChangeNotification");
        public static readonly NSString UpdatedTrackingAreasNotification = new NSString("NSViewDidUpdateTrackingAreasNotification");

        readonly List<NSView> _subviews = new List<NSView>();
        readonly List<NSTrackingArea> _trackingAreas = new List<NSTrackingArea>();
        CGRect _frame;
        CGRect _bounds;
        internal NSView _superview;
        internal NSWindow WindowOfContentView;
        bool _wantsLayer;

        public NSView() { }
        public NSView(CGRect frameRect) { _frame = frameRect; _bounds = new CGRect(0, 0, frameRect.Width, frameRect.Height); }
        public NSView(IntPtr handle) : base(handle) { }
        public NSView(NSCoder coder) : base(coder) { }
        protected NSView(NSObjectFlag t) : base(t) { }

        public virtual CGRect Frame
        {
            get => _frame;
            set
            {
                if (_frame == value) return;
                _frame = value;
                _bounds = new CGRect(_bounds.X, _bounds.Y, value.Width, value.Height);
                if (PostsFrameChangedNotifications) NSNotificationCenter.DefaultCenter.PostNotificationName(FrameChangedNotification, this);
            }
        }

        /// <summary>
        /// Setting Bounds here posts no NSViewBoundsDidChangeNotification, unlike AppKit, which
        /// posts it when a view's bounds change.
        /// </summary>
        public virtual CGRect Bounds { get => _bounds; set => _bounds = value; }
        public virtual bool Hidden { get; set; }
        public bool HiddenOrHasHiddenAncestor => Hidden || (_superview?.HiddenOrHasHiddenAncestor ?? false);
        public virtual bool NeedsDisplay { get; set; }
        public virtual bool IsFlipped => false;
        public bool WantsLayer { get => _wantsLayer; set { _wantsLayer = value; if (value && Layer == null) Layer = new CALayer(); } }
        public CALayer Layer { get; set; }
        public NSView Superview => _superview;
        public NSView[] Subviews => _subviews.ToArray();
        public NSWindow Window => WindowOfContentView ?? _superview?.Window;
        public override NSResponder NextResponder { get => base.NextResponder ?? (NSResponder)_superview ?? WindowOfContentView; set => base.NextResponder = value; }
        public nfloat AlphaValue { get; set; } = 1;

        /// <summary>The animation proxy; with nothing rendered, changes through it take effect at once.</summary>
        public NSView Animator => this;
        public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
        public NSViewResizingMask AutoresizingMask { get; set; }
        public NSViewLayerContentsRedrawPolicy LayerContentsRedrawPolicy { get; set; }
        public bool PostsFrameChangedNotifications { get; set; } = true;
        public string ToolTip { get; set; }
        public string Identifier { get; set; }

        /// <summary>A right click shows the view's context menu (Menu), else goes up the responder chain.</summary>
        public override void RightMouseDown(NSEvent theEvent) { if (Menu != null) NSMenu.PopUpContextMenu(Menu, theEvent, this); else base.RightMouseDown(theEvent); }

        /// <summary>
        /// Setting NeedsDisplay here never leads to a DrawRect call; AppKit calls DrawRect when it
        /// redraws a view marked for display.
        /// </summary>
        public virtual void DrawRect(CGRect dirtyRect) { }
        public virtual bool AcceptsFirstMouse(NSEvent theEvent) => false;
        public virtual void ResetCursorRects() { }

        /// <summary>The deepest visible view under the point (given in the superview's coordinates), or null.</summary>
        public virtual NSView HitTest(CGPoint aPoint)
        {
            if (Hidden || !Frame.Contains(aPoint)) return null;
            var local = FromSuperview(aPoint);
            for (var i = _subviews.Count - 1; i >= 0; i--)
            {
                var hit = _subviews[i].HitTest(local);
                if (hit != null) return hit;
            }
            return this;
        }

        public virtual void UpdateTrackingAreas() => NSNotificationCenter.DefaultCenter.PostNotificationName(UpdatedTrackingAreasNotification, this);

        public void AddSubview(NSView aView) => AddSubview(aView, NSWindowOrderingMode.Above, null);

        public void AddSubview(NSView aView, NSWindowOrderingMode place, NSView otherView)
        {
            aView.RemoveFromSuperview();
            var index = otherView == null ? (place == NSWindowOrderingMode.Below ? 0 : _subviews.Count) : _subviews.IndexOf(otherView) + (place == NSWindowOrderingMode.Below ? 0 : 1);
            _subviews.Insert(Math.Max(0, Math.Min(index, _subviews.Count)), aView);
            aView._superview = this;
        }

        public void RemoveFromSuperview()
        {
            _superview?._subviews.Remove(this);
            _superview = null;
        }

        /// <summary>
        /// The constraints are dropped and no layout pass runs, unlike AppKit, which installs them
        /// and lays the views out to satisfy them.
        /// </summary>
        public void AddConstraints(NSLayoutConstraint[] constraints) { }

        public CGPoint ConvertPointFromView(CGPoint aPoint, NSView aView) => FromWindow(aView == null ? aPoint : aView.ToWindow(aPoint));

        public CGRect ConvertRectFromView(CGRect aRect, NSView aView)
        {
            var a = ConvertPointFromView(aRect.Location, aView);
            var b = ConvertPointFromView(new CGPoint(aRect.X + aRect.Width, aRect.Y + aRect.Height), aView);
            return new CGRect(nfloat.Min(a.X, b.X), nfloat.Min(a.Y, b.Y), nfloat.Abs(b.X - a.X), nfloat.Abs(b.Y - a.Y));
        }

        /// <summary>Window coordinates (origin bottom left) of a point in this view.</summary>
        CGPoint ToWindow(CGPoint p)
        {
            var up = new CGPoint(p.X - Bounds.X, IsFlipped ? Bounds.Height - (p.Y - Bounds.Y) : p.Y - Bounds.Y);
            if (_superview == null || WindowOfContentView != null) return new CGPoint(Frame.X + up.X, Frame.Y + up.Y);
            var inSuper = new CGPoint(Frame.X + up.X, _superview.IsFlipped ? Frame.Y + Frame.Height - up.Y : Frame.Y + up.Y);
            return _superview.ToWindow(inSuper);
        }

        CGPoint FromWindow(CGPoint w)
        {
            if (_superview == null || WindowOfContentView != null) return Local(new CGPoint(w.X - Frame.X, w.Y - Frame.Y));
            return FromSuperview(_superview.FromWindow(w));
        }

        CGPoint FromSuperview(CGPoint s) => Local(new CGPoint(s.X - Frame.X, _superview != null && _superview.IsFlipped ? Frame.Y + Frame.Height - s.Y : s.Y - Frame.Y));
        CGPoint Local(CGPoint up) => new CGPoint(up.X + Bounds.X, (IsFlipped ? Bounds.Height - up.Y : up.Y) + Bounds.Y);

        /// <summary>
        /// No cursor rectangle is kept, so the cursor never changes over this view, unlike AppKit,
        /// which shows the given cursor while the pointer is inside the rectangle.
        /// </summary>
        public void AddCursorRect(CGRect aRect, NSCursor aCursor) { }
        public NSTrackingArea[] TrackingAreas() => _trackingAreas.ToArray();
        /// <summary>
        /// Tracking areas are only stored: SendEvent below never sends MouseEntered or MouseExited
        /// for them, unlike AppKit, which sends those events as the pointer crosses an area.
        /// </summary>
        public void AddTrackingArea(NSTrackingArea trackingArea) => _trackingAreas.Add(trackingArea);
        public void RemoveTrackingArea(NSTrackingArea trackingArea) => _trackingAreas.Remove(trackingArea);
    }
}
