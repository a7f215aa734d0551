/*
 * Shows a view controller that reports a user response in a modal window with no visible title-bar
 * buttons. The constructor builds the controller on the main thread. ShowModal presents the
 * controller, styles and centres its window, and waits for one UserResponded event. That event
 * runs the caller's callback and then closes the dialog. Close may also be called directly, and it
 * takes effect at most once per showing.
 */
using System;
using AppKit;
using Foundation;
using Playable.Application.Users;

namespace Playable.Mac.Controls.Dialogs
{
    public class Dialog<TViewController> : NSObject
        where TViewController : NSViewController, IUserRespondable
    {
        private TViewController _viewController;
        private bool _isClosed;
        /// <summary>
        /// Holds the current showing's handler so that Close can detach it.
        /// </summary>
        private EventHandler<Application.Events.EventArgs<UserDialogResponse>> _responseHandler;

        protected Dialog()
        {
            this.InvokeOnMainThread(() =>
            {
                _viewController = ControllerFactory.GetController<TViewController>();
            });
        }

        public void ShowModal()
        {
            ShowModal((_) => { });
        }

        public void ShowModal(Action<UserDialogResponse> onResponse)
        {
            // The handler unsubscribes itself first, so one showing delivers one response. It
            // calls the callback before Close, so the callback runs while the dialog is still
            // presented.
            void handler(object _, Application.Events.EventArgs<UserDialogResponse> e)
            {
                _viewController.UserResponded -= handler;
                onResponse(e.Value);
                Close();
            }

            _responseHandler = handler;
            _viewController.UserResponded += handler;
            // Styling comes after presenting because it works on the window the presentation
            // placed the view in.
            _viewController.PresentViewControllerAsModalWindow(_viewController);
            // Cleared on each showing so that Close works again after an earlier close.
            _isClosed = false;
            ConfigureWindow(_viewController);
        }

        private void ConfigureWindow(TViewController viewController)
        {
            ConfigureWindowAppearance(viewController);
            CenterScreen(_viewController);
        }

        private void ConfigureWindowAppearance(TViewController viewController)
        {
            var window = viewController.View.Window;
            window.TitlebarAppearsTransparent = true;
            // With the close, minimise and zoom buttons hidden, the window leaves only through a
            // response or a call to Close.
            window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = true;
            window.StandardWindowButton(NSWindowButton.MiniaturizeButton).Hidden = true;
            window.StandardWindowButton(NSWindowButton.ZoomButton).Hidden = true;
        }

        private void CenterScreen(TViewController viewController)
        {
            var window = viewController.View.Window;
            // Centres the window on its own screen. For example, with a screen at X 0 and width
            // 1440 and a window 400 wide, newX = 0 + (1440 - 400) / 2 = 520. Y is worked out the
            // same way.
            var newX = window.Screen.Frame.X + (window.Screen.Frame.Size.Width - window.Frame.Size.Width) / 2;
            var newY = window.Screen.Frame.Y + (window.Screen.Frame.Size.Height - window.Frame.Size.Height) / 2;
            var screenCenteringRect = new CoreGraphics.CGRect(newX, newY, window.Frame.Size.Width, window.Frame.Size.Height);
            window.SetFrame(screenCenteringRect, true, false);
        }

        public void Close()
        {
            // Makes repeated calls harmless: a response closes the dialog, and a caller's own
            // Close afterwards does nothing.
            if (_isClosed)
            {
                return;
            }

            _isClosed = true;
            // A Close before any response removes that showing's handler, so a later showing gets
            // only its own callback.
            _viewController.UserResponded -= _responseHandler;
            _viewController.DismissViewController(_viewController);
        }

        /// <summary>
        /// Gives subclasses the controller so they can fill in its content.
        /// </summary>
        protected TViewController ViewController
        {
            get
            {
                return _viewController;
            }
        }
    }
}
