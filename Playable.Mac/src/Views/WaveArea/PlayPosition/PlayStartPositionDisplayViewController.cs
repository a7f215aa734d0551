/*
 * Shows the play start line over the wave area for the selected track and lets the user move it.
 * Track selection works as it does for the play line: the constructor subscribes to the
 * application view model, and the SelectedTrackViewModel setter moves the track subscriptions and
 * refreshes the line. Track events are handed to the main thread before the line's visibility and
 * proportion change. In the other direction, dragging the LineView turns the pointer's X into a
 * track time, and left or right move requests step the start by one pixel increment. Both write
 * PlayStartPosition back to the track and ask the track to reposition its view.
 */
using Foundation;
using AppKit;
using System;
using Playable.Application;
using Playable.Application.Track;
using Playable.Mac.Controls;
using CoreGraphics;
using Playable.Common.DependencyInjection;
using Playable.Application.Events;
using Playable.Application.Audio;
using Playable.Mac.Styling;
using Playable.Mac.Events;
using static Playable.Common.Constrain;

namespace Playable.Mac.Views.WaveArea.PlayPosition
{
	public partial class PlayStartPositionDisplayViewController : NSViewController
    {
        #region Members

        /// <summary>
        /// Supplies the pixel step size that GetNewTimeValue uses for left and right moves.
        /// </summary>
        private readonly TransportIncrementProvider _transportIncrementProvider = new TransportIncrementProvider();
        private ITrackViewModel _selectedTrackViewModel;        
        /// <summary>
        /// Created in ViewDidLoad and null before that, so the display updates check it first.
        /// </summary>
        private LineView _playStartLineView;        

        #endregion // Members

        #region Construction

        public PlayStartPositionDisplayViewController (IntPtr handle) : base (handle)
        {
            var applicationVm = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            applicationVm.SelectedTrackChanged += HandleSelectedTrackViewModelChanged;
            SelectedTrackViewModel = applicationVm.SelectedTrackViewModel;
        }        

        private void HandleSelectedTrackViewModelChanged(object sender, EventArgs<ITrackViewModel> e)
        {
            InvokeOnMainThread(() => {
                SelectedTrackViewModel = e.Value;});
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            _playStartLineView = new LineView(View, "Play Start Position")
            {                                               
                LineWidth = 1.5f,
                Color = CurrentTheme.PlayStartLineColor.CGColor,                
                Hidden = true
            };
            // These three handlers write to the track directly through _selectedTrackViewModel.
            _playStartLineView.MouseDraggedEvent += _playStartLine_MouseDraggedEvent;
            _playStartLineView.MoveLeftRequested += _playStartLine_MoveLeftRequested;
            _playStartLineView.MoveRightRequested += _playStartLine_MoveRightRequested;            
            View.AddSubview(_playStartLineView);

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
                if (_selectedTrackViewModel == value)
                    return;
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
            selectedTrackViewModel.IsLoadedChanged -= HandleTrackViewModelIsValidChanged;
            selectedTrackViewModel.PlayStartPositionChanged -= HandleTrackViewModelPlayStartPositionChanged;            
            selectedTrackViewModel.ViewTimeRangeChanged -= HandleTrackViewModelViewTimeRangeChanged;
        }

        private void AddEventHandlers(ITrackViewModel selectedTrackViewModel)
        {
            if (selectedTrackViewModel == null)
                return;
            selectedTrackViewModel.FileLoadAttemptComplete += HandleTrackViewModelFileLoadAttemptComplete;
            selectedTrackViewModel.IsLoadedChanged += HandleTrackViewModelIsValidChanged;
            selectedTrackViewModel.PlayStartPositionChanged += HandleTrackViewModelPlayStartPositionChanged;            
            selectedTrackViewModel.ViewTimeRangeChanged += HandleTrackViewModelViewTimeRangeChanged;
        }

        private void HandleTrackViewModelFileLoadAttemptComplete(object sender, EventArgs e)
        {                 
            InvokeOnMainThread(TrackViewModelLoadComplete);          
        }

        private void HandleTrackViewModelPlayStartPositionChanged(object sender, TimePositionChangedEventArgs e)
        {
            // The position carried in the event is not used; UpdatePlayStartProportion reads
            // PlayStartPosition from the track again.
            InvokeOnMainThread(UpdatePlayStartProportion);
        }

        private void HandleTrackViewModelViewTimeRangeChanged(object sender, EventArgs e)
        {            
            InvokeOnMainThread(UpdatePlayStartProportion);
        }

        private void HandleTrackViewModelIsValidChanged(object sender, EventArgs<bool> e)
        {
            InvokeOnMainThread(() => { UpdateIsValid(e.Value); });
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
            UpdateIsValid(isLoaded);
        }

        private void UpdateIsValid(bool isLoaded)
        {            
            if (_playStartLineView != null)
                _playStartLineView.Hidden = !isLoaded;

            // This is called even when the line is being hidden, so an unloaded or absent track
            // also resets the proportion to 0.
            UpdatePlayStartProportion();
        }

        private void UpdatePlayStartProportion()
        {            
            if (_playStartLineView == null)
                return;
            // ?? binds more tightly than ?:, so this reads (IsLoaded ?? false) ? … : 0. A null
            // track and an unloaded track both give 0, and GetViewProportion is reached only for a
            // loaded, non-null track.
            double playStartProportion = SelectedTrackViewModel?.IsLoaded ?? false ? GetViewProportion(SelectedTrackViewModel.PlayStartPosition) : 0;
            _playStartLineView.ViewProportion = playStartProportion;
        }

        private double GetViewProportion(double position)
        {
            // Requires a selected track; UpdatePlayStartProportion calls this only when that track
            // is loaded.
            return ViewTime.GetViewProportion(position, SelectedTrackViewModel.ViewTimeRange);
        }
        
        #endregion // Event Handling        
        
        #region PlayStartLine View Events

        private void _playStartLine_MouseDraggedEvent(object sender, LocationInViewEventArgs e)
        {
            CGPoint locationInView = e.LocationInView;
            // The pointer's X, the view's frame width and the visible time range together give the
            // new start time.
            double newTimePosition = ViewTime.GetTimePositionFromViewLocation(locationInView.X, View.Frame.Width, _selectedTrackViewModel.ViewTimeRange);
            _selectedTrackViewModel.PlayStartPosition = newTimePosition;
            // After the start moves, the track is asked to slide its visible range to the new
            // time.
            _selectedTrackViewModel.SlideViewTo(newTimePosition);
        }

        private void _playStartLine_MoveLeftRequested(object sender, EventArgs e)
        {
            double playStartPosition = _selectedTrackViewModel.PlayStartPosition;
            // Direction -1 steps left. PlaceViewAfter then receives the value read back from the
            // track, not the computed one.
            _selectedTrackViewModel.PlayStartPosition = GetNewTimeValue(playStartPosition, -1);
            _selectedTrackViewModel.PlaceViewAfter(_selectedTrackViewModel.PlayStartPosition);
        }

        private void _playStartLine_MoveRightRequested(object sender, EventArgs e)
        {
            double playStartPosition = _selectedTrackViewModel.PlayStartPosition;
            _selectedTrackViewModel.PlayStartPosition = GetNewTimeValue(playStartPosition, 1);
            _selectedTrackViewModel.PlaceViewAfter(_selectedTrackViewModel.PlayStartPosition);
        }
                
        /// <summary>
        /// Converts one pixel step in the given direction into a time change at the current zoom.
        /// The pixel step divided by the view width gives a fraction of the view, and that fraction
        /// times the visible range length gives the time. For example, if GetNextPixelChange
        /// returns 2 and the view is 400 points wide, the fraction is 0.005. With a visible range
        /// length of 20, that adds 0.1 to the position.
        /// </summary>
        private double GetNewTimeValue(double? currentValueOrNull, int multiplier)
        {
            double positionToChange = currentValueOrNull ?? _selectedTrackViewModel.PlayPosition;
            double proportionToChange = _transportIncrementProvider.GetNextPixelChange(multiplier) / View.Bounds.Width;
            var viewTimeRange = _selectedTrackViewModel.ViewTimeRange;
            double timeToChange = proportionToChange * viewTimeRange.Length;
            // The sum is passed to InRange with 0 and the track's TimeLength as its limits.
            return InRange(positionToChange + timeToChange, 0, _selectedTrackViewModel.TimeLength);
        }

        #endregion // PlayStartLine View Events
        
    }    
}
