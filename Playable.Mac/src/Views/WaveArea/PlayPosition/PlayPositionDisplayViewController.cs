/*
 * Draws a vertical play-position line over the wave area for whichever track the application view
 * model has selected. The constructor resolves that view model, listens for SelectedTrackChanged
 * and adopts the current track. The SelectedTrackViewModel setter moves the track event
 * subscriptions from the old track to the new one and then refreshes the line. Each track event
 * handler switches to the main thread and ends in UpdatePlayProportion, which turns the play
 * position into a fraction of the visible time range and hands it to the LineView. The line view
 * exists only after ViewDidLoad, so earlier updates skip drawing and ViewDidLoad brings the line
 * up to date.
 */
using Foundation;
using AppKit;
using System;
using Playable.Mac.Controls;
using Playable.Application;
using Playable.Application.Track;
using CoreGraphics;
using Playable.Common.DependencyInjection;
using Playable.Application.Events;
using Playable.Mac.Styling;
using Playable.Common;

namespace Playable.Mac.Views.WaveArea.PlayPosition
{
	public partial class PlayPositionDisplayViewController : NSViewController
	{
        #region Members

        /// <summary>
        /// The track whose events are currently subscribed, or null when no track is selected.
        /// Change it only through the SelectedTrackViewModel setter so that the subscriptions
        /// follow it.
        /// </summary>
        private ITrackViewModel _selectedTrackViewModel;
        /// <summary>
        /// This is null until ViewDidLoad runs, which is why the update methods check it before
        /// using it.
        /// </summary>
        private LineView _playLineView; 
        
        #endregion // Members

        #region Construction

        public PlayPositionDisplayViewController(IntPtr handle) : base(handle)
        {
            // This runs before the view loads, so the assignment below subscribes to the track but
            // cannot yet show the line.
            var applicationVm = DependencyContainer.Instance.Resolve<IApplicationViewModel>();            
            applicationVm.SelectedTrackChanged += HandleSelectedTrackViewModelChanged;
            SelectedTrackViewModel = applicationVm.SelectedTrackViewModel;
        }

        private void HandleSelectedTrackViewModelChanged(object sender, EventArgs<ITrackViewModel> e)
        {
            // The property change ends in AppKit view updates, which must run on the main thread,
            // so the new track is applied there.
            InvokeOnMainThread(() => {
                SelectedTrackViewModel = e.Value;
            });
        }
        
        public override void ViewDidLoad()
		{
			base.ViewDidLoad();

            // The line starts hidden; the UpdateFromTrackViewModel call below shows it only if the
            // selected track is loaded.
            _playLineView = new LineView(View, "Play Position")
            {
                LineWidth = 1.75f,
                Color = CurrentTheme.PlayLineColor.CGColor,      
                Hidden = true
            };
            View.AddSubview(_playLineView);

            UpdateFromTrackViewModel();            
		}

        #endregion // Construction

        #region SelectedTrackViewModel Property        

        private ITrackViewModel SelectedTrackViewModel
        {
            get
            {
                return _selectedTrackViewModel;
            }
            set
            {
                // Returning early on an unchanged value keeps the handlers from being added twice
                // to the same track.
                if (_selectedTrackViewModel == value)
                    return;
                // The old track is detached first so that its later events no longer move this
                // line.
                RemoveEventHandlers(_selectedTrackViewModel);
                _selectedTrackViewModel = value;
                AddEventHandlers(_selectedTrackViewModel);
                UpdateFromTrackViewModel();
            }
        }

        private void RemoveEventHandlers(ITrackViewModel selectedTrackViewModel)
        {
            if (selectedTrackViewModel == null)
                return;
            selectedTrackViewModel.FileLoadAttemptComplete -= HandleTrackViewModelFileLoadAttemptComplete;            
            selectedTrackViewModel.IsLoadedChanged -= HandleIsLoadedChanged;
            selectedTrackViewModel.PlayPositionChanged -= HandlePlayPositionChanged;            
            selectedTrackViewModel.ViewTimeRangeChanged -= HandleViewTimeRangeChanged;
        }

        private void AddEventHandlers(ITrackViewModel selectedTrackViewModel)
        {
            if (selectedTrackViewModel == null)
                return;
            selectedTrackViewModel.FileLoadAttemptComplete += HandleTrackViewModelFileLoadAttemptComplete;            
            selectedTrackViewModel.IsLoadedChanged += HandleIsLoadedChanged;
            selectedTrackViewModel.PlayPositionChanged += HandlePlayPositionChanged;            
            selectedTrackViewModel.ViewTimeRangeChanged += HandleViewTimeRangeChanged;
        }

        private void HandleTrackViewModelFileLoadAttemptComplete(object sender, EventArgs e)
        {
            InvokeOnMainThread(TrackViewModelLoadComplete); 
        }

        private void HandleIsLoadedChanged(object sender, EventArgs<bool> e)
        {
            InvokeOnMainThread(() => { UpdateFromIsLoaded(e.Value); });
        }

        private void HandlePlayPositionChanged(object sender, TimePositionChangedEventArgs e)
        {
            InvokeOnMainThread(() => { UpdatePlayProportion(e.TimePosition); });
        }

        private void HandleViewTimeRangeChanged(object sender, EventArgs e)
        {
            // A new visible time range changes where the same play position falls, so the track's
            // stored PlayPosition is converted again.
            InvokeOnMainThread(UpdatePlayProportion); 
        }

        #endregion // SelectedTrackViewModel Property 
        
        #region Event Handling

        private void TrackViewModelLoadComplete()
        {
            UpdateFromTrackViewModel();
        }

        private void UpdateFromTrackViewModel()
        {
            bool isLoaded = SelectedTrackViewModel != null && SelectedTrackViewModel.IsLoaded;
            UpdateFromIsLoaded(isLoaded);                   
        }

        /// <summary>
        /// With no selected track the line is hidden and keeps its last position.
        /// </summary>
        private void UpdateFromIsLoaded(bool isLoaded)
        {            
            var selectedTrackViewModel = SelectedTrackViewModel;
            if (_playLineView != null)
                _playLineView.Hidden = !isLoaded;

            if (selectedTrackViewModel == null)
                 return;

            UpdatePlayProportion(selectedTrackViewModel.PlayPosition);
        }

        private void UpdatePlayProportion()
        {
            var selectedTrackViewModel = SelectedTrackViewModel;
            if (selectedTrackViewModel == null)
                    return;

            UpdatePlayProportion(selectedTrackViewModel.PlayPosition);                    
        }

        private void UpdatePlayProportion(double playPosition)
        {
            if (_playLineView == null)
                return;
            bool isTrackViewModelLoaded = SelectedTrackViewModel != null && SelectedTrackViewModel.IsLoaded;
            // For an unloaded track the line is pinned at proportion 0 instead of converting its
            // position.
            double playProportion = isTrackViewModelLoaded ? GetViewProportion(playPosition) : 0;            
            _playLineView.ViewProportion = playProportion;
        }

        private double GetViewProportion(double position)
        {
            var selectedTrackViewModel = SelectedTrackViewModel;
            if (selectedTrackViewModel == null)
                return 0;
            // The position and the track's current ViewTimeRange go to ViewTime, which does the
            // conversion into a view proportion.
            return ViewTime.GetViewProportion(position, selectedTrackViewModel.ViewTimeRange);                        
        }

        #endregion // Event Handling
    }        
}
