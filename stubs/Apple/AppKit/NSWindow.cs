// Stands in for AppKit's NSWindow, NSWindowDelegate, NSWindowController, NSViewController and
// NSScreen. Windows keep their frame, content, child windows and first responder; showing a window
// makes it key (and main, unless it is a panel), telling the delegates and observers as AppKit
// does. The content view's superview is the window's frame view, whose Subviews list is empty
// (the stand-in has no title bar views) and whose next responder is the window. A view controller
// is its view's next responder.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public partial class NSWindow : NSResponder
    {
        public static readonly NSString DidBecomeKeyNotification = new NSString("NSWindowDidBecomeKeyNotification");
        public static readonly NSString DidResignKeyNotification = new NSString("NSWindowDidResignKeyNotification");
        public static readonly NSString DidBecomeMainNotification = new NSString("NSWindowDidBecomeMainNotification");
        public static readonly NSString DidResignMainNotification = new NSString("NSWindowDidResignMainNotification");
        public static readonly NSString WillCloseNotification = new NSString("NSWindowWillCloseNotification");
        static nint _lastWindowNumber;

        readonly NSView _frameView = new NSView();
        readonly List<NSWindow> _childWindows = new List<NSWindow>();
        readonly Dictionary<NSWindowButton, NSButton> _buttons = new Dictionary<NSWindowButton, NSButton>();
        NSView _contentView;
        NSViewController _contentViewController;
        NSView _mouseDownView;

        public NSWindow() : this(IntPtr.Zero) { }
        public NSWindow(IntPtr handle) : base(handle) { WindowNumber = ++_lastWindowNumber; _frameView.NextResponder = this; ContentView = new NSView(); }
        /// <summary>
        /// The content rectangle becomes the window frame unchanged, while AppKit grows the frame
        /// around it to fit the title bar; the backing store and defer arguments have no effect
        /// here.
        /// </summary>
        public NSWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation) : this(IntPtr.Zero) { StyleMask = aStyle; SetFrame(contentRect, false); }

        public nint WindowNumber { get; }
        public string Title { get; set; } = "";
        public bool IsKeyWindow => NSApplication.SharedApplication.KeyWindow == this;
        public bool IsMainWindow => NSApplication.SharedApplication.MainWindow == this;
        public bool IsVisible { get; private set; }
        public virtual bool CanBecomeMainWindow => true;
        public NSWindowStyle StyleMask { get; set; } = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable;
        public NSWindowDelegate Delegate { get; set; }
        public NSWindowController WindowController { get; set; }
        public NSToolbar Toolbar { get; set; }
        public NSResponder FirstResponder { get; private set; }
        public CGRect Frame { get; private set; } = new CGRect(0, 0, 480, 270);
        /// <summary>
        /// Every window reports the one fixed main screen, where AppKit gives the screen the window
        /// is actually on.
        /// </summary>
        public NSScreen Screen => NSScreen.MainScreen;
        public bool TitlebarAppearsTransparent { get; set; }
        public NSWindow ParentWindow { get; private set; }
        public string[] RegisteredDraggedTypes { get; private set; } = new string[0];
        public CGPoint MouseLocationOutsideOfEventStream { get; private set; }
        public override NSResponder NextResponder { get => base.NextResponder ?? WindowController; set => base.NextResponder = value; }

        public NSView ContentView
        {
            get => _contentView;
            set
            {
                if (_contentView != null) { _contentView.WindowOfContentView = null; _contentView._superview = null; }
                _contentView = value;
                if (value == null) return;
                value.RemoveFromSuperview();
                value._superview = _frameView;
                value.WindowOfContentView = this;
                // The content view fills the whole window frame here, while in AppKit a titled
                // window's frame also holds the title bar, so its content view is shorter than the
                // frame.
                value.Frame = new CGRect(0, 0, Frame.Width, Frame.Height);
            }
        }

        public NSViewController ContentViewController
        {
            get => _contentViewController;
            set
            {
                _contentViewController = value;
                if (value == null) return;
                var size = value.View.Frame.Size;
                if (size.Width > 0 && size.Height > 0) Frame = new CGRect(Frame.X, Frame.Y, size.Width, size.Height);
                ContentView = value.View;
                if (IsVisible) value.ViewWillAppear();
            }
        }

        public void SetFrame(CGRect frameRect, bool display) => SetFrame(frameRect, display, false);

        /// <summary>
        /// Neither display nor animate has any effect; the frame changes at once, where AppKit
        /// animates the resize when animate is true.
        /// </summary>
        public void SetFrame(CGRect frameRect, bool display, bool animate)
        {
            Frame = frameRect;
            if (_contentView != null) _contentView.Frame = new CGRect(0, 0, frameRect.Width, frameRect.Height);
        }

        /// <summary>Makes the responder first responder if the current one resigns and it accepts; null makes the window first responder.</summary>
        public bool MakeFirstResponder(NSResponder aResponder)
        {
            if (aResponder != null && (FirstResponder == aResponder || (aResponder is NSControl c && c.CurrentEditor != null && FirstResponder == c.CurrentEditor))) return true;
            if (FirstResponder != null && FirstResponder != this && !FirstResponder.ResignFirstResponder()) return false;
            if (aResponder == null || aResponder == this) { FirstResponder = this; return true; }
            if (!aResponder.AcceptsFirstResponder() || !aResponder.BecomeFirstResponder()) { FirstResponder = this; return false; }
            FirstResponder = (aResponder as NSControl)?.CurrentEditor ?? aResponder;
            return true;
        }

        public void MakeKeyAndOrderFront(NSObject sender)
        {
            OrderFront(sender);
            MakeKeyWindow();
            if (CanBecomeMainWindow) MakeMainWindow();
        }

        public void OrderFront(NSObject sender)
        {
            if (IsVisible) return;
            IsVisible = true;
            NSApplication.SharedApplication.AddWindow(this);
            _contentViewController?.ViewWillAppear();
        }

        public void MakeKeyWindow()
        {
            var app = NSApplication.SharedApplication;
            if (app.KeyWindow == this) return;
            app.KeyWindow?.ResignKey();
            app.KeyWindow = this;
            if (FirstResponder == null) FirstResponder = this;
            Delegate?.DidBecomeKey(new NSNotification(DidBecomeKeyNotification, this));
            NSNotificationCenter.DefaultCenter.PostNotificationName(DidBecomeKeyNotification, this);
        }

        public void MakeMainWindow()
        {
            var app = NSApplication.SharedApplication;
            if (app.MainWindow == this) return;
            var previous = app.MainWindow;
            app.MainWindow = this;
            if (previous != null) NSNotificationCenter.DefaultCenter.PostNotificationName(DidResignMainNotification, previous);
            NSNotificationCenter.DefaultCenter.PostNotificationName(DidBecomeMainNotification, this);
        }

        void ResignKey()
        {
            NSApplication.SharedApplication.KeyWindow = null;
            Delegate?.DidResignKey(new NSNotification(DidResignKeyNotification, this));
            NSNotificationCenter.DefaultCenter.PostNotificationName(DidResignKeyNotification, this);
        }

        /// <summary>Hides the window; the key and main roles pass to the last other visible window.</summary>
        public void OrderOut(NSObject sender)
        {
            if (!IsVisible) return;
            IsVisible = false;
            var app = NSApplication.SharedApplication;
            var wasKey = IsKeyWindow;
            if (wasKey) ResignKey();
            if (IsMainWindow) app.MainWindow = null;
            app.RemoveWindow(this);
            var next = app.Windows.LastOrDefault(w => w.IsVisible);
            if (next != null && wasKey) next.MakeKeyWindow();
            if (next != null && app.MainWindow == null && next.CanBecomeMainWindow) next.MakeMainWindow();
        }

        /// <summary>The close button: asks the delegate (WindowShouldClose) and closes when it agrees.</summary>
        public void PerformClose(NSObject sender)
        {
            // The style mask is not checked, so a window without Closable still closes, unlike
            // AppKit, which beeps instead of closing a window that has no close button.
            if (Delegate == null || Delegate.WindowShouldClose(sender ?? this)) Close();
        }

        public virtual void Close()
        {
            if (!IsVisible && !NSApplication.SharedApplication.Windows.Contains(this)) return;
            var notification = new NSNotification(WillCloseNotification, this);
            Delegate?.WillClose(notification);
            NSNotificationCenter.DefaultCenter.PostNotificationName(WillCloseNotification, this);
            foreach (var child in _childWindows.ToArray()) child.Close();
            ParentWindow?._childWindows.Remove(this);
            ParentWindow = null;
            OrderOut(this);
            NSApplication.SharedApplication.WindowClosed(this);
        }

        public void AddChildWindow(NSWindow childWin, NSWindowOrderingMode place)
        {
            childWin.ParentWindow?._childWindows.Remove(childWin);
            if (!_childWindows.Contains(childWin)) _childWindows.Add(childWin);
            childWin.ParentWindow = this;
            childWin.OrderFront(this);
        }

        public void RegisterForDraggedTypes(string[] newTypes) => RegisteredDraggedTypes = RegisteredDraggedTypes.Union(newTypes).ToArray();

        public NSButton StandardWindowButton(NSWindowButton b)
        {
            // A button is made for any kind and kept per kind, even when the style mask lacks it,
            // unlike AppKit, which returns null for a button the window's style does not have.
            if (!_buttons.TryGetValue(b, out var button)) _buttons[b] = button = new NSButton();
            return button;
        }

        /// <summary>
        /// Empty, as this stub keeps no cursor rectangles; AppKit marks the view's cursor
        /// rectangles for rebuilding through ResetCursorRects.
        /// </summary>
        public void InvalidateCursorRectsForView(NSView aView) { }

        /// <summary>
        /// Delivers an event as AppKit does: key events go to the first responder (up the
        /// responder chain), mouse-down to the view under the pointer (which becomes first
        /// responder if it accepts), drags and mouse-up to the view that got the mouse-down.
        /// Local monitors see the event first.
        /// </summary>
        public virtual void SendEvent(NSEvent theEvent)
        {
            theEvent = NSEvent.Preprocess(theEvent);
            if (theEvent == null) return;
            if (theEvent.Type != NSEventType.KeyDown && theEvent.Type != NSEventType.KeyUp) MouseLocationOutsideOfEventStream = theEvent.LocationInWindow;
            var target = FirstResponder ?? this;
            switch (theEvent.Type)
            {
                case NSEventType.KeyDown:
                    // Key equivalents are tried only when Command is held, and only by NSControl
                    // views on the path from the first responder up to the root; AppKit offers
                    // them to the key window's whole view tree, including keys without Command,
                    // such as Return for a default button.
                    if (!(target is NSView view && PerformKeyEquivalentIn(view, theEvent))) target.KeyDown(theEvent);
                    break;
                case NSEventType.KeyUp: target.KeyUp(theEvent); break;
                case NSEventType.LeftMouseDown:
                case NSEventType.RightMouseDown:
                    _mouseDownView = ContentView?.HitTest(theEvent.LocationInWindow);
                    if (_mouseDownView == null) { MouseDown(theEvent); break; }
                    if (_mouseDownView.AcceptsFirstResponder()) MakeFirstResponder(_mouseDownView);
                    if (theEvent.Type == NSEventType.LeftMouseDown) _mouseDownView.MouseDown(theEvent); else _mouseDownView.RightMouseDown(theEvent);
                    break;
                case NSEventType.LeftMouseDragged: (_mouseDownView ?? (NSResponder)this).MouseDragged(theEvent); break;
                case NSEventType.LeftMouseUp: (_mouseDownView ?? (NSResponder)this).MouseUp(theEvent); _mouseDownView = null; break;
                // Mouse moves go to the view under the pointer in every window here; AppKit sends
                // them to the first responder only when the window accepts mouse-moved events, and
                // otherwise only through tracking areas.
                case NSEventType.MouseMoved: ((NSResponder)ContentView?.HitTest(theEvent.LocationInWindow) ?? this).MouseMoved(theEvent); break;
                case NSEventType.ScrollWheel: ((NSResponder)ContentView?.HitTest(theEvent.LocationInWindow) ?? this).ScrollWheel(theEvent); break;
            }
        }

        static bool PerformKeyEquivalentIn(NSView view, NSEvent theEvent)
        {
            if ((theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == 0) return false;
            for (var v = view; v != null; v = v.Superview) if (v is NSControl control && control.PerformKeyEquivalent(theEvent)) return true;
            return false;
        }
    }

    public enum NSBackingStore : ulong { Retained = 0, Nonretained = 1, Buffered = 2 }

    public partial class NSPanel : NSWindow
    {
        public NSPanel() { }
        public NSPanel(IntPtr handle) : base(handle) { }
        public override bool CanBecomeMainWindow => false;
    }

    public partial class NSWindowDelegate : NSObject
    {
        public virtual bool WindowShouldClose(NSObject sender) => true;
        public virtual void WillClose(NSNotification notification) { }
        public virtual void DidBecomeKey(NSNotification notification) { }
        public virtual void DidResignKey(NSNotification notification) { }
    }

    public partial class NSWindowController : NSResponder
    {
        NSWindow _window;
        public NSWindowController() { }
        public NSWindowController(IntPtr handle) : base(handle) { }
        public NSWindowController(NSWindow window) { Window = window; }
        public NSWindow Window { get => _window; set { _window = value; if (value != null) value.WindowController = this; } }
        public NSViewController ContentViewController { get => Window?.ContentViewController; set => Window.ContentViewController = value; }
        public virtual void WindowDidLoad() { }
        public virtual void ShowWindow(NSObject sender) => Window?.MakeKeyAndOrderFront(sender);
        public virtual void PerformSegue(string identifier, NSObject sender) => NSStoryboard.PerformSegue(this, identifier, sender);
        public virtual void Close() => Window?.Close();
    }

    public partial class NSViewController : NSResponder
    {
        readonly List<NSViewController> _children = new List<NSViewController>();
        NSView _view;

        public NSViewController() { }
        public NSViewController(IntPtr handle) : base(handle) { }
        public NSViewController(NSCoder coder) : base(coder) { }
        public NSViewController(string nibNameOrNull, NSBundle nibBundleOrNull) { NibName = nibNameOrNull; NibBundle = nibBundleOrNull; }

        public string NibName { get; }
        public NSBundle NibBundle { get; }
        public string Title { get; set; }
        public NSViewController ParentViewController { get; private set; }
        public NSViewController PresentingViewController { get; private set; }
        public NSViewController[] ChildViewControllers => _children.ToArray();
        public bool ViewLoaded => _view != null;

        /// <summary>The view; the first read loads it (LoadView) and then calls ViewDidLoad, as AppKit does.</summary>
        public NSView View
        {
            get
            {
                if (_view == null) { LoadView(); if (_view == null) View = new NSView(); ViewDidLoad(); }
                return _view;
            }
            set { _view = value; if (value != null) value.NextResponder = this; }
        }

        /// <summary>The controller is in the responder chain between its view and the view's superview.</summary>
        public override NSResponder NextResponder { get => base.NextResponder ?? _view?.Superview; set => base.NextResponder = value; }

        /// <summary>Loads the view from the storyboard scene the controller came from, else from the nib named at construction, if any (see NSNib).</summary>
        public virtual void LoadView()
        {
            if (StoryboardViewLoader != null) StoryboardViewLoader();
            else if (NibName != null) NSNib.LoadView(this, NibName, NibBundle ?? NSBundle.MainBundle);
        }

        internal Action StoryboardViewLoader;

        public virtual void ViewDidLoad() { }
        public virtual void ViewWillAppear() { }

        public void AddChildViewController(NSViewController childViewController)
        {
            childViewController.RemoveFromParentViewController();
            _children.Add(childViewController);
            childViewController.ParentViewController = this;
        }

        public void RemoveFromParentViewController()
        {
            ParentViewController?._children.Remove(this);
            ParentViewController = null;
        }

        /// <summary>
        /// Shows the controller's view in a new modal window and returns. A person would answer it;
        /// here the next HeadlessAnswers entry, if it is a selector name (e.g. "okAction:"), is sent to
        /// the controller once the caller has finished (posted to the main queue). With no answer the
        /// window stays up, as for a person who has not answered yet.
        /// </summary>
        public void PresentViewControllerAsModalWindow(NSViewController viewController)
        {
            var window = new NSPanel { Title = viewController.Title ?? "" };
            window.ContentViewController = viewController;
            viewController.PresentingViewController = this;
            window.MakeKeyAndOrderFront(this);
            HeadlessAnswers.AnswerModalWindow(viewController);
        }

        public void DismissViewController(NSViewController viewController)
        {
            viewController.View.Window?.Close();
            viewController.PresentingViewController = null;
        }
    }

    public partial class NSScreen : NSObject
    {
        /// <summary>
        /// A single screen of fixed size stands in for all displays, where AppKit reports the real
        /// main screen and its size.
        /// </summary>
        public static NSScreen MainScreen { get; } = new NSScreen();
        public CGRect Frame { get; } = new CGRect(0, 0, 1440, 900);
        public CGRect VisibleFrame { get; } = new CGRect(0, 0, 1440, 875);
    }
}
