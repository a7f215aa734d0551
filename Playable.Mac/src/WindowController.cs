/*
 * Controls the main window: it listens for project messages to keep the title and recent-documents
 * list current, follows the current project view model from the application view model, and
 * installs a window delegate that decides whether closing may proceed and mirrors key-window
 * state. AwakeFromNib sizes and centers the window and adds an overlay behind the title bar that
 * is redrawn on key changes, while WindowDidLoad installs the delegate and accepts dragged file
 * names. Toolbar clicks arrive through the "execute:" action and run the item's command.
 */
using System;
using System.Linq;

using AppKit;
using Foundation;
using CoreGraphics;

using Playable.Audio;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Common.Logging;
using Playable.Application;
using Playable.Application.Commands;
using Playable.Application.Projects;
using Playable.Domain;
using Playable.Messaging;

using Playable.Mac.Controls;
using Playable.Mac.Extensions;
using Playable.Mac.Events;
using Playable.Mac.Native;

namespace Playable.Mac
{
    [Register("WindowController")]
    public partial class WindowController : NSWindowController
    {
        /// <summary>
        /// Fills its bounds behind the title bar content with the active color while the window is
        /// key or full screen, and the inactive color otherwise.
        /// </summary>
        private class TitleBarOverlayView : NSView
        {
            public TitleBarOverlayView(CGRect frameRect) : base(frameRect) { }

            public override void DrawRect(CGRect dirtyRect)
            {
                // The view can be asked to draw before it is in a window; there is nothing to
                // color then.
                if (Window == null)
                {
                    return;
                }

                var context = NSGraphicsContext.CurrentContext?.CGContext;
                if (context == null)
                {
                    return;
                }

                bool isKeyWindow = Window.IsKeyWindow;
                // Full screen counts when the style mask flag is set or when the window's native
                // class is NSToolbarFullScreenWindow.
                bool isFullScreen = Window.StyleMask.HasFlag(NSWindowStyle.FullScreenWindow) || Window.GetNativeClassName() == "NSToolbarFullScreenWindow";

                var activeColor = Styling.CurrentTheme.WindowTitleBarActiveColor;
                var inactiveColor = Styling.CurrentTheme.WindowTitleBarInactiveColor;
                // For example, a windowed, non-key window gets the translucent gray inactive
                // color.
                NSColor fillcolor = (isKeyWindow || isFullScreen) ? activeColor : inactiveColor;
                if (fillcolor == null)
                {
                    return;
                }

                fillcolor.Set();
                context.FillRect(Bounds);
            }
        }
        private IApplicationViewModel _applicationViewModel;
        private IProjectViewModel _projectViewModel;

        /// <summary>
        /// Hold the tokens returned when the overlay's key-state observers are added in
        /// ConfigureTitlebarView.
        /// </summary>
        private NSObject _observer_NSWindowDidBecomeKeyNotification;
        private NSObject _observer_NSWindowDidResignKeyNotification;

        #region Constructors
        /// <summary>
        /// Subscribes to four project and transport messages with this controller as subscriber,
        /// then adopts the current project view model.
        /// </summary>
        public WindowController(IntPtr handle) : base(handle)
        {
            var messageService = DependencyContainer.Instance.Resolve<IMessageService>();
            messageService.Subscribe<Project>(this, "ProjectOpened", ProjectOpenedMessageReceived);
            messageService.Subscribe(this, "ProjectChanged", ProjectChangedMessageReceived);
            messageService.Subscribe<Project>(this, "ProjectSaved", ProjectSavedMessageReceived);
            messageService.Subscribe(this, "TransportCommandWillExecute", TransportCommandWillExecuteMessageReceived);

            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _applicationViewModel.ProjectViewModelChanged += HandleProjectViewModelChanged;
            // Assigning through the property runs its setter, which sets the window title.
            ProjectViewModel = _applicationViewModel.ProjectViewModel;
        }

        private void HandleProjectViewModelChanged(object sender, Application.Events.EventArgs<IProjectViewModel> e)
        {
            // The change can be raised off the main thread, so the assignment and its title update
            // are moved there.
            InvokeOnMainThread(() => { ProjectViewModel = e.Value; });
        }

        public override void WindowDidLoad()
        {
            // Closing is decided by WindowShouldClose, which the delegate calls through
            // GetWindowShouldClose.
            var windowDelegate = new WindowDelegate
            {
                GetWindowShouldClose = WindowShouldClose 
            };

            windowDelegate.WindowWillClose += (object sender, EventArgs args) => { WindowWillClose(); };
            windowDelegate.WindowDidBecomeKey += (object sender, EventArgs args) => { WindowDidBecomeKey(); };
            windowDelegate.WindowDidResignKey += (object sender, EventArgs args) => { WindowDidResignKey(); };

            Window.Delegate = windowDelegate;
            // Lets file names be dragged onto the window.
            Window.RegisterForDraggedTypes(new string[] { NSPasteboard.NSFilenamesType });
        }

        /// <summary>
        /// Runs when the nib loads: the frame is set before the title bar overlay is added.
        /// </summary>
        [Export("awakeFromNib")]
        public override void AwakeFromNib()
        {
            SetWindowPosition();
            ConfigureTitlebarView();
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Centers and resize the frame of the main window
        /// </summary>
        private void SetWindowPosition()
        {
            // Centers inside the visible frame of the main screen. On a 1440x900 visible frame at
            // (0, 0) the origin is (300, 180); a screen smaller than 840x540 puts it outside.
            nfloat screenWidth = NSScreen.MainScreen.VisibleFrame.Width;
            nfloat screenHeight = NSScreen.MainScreen.VisibleFrame.Height;

            // The window is given a fixed 840 by 540 size each time the nib loads.
            nfloat windowWidth = 840;
            nfloat windowHeight = 540;

            nfloat windowX = NSScreen.MainScreen.VisibleFrame.X + (screenWidth - windowWidth) / 2;
            nfloat windowY = NSScreen.MainScreen.VisibleFrame.Y + (screenHeight - windowHeight) / 2;

            var windowRect = new CGRect(windowX, windowY, windowWidth, windowHeight);
            Window.SetFrame(windowRect, true);
        }

        /// <summary>
        /// Searches the subviews of the content view's superview for the title bar container and
        /// returns its title bar view; null when there is no container, and First throws
        /// InvalidOperationException if the container lacks that view.
        /// </summary>
        private NSView GetTitlebarView()
        {
            foreach (var subview in Window.ContentView.Superview.Subviews)
            {
                if (subview.GetNativeClassName() == "NSTitlebarContainerView")
                {
                    return subview.Subviews.First(x => x.GetNativeClassName() == "NSTitlebarView");
                }
            }

            return null;
        }

        private void ConfigureTitlebarView()
        {
            var titlebarView = GetTitlebarView();
            if (titlebarView == null)
            {
                return;
            }

            // The initial 100 by 100 frame is replaced by the constraints below, which require
            // autoresizing translation to be off.
            var overlayView = new TitleBarOverlayView(new CGRect(0, 0, 100, 100)) { TranslatesAutoresizingMaskIntoConstraints = false };
            // Ordering Below with no relative view puts the overlay beneath every sibling, so it
            // is drawn behind the title bar's buttons and text.
            titlebarView.AddSubview(overlayView, NSWindowOrderingMode.Below, null);
            var viewsDictionary = NSDictionary.FromObjectAndKey(overlayView, (NSString)"view");

            // Pins the overlay to the top and bottom edges with zero spacing; the next call pins
            // left and right, so it always covers the title bar.
            titlebarView.AddConstraints(NSLayoutConstraint.FromVisualFormat(
                "V:|-0-[view]-0-|",
                NSLayoutFormatOptions.None,
                null,
                viewsDictionary
            ));
            titlebarView.AddConstraints(NSLayoutConstraint.FromVisualFormat(
                "H:|-0-[view]-0-|",
                NSLayoutFormatOptions.None,
                null,
                viewsDictionary
            ));

            // Handle Window state changed notification
            _observer_NSWindowDidBecomeKeyNotification = NSNotificationCenter.DefaultCenter.AddObserver(
                NSWindow.DidBecomeKeyNotification, (notification) => { overlayView.NeedsDisplay = true; }, Window);
            // Both observers are limited to this window and only request a redraw, because
            // DrawRect chooses the color from the current key state.
            _observer_NSWindowDidResignKeyNotification = NSNotificationCenter.DefaultCenter.AddObserver(
                NSWindow.DidResignKeyNotification, (notification) => { overlayView.NeedsDisplay = true; }, Window);
        }

        /// <summary>
        /// Making the window its own first responder takes keyboard focus from whichever control
        /// held it before a transport command runs.
        /// </summary>
        private void TransportCommandWillExecuteMessageReceived()
        {
            InvokeOnMainThread(() => { Window.MakeFirstResponder(Window); });
        }
        #endregion

        #region Message Handling
        private void ProjectOpenedMessageReceived(Project project)
        {
            // A project with no file path is not added to recent documents.
            if (project?.FilePath == null)
            {
                return;
            }

            NSDocumentController.SharedDocumentController.NoteNewRecentDocumentURL(NSUrl.FromFilename(project.FilePath));
        }

        private void ProjectChangedMessageReceived()
        {
            // A display name of "Song" gives "Song - Edited"; with no project the title is " -
            // Edited".
            Window.Title = GetFileName() + " - Edited";
        }

        private void ProjectSavedMessageReceived(Project project)
        {
            Window.Title = GetFileName();
        }

        #endregion

        #region Properties
        /// <summary>
        /// The View Model For the Project
        /// </summary>
        /// <value>The project.</value>
        private IProjectViewModel ProjectViewModel
        {
            get { return _projectViewModel; }
            set
            {
                // Reference equality skips the title update when the same view model is assigned
                // again.
                if (_projectViewModel == value)
                    return;

                _projectViewModel = value;

                ProjectViewModelChanged();
            }
        }
        #endregion

        #region Event Handlers
        void ProjectViewModelChanged()
        {
            Window.Title = GetFileName();
        }
        #endregion

        private string GetFileName()
        {
            // An empty name when no project is open.
            return ProjectViewModel != null ? ProjectViewModel.GetDisplayFileName() : "";
        }

        /// <summary>
        /// Returning false keeps the window open; with a project, AskUserToSave makes the decision.
        /// </summary>
        private bool WindowShouldClose()
        {
            // If there is no active project, then it's okay to close.
            // Otherwise ask the project if it's okay to close.
            return ProjectViewModel == null || ProjectViewModel.AskUserToSave();
        }

        /// <summary>
        /// Closing the main window also closes every window registered with the ControllerRegistry.
        /// </summary>
        private void WindowWillClose()
        {
            // Close all windows registered with the ControllerRegistry.
            ControllerRegistry.Instance.CloseAllWindows();
        }

        /// <summary>
        /// Key-window state is mirrored into the application view model; WindowDidResignKey sets it
        /// back to false.
        /// </summary>
        private void WindowDidBecomeKey()
        {
            _applicationViewModel.MainWindowIsKey = true;
        }

        private void WindowDidResignKey()
        {
            _applicationViewModel.MainWindowIsKey = false;
        }

        /// <summary>
        /// The sender must be a ToolbarItem or the cast throws InvalidCastException; the item's
        /// command is logged with its identifier and then executed, so it must not be null.
        /// </summary>
        [Export("execute:")]
        private void Execute(NSObject sender)
        {
            var item = (ToolbarItem)sender;
            var command = item.Command;
            string identifier = item.Identifier;

            Log.Instance.Information($"identifier = {identifier}, command = {command}, toolbarItem = {item}");

            command.Execute();
        }
    }
}
