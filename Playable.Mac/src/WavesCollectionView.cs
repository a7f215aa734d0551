/*
 * Redraws a collection view's subviews after it reloads, and after frame changes once they settle.
 * Each frame-change notification for this view restarts a one-shot timer. When it fires, the
 * redraw is moved to the main thread.
 */
using System.Timers;
using AppKit;
using Foundation;

namespace Playable.Mac
{
    using Native;
    using SysTimer = System.Timers.Timer;

    [Register("WavesCollectionView")]
    public class WavesCollectionView : NSCollectionView
    {
        /// <summary>
        /// Debounce interval in milliseconds.
        /// </summary>
        private const double _redrawTimeout = 100;
        private NSObject _observer_NSViewFrameDidChangeNotification;
        /// <summary>
        /// Frame changes restart a one-shot timer. Subviews redraw 100 ms after the last change
        /// rather than on every change.
        /// </summary>
        private readonly SysTimer _frameChangeTimer;

        public WavesCollectionView(System.IntPtr handle) : base(handle)
        {
            // The layer redraws only when NeedsDisplay is set, which RedrawSubviews does.
            LayerContentsRedrawPolicy = NSViewLayerContentsRedrawPolicy.OnSetNeedsDisplay;

            // Passing this view as the object limits notifications to its own frame changes.
            _observer_NSViewFrameDidChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver((NSString)"NSViewFrameDidChangeNotification", HandleFrameChanged, this);

            // AutoReset false makes each Start fire at most once.
            _frameChangeTimer = new SysTimer(_redrawTimeout)
            {
                AutoReset = false
            };

            _frameChangeTimer.Elapsed += _frameChangeTimer_Elapsed;
        }

        public override void ReloadData()
        {
            base.ReloadData();
            // A reload redraws at once, without waiting for the timer.
            RedrawSubviews();
        }

        private void HandleFrameChanged(NSNotification obj)
        {
            RestartFrameChangeTimer();
        }

        private void RestartFrameChangeTimer()
        {
            // Stopping before starting resets the countdown, so a burst of changes ends in one
            // redraw.
            _frameChangeTimer.Stop();
            _frameChangeTimer.Start();
        }

        private void _frameChangeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RedrawSubviews();
        }

        private void RedrawSubviews()
        {
            // The timer fires on a worker thread, and views may only be touched on the main
            // thread.
            BeginInvokeOnMainThread(() =>
            {
                foreach (var item in Subviews)
                {
                    item.NeedsDisplay = true;
                }
            });
        }

        void ReleaseDesignerOutlets()
        {

        }
    }
}
