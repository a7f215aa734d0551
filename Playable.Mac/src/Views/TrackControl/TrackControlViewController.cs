/*
 * Keeps the track control panel's disabled overlay in step with the application's selected track.
 * The constructor subscribes to SelectedTrackChanged and records the current selection before the
 * outlets exist, and ViewDidLoad then paints the panel background and sets the overlay from that
 * stored selection. Later selection changes are marshalled to the main thread and, once the view
 * has loaded, hide the overlay for a track and show it for null.
 */
using System;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using Playable.Application;
using Playable.Application.Events;
using Playable.Application.Track;
using Playable.Common.DependencyInjection;
using Playable.Mac.Controls;
using Playable.Mac.Events;
using Playable.Mac.Extensions;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.TrackControl
{
    /// <summary>
    /// Shows the track control panel and covers it with a disabled overlay whenever no track is
    /// selected.
    /// </summary>
    [Register("TrackControlViewController")]
    public class TrackControlViewController : NSViewController
    {
        private ITrackViewModel _selectedTrackViewModel;

        public TrackControlViewController (IntPtr handle) : base (handle)
        {
            var applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            applicationViewModel.SelectedTrackChanged += HandleSelectedTrackViewModelChanged;
            // Called before the outlets are connected, so ViewDidLoad sets the overlay.
            SelectedTrackViewModel = applicationViewModel.SelectedTrackViewModel;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // The panel colour comes from the current theme and is set only once, when the view
            // loads.
            Panel.FillColor = CurrentTheme.PanelBackgroundColor;
            DisabledOverlay.Hidden = _selectedTrackViewModel != null;
        }
        
        private void HandleSelectedTrackViewModelChanged(object sender,
            EventArgs<ITrackViewModel> e)
        {
            // The event may arrive off the main thread, and the setter writes to an outlet, so the
            // assignment is marshalled to the main thread.
            InvokeOnMainThread(() =>
            {
                SelectedTrackViewModel = e.Value;
            });
        }
        
        private ITrackViewModel SelectedTrackViewModel
        {
            set
            {
                // This is a reference comparison, so a repeated notification for the same track
                // skips the overlay write.
                if (_selectedTrackViewModel == value)
                {
                    return;
                }

                _selectedTrackViewModel = value;
                // The overlay is shown only when the selection is null.
                if (ViewLoaded)
                {
                    DisabledOverlay.Hidden = _selectedTrackViewModel != null;
                }
            }
        }

        [Outlet]
        private DisabledOverlay DisabledOverlay { get; set; }

        [Outlet]
        private NSBox Panel { get; set; }

        void ReleaseDesignerOutlets()
        {
			if (DisabledOverlay != null)
            {
				DisabledOverlay.Dispose ();
				DisabledOverlay = null;
			}
            
			if (Panel != null)
            {
				Panel.Dispose ();
				Panel = null;
			}
        }
    }
}
