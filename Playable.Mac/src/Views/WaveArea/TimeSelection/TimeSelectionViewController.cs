/*
 * Draws the selected track's time selection over the wave area as a shaded range between two
 * draggable lines that can also be moved from the keyboard, and writes edits made with those lines
 * back to the track view model. The controller follows the application's selected track. It
 * subscribes to that track's loaded, selection and view-range events, and moves those
 * subscriptions when the track changes. Model changes become a ViewedTimeSelection, which pairs
 * the selection with the visible time range. Any change to that pair, to the hidden flag or to the
 * view's frame lays the three elements out again by mapping times to proportions of the view
 * width. Drags snap to the transport and slide the view. Keyboard moves step by a pixel-based
 * amount and then place the view after the moved edge.
 */
using System;
using System.Linq;

using AppKit;

using CoreGraphics;

using Foundation;

using Playable.Application;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.Track;
using Playable.Application.Transport;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Mac.Controls;
using Playable.Mac.Events;
using Playable.Mac.Views.PlayPosition;

namespace Playable.Mac.Views.WaveArea.TimeSelection
{
    [Register("TimeSelectionViewController")]
    public class TimeSelectionViewController
        : NSViewController
    {
        #region Fields

        /// <summary>
        /// Observer token for frame changes of View; it is disposed in Dispose.
        /// </summary>
        private NSObject _superviewFrameChangedNotificationObserver;
        private SelectionRangeView    _selectionRangeView;
        private LineView _startLine;
        private LineView _endLine;

        /// <summary>
        /// The selection and visible range the elements were last laid out for. It is null whenever
        /// the track has no selection.
        /// </summary>
        private ViewedTimeSelection? _viewedTimeSelection;

        /// <summary>
        /// The track whose events are subscribed. Change it only through SelectedTrackViewModel, so
        /// that each subscribe has a matching unsubscribe.
        /// </summary>
        private ITrackViewModel _selectedTrackViewModel;
        private readonly TransportIncrementProvider _transportIncrementProvider;
        /// <summary>
        /// Set when the track is not loaded or has no selection; layout checks it before showing
        /// anything.
        /// </summary>
        private bool _elementsHidden;
        private readonly IApplicationViewModel _applicationViewModel;

        #endregion

        #region Class Methods

        /// <summary>
        ///     Called when created from unmanaged code
        /// </summary>
        /// <param name="handle">Handle.</param>
        public TimeSelectionViewController(IntPtr handle)
            : base(handle)
        {
            // Supplies the pixel step used when the lines are moved from the keyboard.
            _transportIncrementProvider = new TransportIncrementProvider();

            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();

            // The transport model is read once here and never replaced, unlike the selected track,
            // which is followed through its change event.
            TransportViewModel = _applicationViewModel.TransportViewModel;
        }

        /// <summary>
        /// Views the did load.
        /// </summary>
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // The elements must exist before any layout, because UpdateElements and the track
            // event handlers position them.
            CreateElements();
            // No track is set yet, so this call hides all three elements.
            UpdateElements();

            // Subscribing before reading the current track means a change that happens in between
            // is still delivered; the handler queues it onto the main thread.
            _applicationViewModel.SelectedTrackChanged += HandleSelectedTrackViewModelChanged;

            SelectedTrackViewModel = _applicationViewModel.SelectedTrackViewModel;

            // Watches frame changes of View itself. Positions are proportions of the width, so a
            // resize must lay the elements out again.
            _superviewFrameChangedNotificationObserver = NSNotificationCenter
                .DefaultCenter
                .AddObserver(NSView.FrameChangedNotification, HandleSuperviewFrameChanged, View);


            // Needed when the current track is null: the setter then returns early because the
            // value is unchanged, so ViewModelChanged never ran.
            UpdateIsValid();
        }

        private void HandleSelectedTrackViewModelChanged(object sender, EventArgs<ITrackViewModel> e)
        {
            // Queued so that the subscription swap and the layout run on the main thread.
            InvokeOnMainThread(() => { SelectedTrackViewModel = e.Value; });
        }

        private ITransportViewModel TransportViewModel { get; }

        private void CreateElements()
        {
            _selectionRangeView = new SelectionRangeView
            {
                Margin = 0.625f
            };

            // The start line's handle sits at the top and points left. Dragging it or moving it
            // from the keyboard changes only the selection's start.
            _startLine = new LineView(View, "Time Selection Start")
            {
                LineWidth = Styling.Constants.ThinLineWidth,
                Color = Styling.CurrentTheme.SelectionStartLineColor.CGColor,
                IsDraggable = true,
                HandleAlignment = VerticalAlignment.Top,
                HandleStyle = HandleStyle.Left
            };

            _startLine.MouseDraggedEvent += _startLine_MouseDraggedEvent;
            _startLine.MoveLeftRequested += _startLine_MoveLeftRequested;
            _startLine.MoveRightRequested += _startLine_MoveRightRequested;

            // The end line mirrors the start line, with its handle pointing right, and edits only
            // the selection's end.
            _endLine = new LineView(View, "Time Selection End")
            {
                LineWidth = Styling.Constants.ThinLineWidth,
                Color = Styling.CurrentTheme.SelectionEndLineColor.CGColor,
                IsDraggable = true,
                HandleAlignment = VerticalAlignment.Top,
                HandleStyle = HandleStyle.Right
            };

            _endLine.MouseDraggedEvent += _endLine_MouseDraggedEvent;
            _endLine.MoveLeftRequested += _endLine_MoveLeftRequested;
            _endLine.MoveRightRequested += _endLine_MoveRightRequested;

            View.AddSubview(_selectionRangeView);
            View.AddSubview(_startLine);
            View.AddSubview(_endLine);
        }

        private void HandleSuperviewFrameChanged(NSNotification obj)
        {
            UpdateElements();
        }

        /// <summary>
        ///     The track view model.
        /// </summary>
        /// <value>The track view model.</value>
        private ITrackViewModel SelectedTrackViewModel
        {
            get { return _selectedTrackViewModel; }
            set
            {
                // The same instance means nothing is resubscribed and nothing is recomputed.
                if (_selectedTrackViewModel == value)
                {
                    return;
                }

                // The old track is unsubscribed first, so its events no longer update this
                // display.
                RemoveEventHandlers(_selectedTrackViewModel);

                _selectedTrackViewModel = value;

                Subscribe(_selectedTrackViewModel);

                // Recomputes visibility and the viewed selection for the new track; a null track
                // hides everything.
                ViewModelChanged();
            }
        }

        private void RemoveEventHandlers(ITrackViewModel selectedTrackViewModel)
        {
            if (selectedTrackViewModel == null)
            {
                return;
            }

            selectedTrackViewModel.IsLoadedChanged -= HandleIsValidChanged;
            selectedTrackViewModel.TimeSelectionChanged -= HandleTimeSelectionChanged;
            selectedTrackViewModel.ViewTimeRangeChanged -= HandleViewTimeRangeChanged;
        }

        private void Subscribe(ITrackViewModel selectedTrackViewModel)
        {
            if (selectedTrackViewModel == null)
            {
                return;
            }

            selectedTrackViewModel.IsLoadedChanged += HandleIsValidChanged;
            selectedTrackViewModel.TimeSelectionChanged += HandleTimeSelectionChanged;
            selectedTrackViewModel.ViewTimeRangeChanged += HandleViewTimeRangeChanged;
        }

        private void HandleIsValidChanged(object sender, EventArgs<bool> e)
        {
            // Uses the loaded state carried by the event, so a false value hides the elements.
            InvokeOnMainThread(() => { UpdateIsValid(e.Value); });
        }

        /// <summary>
        /// Handles the time selection changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void HandleTimeSelectionChanged(object sender, EventArgs<DoubleRange?> e)
        {
            // The range carried by the event is ignored; the selection is read again from the
            // model.
            InvokeOnMainThread(UpdateTimeSelection);
        }


        /// <summary>
        /// Handles the view time changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void HandleViewTimeRangeChanged(object sender, EventArgs e)
        {
            // A change of visible range moves the elements even when the selection is the same,
            // because positions are relative to the view range.
            InvokeOnMainThread(UpdateTimeSelection);
        }




        /// <summary>
        /// Updates the is valid.
        /// </summary>
        private void UpdateIsValid()
        {
            // A null track counts as not loaded.
            var isValid = SelectedTrackViewModel?.IsLoaded == true;
            UpdateIsValid(isValid);
        }


        /// <summary>
        /// Updates the is valid.
        /// </summary>
        /// <param name="isValid">If set to <c>true</c> is valid.</param>
        private void UpdateIsValid(bool isValid)
        {
            // Passing true does not show anything on its own. Layout still hides the elements
            // while the viewed selection is null or the track length is zero.
            ElementsHidden = !isValid;
        }

        /// <summary>
        ///     Updates the time selection.
        /// </summary>
        private void UpdateTimeSelection()
        {
            var timeSelection = SelectedTrackViewModel?.TimeSelection;

            // Without a selection, the elements are hidden and the viewed selection is cleared,
            // whatever the loaded state.
            if (timeSelection == null)
            {
                ElementsHidden = true;
                ViewedTimeSelection = null;
                return;
            }

            // With a selection, visibility follows IsLoaded. The new pair causes a relayout only
            // if it differs from the last one.
            ElementsHidden = !SelectedTrackViewModel.IsLoaded;
            ViewedTimeSelection = new ViewedTimeSelection
            {
                ViewTimeRange = SelectedTrackViewModel.ViewTimeRange,
                TimeSelection = timeSelection.Value
            };
        }


        /// <summary>
        /// Models the view model changed.
        /// </summary>
        private void ViewModelChanged()
        {
            UpdateIsValid();
            // Visibility is set first, and UpdateTimeSelection may then overwrite it based on the
            // selection.
            UpdateTimeSelection();
        }


        /// <summary>
        /// Gets or sets a value indicating whether the elements are hidden.
        /// </summary>
        /// <value><c>true</c> if the elements are hidden; otherwise, <c>false</c>.</value>
        private bool ElementsHidden
        {
            get { return _elementsHidden; }
            set
            {
                // An unchanged value skips the relayout.
                if (_elementsHidden == value)
                {
                    return;
                }

                _elementsHidden = value;

                UpdateElements();
            }
        }

        /// <summary>
        /// Starts the in drag event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void _startLine_MouseDraggedEvent(object sender, LocationInViewEventArgs e)
        {
            var locationInView = e.LocationInView;
            // The mouse x position is mapped to a time within the visible range, then snapped by
            // the transport.
            var timePosition = ViewTime.GetTimePositionFromViewLocation(
                locationInView.X,
                View.Frame.Width, _selectedTrackViewModel.ViewTimeRange);

            var snappedTimePosition = TransportViewModel.GetSnappedTime(timePosition);

            // With no selection, the play position serves as the other edge. Dragging the start
            // line then creates a selection that ends at the play position.
            var end = _selectedTrackViewModel.TimeSelection?.End
                      ?? _selectedTrackViewModel.PlayPosition;

            // The new start time is also the point the view slides to.
            UpdateTimeSelection(snappedTimePosition, end, snappedTimePosition);
        }

        private void _startLine_MoveLeftRequested(object sender, EventArgs e)
        {
            // Reading Value throws InvalidOperationException if there is no selection, so a
            // selection has to exist when this runs.
            var timeSelection = _selectedTrackViewModel.TimeSelection.Value;
            var start = timeSelection.Start;

            // A step that takes the start past the end returns null, which clears the selection,
            // and the check below then skips placing the view. For example, with a selection of 2
            // to 2.05 s and a step of 0.1 s, the new start of 2.1 s is past the end.
            _selectedTrackViewModel.TimeSelection = GetNewIncrementedTimeSelection(timeSelection, start, true, -1);
            
            if (!_selectedTrackViewModel.TimeSelection.HasValue)
            {
                return;
            }

            // The view is placed after the new start, so the moved edge stays in view.
            SelectedTrackViewModel.PlaceViewAfter(_selectedTrackViewModel.TimeSelection.Value.Start);
        }

        private void _startLine_MoveRightRequested(object sender, EventArgs e)
        {
            var timeSelection = _selectedTrackViewModel.TimeSelection.Value;
            var start = timeSelection.Start;

            _selectedTrackViewModel.TimeSelection = GetNewIncrementedTimeSelection(timeSelection, start, true, 1);
            
            if (!_selectedTrackViewModel.TimeSelection.HasValue)
            {
                return;
            }

            SelectedTrackViewModel.PlaceViewAfter(_selectedTrackViewModel.TimeSelection.Value.Start);
        }

        /// <summary>
        /// Endlines the mouse dragged.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void _endLine_MouseDraggedEvent(object sender, LocationInViewEventArgs e)
        {
            var locationInView = e.LocationInView;
            var timePosition = ViewTime.GetTimePositionFromViewLocation(
                locationInView.X,
                View.Frame.Width, _selectedTrackViewModel.ViewTimeRange);

            var snappedTimePosition = TransportViewModel.GetSnappedTime(timePosition);

            // Mirrors the start-line drag: with no selection, the play position becomes the start.
            var start = _selectedTrackViewModel.TimeSelection?.Start
                        ?? _selectedTrackViewModel.PlayPosition;

            UpdateTimeSelection(start, snappedTimePosition, snappedTimePosition);
        }

        private void _endLine_MoveLeftRequested(object sender, EventArgs e)
        {
            var timeSelection = _selectedTrackViewModel.TimeSelection.Value;
            var end = timeSelection.End;
            
            // A step that takes the end before the start returns null and clears the selection.
            _selectedTrackViewModel.TimeSelection = GetNewIncrementedTimeSelection(timeSelection, end, false, -1);
            
            if (!_selectedTrackViewModel.TimeSelection.HasValue)
            {
                return;
            }

            SelectedTrackViewModel.PlaceViewAfter(_selectedTrackViewModel.TimeSelection.Value.End);
        }

        private void _endLine_MoveRightRequested(object sender, EventArgs e)
        {
            var timeSelection = _selectedTrackViewModel.TimeSelection.Value;
            var end = timeSelection.End;
            
            _selectedTrackViewModel.TimeSelection = GetNewIncrementedTimeSelection(timeSelection, end, false, 1);

            if (!_selectedTrackViewModel.TimeSelection.HasValue)
            {
                return;
            }

            SelectedTrackViewModel.PlaceViewAfter(_selectedTrackViewModel.TimeSelection.Value.End);
        }

        /// <summary>
        /// Updates the time selection.
        /// </summary>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="currentValue">Current value.</param>
        private void UpdateTimeSelection(double start, double end, double currentValue)
        {
            // Start must be strictly less than end; equal or reversed values clear the selection.
            // For example, with the start at 5 s, dragging the end line to 4 s gives null.
            var timeSelection = start < end
                ? new DoubleRange(start, end)
                : (DoubleRange?)null;

            _selectedTrackViewModel.TimeSelection = timeSelection;

            // The view slides only when a selection remains.
            if (timeSelection != null)
            {
                SelectedTrackViewModel.SlideViewTo(currentValue);
            }
        }
        
        /// <summary>
        /// Moves one edge by a single step and rebuilds the range. Unlike a drag, a zero-length
        /// range, where start equals end, is kept here; only an end before the start returns null.
        /// </summary>
        private DoubleRange? GetNewIncrementedTimeSelection(DoubleRange currentTimeSelection, double currentValue, bool valueIsStart, int multiplier)
        {
            var newTimeValue = GetNewTimeValue(currentValue, multiplier);

            var start = valueIsStart ? newTimeValue : currentTimeSelection.Start;
            var end = valueIsStart ? currentTimeSelection.End : newTimeValue;

            if(end < start)
            {
                return null;
            }

            return new DoubleRange(start, end);
        }

        private double GetNewTimeValue(double? currentValueOrNull, int multiplier)
        {
            var currentValue = currentValueOrNull ?? _selectedTrackViewModel.PlayPosition;
            var pixelChange = _transportIncrementProvider.GetNextPixelChange(multiplier);
            // The pixel step becomes a fraction of the view width, then a time through the visible
            // range length. For example, a change of 4 px in a 400 px wide view showing 10 s moves
            // the edge by 0.01 × 10 = 0.1 s.
            var changeAmount = pixelChange / View.Bounds.Width;

            var range = _selectedTrackViewModel.ViewTimeRange;

            // Clamping keeps the moved edge between zero and the track's length.
            return Constrain.InRange(
                currentValue + (changeAmount * range.Length),
                0d,
                _selectedTrackViewModel.TimeLength);
        }


        /// <summary>
        /// Gets or sets the viewed time selection.
        /// </summary>
        /// <value>The viewed time selection.</value>
        private ViewedTimeSelection? ViewedTimeSelection
        {
            get { return _viewedTimeSelection; }
            set
            {
                // Equals compares the contents of the pair, so setting an identical selection and
                // range causes no layout.
                if (Equals(_viewedTimeSelection, value))
                {
                    return;
                }

                _viewedTimeSelection = value;

                HandleViewedTimeRangeChanged();
            }
        }

        /// <summary>
        /// Handles the viewed time range changed.
        /// </summary>
        private void HandleViewedTimeRangeChanged()
        {
            UpdateElements();
        }

        /// <summary>
        /// Updates the elements.
        /// </summary>
        private void UpdateElements()
        {
            // Layout is queued to the main thread because it is reached from the frame
            // notification and from property setters.
            InvokeOnMainThread(() =>
            {
                // Everything is hidden when there is no track, no selection, a zero-length track,
                // or when the hidden flag is set.
                if ((SelectedTrackViewModel == null) ||
                    (ViewedTimeSelection == null) ||
                    SelectedTrackViewModel.TimeLength.Equals(0)
                    || ElementsHidden)
                {
                    _selectionRangeView.Hidden = true;
                    _startLine.Hidden = true;
                    _endLine.Hidden = true;

                    return;
                }

                var time = ViewedTimeSelection.Value.TimeSelection;
                var viewTimeRange = ViewedTimeSelection.Value.ViewTimeRange;

                var startOffset = time.Start - viewTimeRange.Start;
                var endOffset = time.End - viewTimeRange.Start;

                var viewTimeLength = viewTimeRange.End - viewTimeRange.Start;

                // Times become proportions of the visible range. For example, a selection of 2 to
                // 4 s in a view showing 0 to 8 s gives 0.25 and 0.5, so in an 800 px wide view the
                // range spans x = 200 to 400. Proportions outside 0 to 1 place an edge outside the
                // view.
                var startProportion = startOffset / viewTimeLength;
                var endProportion = endOffset / viewTimeLength;

                var width = View.Frame.Width;
                var height = View.Frame.Height;

                var selectionStart = startProportion * width;
                var selectionEnd = endProportion * width;

                _selectionRangeView.Frame = new CGRect(selectionStart, 0, selectionEnd - selectionStart, height);

                _startLine.ViewProportion = startProportion;
                _endLine.ViewProportion = endProportion;

                _selectionRangeView.Hidden = false;
                _startLine.Hidden = false;
                _endLine.Hidden = false;

                // Marks the view for redraw after its subviews have been moved.
                View.NeedsDisplay = true;
            });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removing the handlers and the frame observer stops the application view model, the
            // track and the notification centre from keeping this controller alive.
            _applicationViewModel.SelectedTrackChanged -= HandleSelectedTrackViewModelChanged;
            RemoveEventHandlers(_selectedTrackViewModel);
            _superviewFrameChangedNotificationObserver?.Dispose();
        }

        /// <summary>
        ///     Releases the designer outlets.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }

        #endregion
    }
}
