// Stands in for AppKit's NSApplication (its state: windows, key and main window, action sending,
// termination), NSApplicationDelegate, NSAppearance, NSWorkspace and NSDocumentController.
// NSWorkspace prints what it would open or reveal. NSDocumentController keeps the recent documents
// in user defaults and lists them in the Open Recent menu. Starting the application is in
// NSApplication.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public partial class NSApplication : NSResponder
    {
        public static readonly NSString WillTerminateNotification = new NSString("NSApplicationWillTerminateNotification");
        readonly List<NSWindow> _windows = new List<NSWindow>();
        NSAppearance _appearance;

        public static NSApplication SharedApplication { get; } = new NSApplication();
        public NSApplicationDelegate Delegate { get; set; }
        public NSMenu MainMenu { get; set; }
        public NSWindow[] Windows => _windows.ToArray();
        public NSWindow KeyWindow { get; internal set; }
        public NSWindow MainWindow { get; internal set; }
        public bool Active { get; private set; }
        public bool Running { get; internal set; }
        public bool FullKeyboardAccessEnabled => false;

        /// <summary>The appearance; setting it tells every window's "effectiveAppearance" observers.</summary>
        public NSAppearance Appearance
        {
            get => _appearance;
            set { _appearance = value; foreach (var window in Windows) window.DidChangeValue("effectiveAppearance"); }
        }

        internal void AddWindow(NSWindow window) { if (!_windows.Contains(window)) _windows.Add(window); }
        internal void RemoveWindow(NSWindow window) => _windows.Remove(window);

        /// <summary>When the last window has closed, terminates if the delegate asks for that.</summary>
        internal void WindowClosed(NSWindow window)
        {
            if (Running && !_windows.Any(w => w.IsVisible) && Delegate != null && Delegate.ApplicationShouldTerminateAfterLastWindowClosed(this)) Terminate(this);
        }

        public void ActivateIgnoringOtherApps(bool flag) => Active = true;

        /// <summary>
        /// Asks the delegate (ApplicationShouldTerminate); on Now tells it WillTerminate, posts
        /// NSApplicationWillTerminateNotification and ends the main loop, so NSApplication.Main returns.
        /// </summary>
        [Export("terminate:")]
        public void Terminate(NSObject sender)
        {
            if (Delegate != null && Delegate.ApplicationShouldTerminate(this) != NSApplicationTerminateReply.Now) return;
            var notification = new NSNotification(WillTerminateNotification, this);
            Delegate?.WillTerminate(notification);
            NSNotificationCenter.DefaultCenter.PostNotification(notification);
            Running = false;
            MainQueue.Stop();
        }

        /// <summary>
        /// Sends the action to the target, or with a null target along the responder chain: the key
        /// window's first responder up to the window and its controller, then the main window's, then
        /// the application, its delegate and the shared document controller. False when nothing
        /// implements the selector.
        /// </summary>
        public bool SendAction(Selector theAction, NSObject theTarget, NSObject sender)
        {
            if (theTarget != null) return Runtime.TrySend(theTarget, theAction.Name, out _, sender);
            foreach (var responder in ResponderChain())
            {
                if (Runtime.TrySend(responder, theAction.Name, out _, sender)) return true;
            }
            return false;
        }

        IEnumerable<NSObject> ResponderChain()
        {
            var seen = new HashSet<NSObject>();
            foreach (var window in new[] { KeyWindow, MainWindow }.Where(w => w != null))
            {
                for (NSResponder r = window.FirstResponder ?? window; r != null && seen.Add(r); r = r.NextResponder) yield return r;
                if (seen.Add(window)) yield return window;
                if (window.Delegate != null && seen.Add(window.Delegate)) yield return window.Delegate;
            }
            if (seen.Add(this)) yield return this;
            if (Delegate != null && seen.Add(Delegate)) yield return Delegate;
            yield return NSDocumentController.SharedDocumentController;
        }
    }

    public partial class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }
        public virtual void WillTerminate(NSNotification notification) { }
        public virtual void DidBecomeActive(NSNotification notification) { }
        public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
        public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) => NSApplicationTerminateReply.Now;
        public virtual bool OpenFile(NSApplication sender, string filename) => false;
        public virtual void OpenFiles(NSApplication sender, string[] filenames) { }
    }

    public partial class NSAppearance : NSObject
    {
        public static readonly NSString NameDarkAqua = new NSString("NSAppearanceNameDarkAqua");
        NSAppearance(string name) { Name = name; }
        public string Name { get; }
        public static NSAppearance GetAppearance(NSString name) => new NSAppearance(name);
    }

    public partial class NSWorkspace : NSObject
    {
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();
        public bool OpenUrl(NSUrl url) { Console.WriteLine($"[NSWorkspace] open {url}"); return true; }
        public bool OpenFile(string fullPath) { Console.WriteLine($"[NSWorkspace] open {fullPath}"); return true; }
        public void ActivateFileViewer(NSUrl[] fileUrls) => Console.WriteLine($"[NSWorkspace] reveal in Finder: {string.Join(", ", fileUrls.Select(u => u.Path))}");
    }

    /// <summary>
    /// Keeps the recent documents' paths (most recent first, at most ten) in user defaults, and lists
    /// them in the menu the storyboard marks systemMenu="recentDocuments", above that menu's own items
    /// (Clear Menu). Choosing one sends its path to the application delegate's OpenFile.
    /// </summary>
    public partial class NSDocumentController : NSObject
    {
        const string RecentDocumentsKey = "NSRecentDocuments";
        NSMenu _recentDocumentsMenu;
        NSMenuItem[] _recentDocumentsMenuItems;

        public static NSDocumentController SharedDocumentController { get; } = new NSDocumentController();

        internal NSMenu RecentDocumentsMenu
        {
            set { _recentDocumentsMenu = value; _recentDocumentsMenuItems = value.Items; UpdateRecentDocumentsMenu(); }
        }

        string[] RecentDocumentPaths => NSUserDefaults.StandardUserDefaults.StringArrayForKey(RecentDocumentsKey) ?? new string[0];

        public void NoteNewRecentDocumentURL(NSUrl url) =>
            SetRecentDocumentPaths(RecentDocumentPaths.Where(path => path != url.Path).Prepend(url.Path).Take(10).ToArray());

        [Export("clearRecentDocuments:")]
        public void ClearRecentDocuments(NSObject sender) => SetRecentDocumentPaths(new string[0]);

        void SetRecentDocumentPaths(string[] paths)
        {
            NSUserDefaults.StandardUserDefaults.SetStringArray(paths, RecentDocumentsKey);
            UpdateRecentDocumentsMenu();
        }

        void UpdateRecentDocumentsMenu()
        {
            if (_recentDocumentsMenu == null) return;
            var app = NSApplication.SharedApplication;
            _recentDocumentsMenu.RemoveAllItems();
            foreach (var path in RecentDocumentPaths) _recentDocumentsMenu.AddItem(new NSMenuItem(Path.GetFileName(path), (sender, e) => app.Delegate?.OpenFile(app, path)));
            if (_recentDocumentsMenu.Count > 0) _recentDocumentsMenu.AddItem(NSMenuItem.SeparatorItem);
            foreach (var item in _recentDocumentsMenuItems) _recentDocumentsMenu.AddItem(item);
        }
    }
}
