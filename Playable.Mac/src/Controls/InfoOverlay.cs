/*
 * Shows and hides a view controller as a fading child overlay inside the wave overlay container,
 * with both controllers taken from ControllerRegistry. Show attaches the view and fades it in over
 * half a second. It also registers a frame-changed observer so LayoutViewController keeps the view
 * 5 points from the container's right edge when the container resizes. Close fades the view out
 * and only then detaches it and disposes the observer. The shared _isClosing flag lets a Show that
 * arrives during the fade-out cancel the pending removal. Both methods run their work on the main
 * thread.
 */
using AppKit;
using Foundation;
using Playable.Mac.Views.WaveArea.WaveOverlay;
using System;
using System.Linq;

namespace Playable.Mac.Controls {
    internal abstract class InfoOverlay<TViewController> where TViewController : NSViewController {
        private readonly WaveOverlayViewController _overlayContainer;

        /// <summary>
        /// Token returned by AddObserver; it is disposed in Close's completion handler to stop
        /// relayouts.
        /// </summary>
        private NSObject _overlaySizeObserver;
        /// <summary>
        /// Set by Close, and cleared either by Show or by Close's completion handler. The
        /// completion handler reads it to decide whether removal still applies.
        /// </summary>
        private bool _isClosing;

        /// <summary>
        /// The container and the shown controller are fetched once and reused for every Show and
        /// Close.
        /// </summary>
        private protected InfoOverlay() {
            _overlayContainer = ControllerRegistry.Instance.GetController<WaveOverlayViewController>();
            ViewController = ControllerRegistry.Instance.GetController<TViewController>();
        }

        protected TViewController ViewController { get; private set; }

        /// <summary>
        /// Runs on the main thread, so it can be called from any thread. Calling it again while the
        /// view is already attached does nothing, except during a Close's fade-out, which it undoes.
        /// </summary>
        public void Show() {
            ViewController.InvokeOnMainThread(() => {
                if(_overlayContainer.ChildViewControllers.Contains(ViewController)) {
                    if(_isClosing) {
                        _isClosing = false;
                        // Setting alpha through Animator animates back from the current partial
                        // alpha. Because the flag is now false, the pending fade-out completion
                        // leaves the view attached.
                        ViewController.View.Animator.AlphaValue = 1;
                    }
                    return;
                }

                _overlaySizeObserver = NSNotificationCenter.DefaultCenter.AddObserver(
                    NSView.FrameChangedNotification,
                    notification => HandleSuperviewFrameChanged(notification),
                    _overlayContainer.View);
                _overlayContainer.AddChildViewController(ViewController);
                // The view is laid out and made transparent before it is added, so it never
                // appears at the wrong place or at full opacity.
                LayoutViewController();
                ViewController.View.AlphaValue = 0;
                _overlayContainer.View.AddSubview(ViewController.View);
                NSAnimationContext.BeginGrouping();
                NSAnimationContext.CurrentContext.Duration = 0.5f;
                ViewController.View.Animator.AlphaValue = 1;
                NSAnimationContext.EndGrouping();
            });
        }

        private void HandleSuperviewFrameChanged(Foundation.NSNotification obj) {
            LayoutViewController();
        }

        private void LayoutViewController() {
            // The view keeps its own size; only its origin is computed from the container.
            var infoWidth = ViewController.View.Bounds.Width;
            var infoHeight = ViewController.View.Bounds.Height;
            // Example: a 400-point-wide container and a 120-point-wide view give x = 400 - 120 - 5
            // = 275, so the view's right edge sits at 395.
            var infoPositionX = _overlayContainer.View.Frame.Width - infoWidth - 5;
            var infoFrame = new CoreGraphics.CGRect(infoPositionX, 5, infoWidth, infoHeight);
            ViewController.View.Frame = infoFrame;
        }

        /// <summary>
        /// Removal and observer disposal wait until the fade-out completes, and are skipped when Show
        /// is called before then. Until then, the view stays in the hierarchy.
        /// </summary>
        public void Close() {
            ViewController.InvokeOnMainThread(() => {
                _isClosing = true;
                // The second lambda runs after the 0.5-second fade finishes, not immediately.
                NSAnimationContext.RunAnimation(
                    context => {
                        context.Duration = 0.5f;
                        ViewController.View.Animator.AlphaValue = 0;
                    },
                    () => {
                        // Show ran during the fade and already restored the view, so it must stay
                        // attached.
                        if(!_isClosing) {
                            return;
                        }
                        _isClosing = false;
                        ViewController.View.RemoveFromSuperview();
                        ViewController.RemoveFromParentViewController();
                        _overlaySizeObserver?.Dispose();
                    });
            });
        }
    }
}
