/*
 * Draws a dashed vertical marker line in the content view for each time point of the current
 * time-points view model, and keeps lines and view models in step both ways. The constructor
 * subscribes to the application view model and stores its current time-points model. The property
 * setter swaps models, but attaching and detaching do nothing until the view has loaded, so
 * ViewDidLoad attaches the stored one. _viewModelViews ties each time point to its line, and the
 * single-item Add and Remove keep that map, the item's handlers and the subview together. Model
 * events move, select or rebuild lines, while drag, arrow-move, delete and selection events from a
 * line write back through SetPosition, SetSelected and the collection.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System.Linq;
using Playable.Application;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.Track;
using Playable.Application.TimePoint;
using Playable.Application.TimePoints;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Mac.Controls;
using Playable.Mac.Events;
using Playable.Mac.Styling;
using Playable.ViewModels.Events;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Playable.Mac.Views.TimePoints.TimePointMarkers
{
    /// <summary>
    /// Register makes the class known to the Objective-C runtime under this name, which lets a
    /// storyboard or nib create it through the IntPtr constructor.
    /// </summary>
    [Register("TimePointMarkersViewController")]
    public class TimePointMarkersViewController : NSViewController
    {
        /// <summary>
        /// Only assigned through the TimePointsViewModel property, so that handlers and marker
        /// lines follow whichever model is current.
        /// </summary>
        private ITimePointsViewModel _timePointsViewModel;
        /// <summary>
        /// Created lazily by EnsureTransportIncrementProvider on the first keyboard move of a line.
        /// </summary>
        private TransportIncrementProvider _transportIncrementProvider;

        /// <summary>
        /// One entry per marker line shown. Dictionary.Add throws on a time point that is already
        /// present, and the indexer in Remove throws KeyNotFoundException for one that has no line.
        /// </summary>
        private readonly Dictionary<ITimePointViewModel, LineView> _viewModelViews = 
            new Dictionary<ITimePointViewModel, LineView>();

        public TimePointMarkersViewController(IntPtr handle) : base(handle)
        {
            var applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            // Subscribing before reading the current value means a model change raised after this
            // point is still seen.
            applicationViewModel.TimePointsViewModelChanged += HandleTimePointsViewModelChanged;
            // Assigning through the property keeps the view model. ContentView is not connected
            // until the view loads, so the subscription and the markers wait for ViewDidLoad.
            TimePointsViewModel = applicationViewModel.TimePointsViewModel;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Attaches the model stored by the constructor; the setter could not attach it then
            // because ViewLoaded was still false.
            Add(TimePointsViewModel);
        }

        private void HandleTimePointsViewModelChanged(object sender,
            EventArgs<ITimePointsViewModel> e)
        {
            // The event may be raised off the main thread, and the assignment adds and removes
            // subviews, which AppKit expects on the main thread.
            InvokeOnMainThread(() =>
            {
                TimePointsViewModel = e.Value;
            });
        }

        private ITimePointsViewModel TimePointsViewModel
        {
            get => _timePointsViewModel;
            set
            {
                // Reassigning the same model returns here; without this check every line would be
                // removed and built again.
                if (_timePointsViewModel == value)
                {
                    return;
                }

                // The old model's handlers and lines go before the field changes, so the old and
                // new sets of lines are never shown together.
                Remove(_timePointsViewModel);

                _timePointsViewModel = value;

                Add(_timePointsViewModel);
            }
        }

        private void Remove(ITimePointsViewModel timePointsViewModel)
        {
            // With no model, or before the view loads, no handlers or lines were ever attached, so
            // there is nothing to undo; Add keeps the same rule.
            if (timePointsViewModel is null || !ViewLoaded)
            {
                return;
            }
            
            RemoveHandlers(timePointsViewModel);
            RemoveTimePointMarkers(timePointsViewModel);
        }
        
        private void Add(ITimePointsViewModel timePointsViewModel)
        {
            if (timePointsViewModel is null || !ViewLoaded)
            {
                return;
            }
            
            AddHandlers(timePointsViewModel);
            AddTimePointMarkers(timePointsViewModel);
        }
        
        private void RemoveHandlers(ITimePointsViewModel timePointsViewModel)
        {
            if (timePointsViewModel is null)
            {
                return;
            }

            timePointsViewModel.TimePointViewModels.CollectionChanged -= TimePointViewModels_CollectionChanged;
            timePointsViewModel.TrackViewModel.ViewTimeRangeChanged -= TrackViewModel_ViewTimeRangeChanged;
            // RemoveTimePointMarkers detaches these item handlers again through
            // Remove(ITimePointViewModel); removing a delegate that is no longer attached leaves
            // the event unchanged.
            RemoveHandlers(timePointsViewModel.TimePointViewModels);
        }

        private void RemoveHandlers(IEnumerable<ITimePointViewModel> timePointViewModels)
        {
            foreach (var timePointViewModel in timePointViewModels)
            {
                RemoveHandlers(timePointViewModel);
            }
        }
        
        private void AddHandlers(ITimePointsViewModel timePointsViewModel)
        {
            if (timePointsViewModel is null)
            {
                return;
            }

            timePointsViewModel.TimePointViewModels.CollectionChanged += TimePointViewModels_CollectionChanged;
            timePointsViewModel.TrackViewModel.ViewTimeRangeChanged += TrackViewModel_ViewTimeRangeChanged;
            // Item handlers are attached once, by Add(ITimePointViewModel) in AddTimePointMarkers,
            // so the Remove call for an item takes them all off.
        }

        private void AddHandlers(IEnumerable<ITimePointViewModel> timePointViewModels)
        {
            foreach (var timePointViewModel in timePointViewModels)
            {
                AddHandlers(timePointViewModel);
            }
        }
        
        private void TimePointViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are removed before new items are added. A Move, or a Replace by the same
            // item, therefore drops its line before building it again.
            if (e.OldItems != null)
            {
                foreach (TimePointViewModel timePointViewModel in e.OldItems)
                {
                    Remove(timePointViewModel);
                }    
            }

            if (e.NewItems != null)
            {
                foreach (TimePointViewModel timePointViewModel in e.NewItems)
                {
                    Add(timePointViewModel);
                }    
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A cleared collection names no old items, so every line still shown goes, and
                // the lines are built again from the collection.
                foreach (var timePointViewModel in _viewModelViews.Keys.ToArray())
                {
                    Remove(timePointViewModel);
                }
                AddTimePointMarkers(TimePointsViewModel);
            }
        }
        
        private void TrackViewModel_ViewTimeRangeChanged(object sender, EventArgs e)
        {
            // The visible time range changed, so every line's proportion is worked out again on
            // the main thread.
            InvokeOnMainThread(UpdateTimePointMarkers);
        }

        private void UpdateTimePointMarkers()
        {
            if (TimePointsViewModel is null)
            {
                return;
            }
            
            // Each line finds its time point through the AssociatedObject set in NewLineView.
            IEnumerable<LineView> lineViews = ContentView.Subviews.OfType<LineView>();
            foreach (var lineView in lineViews)
            {
                var timePointViewModel = (ITimePointViewModel) lineView.AssociatedObject;
                lineView.ViewProportion = GetViewProportion(timePointViewModel);
            }
        }

        private void AddTimePointMarkers(ITimePointsViewModel timePointsViewModel)
        {
            if (timePointsViewModel is null)
            {
                return;
            }
            
            foreach (ITimePointViewModel timePointViewModel in timePointsViewModel.TimePointViewModels)
            {
                Add(timePointViewModel);
            }
        }

        private void RemoveTimePointMarkers(ITimePointsViewModel timePointsViewModel)
        {
            if (timePointsViewModel is null)
            {
                return;
            }

            foreach (ITimePointViewModel timePointViewModel in timePointsViewModel.TimePointViewModels)
            {
                Remove(timePointViewModel);
            }
        }

        private void Add(ITimePointViewModel timePointViewModel)
        {
            // The line is built and mapped before handlers attach, so an event raised by the model
            // already finds its entry in _viewModelViews.
            var lineView = NewLineView(timePointViewModel);
            _viewModelViews.Add(timePointViewModel, lineView);
            AddHandlers(timePointViewModel);
            AddHandlers(lineView);
            ContentView.AddSubview(lineView);
        }

        private void Remove(ITimePointViewModel timePointViewModel)
        {
            // Looked up before anything is changed, so an unknown item throws while the map and
            // handlers are still intact.
            var lineView = _viewModelViews[timePointViewModel];
            _viewModelViews.Remove(timePointViewModel);
            RemoveHandlers(timePointViewModel);
            lineView.RemoveFromSuperview();
            // The line leaves the view hierarchy first, then its native view is released.
            lineView.Dispose();
        }
        
        private LineView NewLineView(ITimePointViewModel timePointViewModel)
        {
            // A 1-point line dashed 3 on, 3 off, draggable, with its handle at the top. LineView
            // asks through IsClosestToMouse whether it is the line nearest the pointer.
            return new LineView(ContentView, "Marker")
            {
                ViewProportion = GetViewProportion(timePointViewModel),
                Color = ApplicationColors.TimePointLineColor,
                Dash = new nfloat[] {3f, 3f},
                LineWidth = 1f,
                AssociatedObject = timePointViewModel,
                IsDraggable = true,
                IsLineActivatable = true,
                HandleAlignment = VerticalAlignment.Top,
                IsClosestToMouse = GetIsClosestToMouse,
            };
        }

        private bool GetIsClosestToMouse(LineView lineView)
        {
            return IsClosestLineViewToContentViewPosition(lineView,
                MouseViewPosition);
        }

        /// <summary>
        /// Only X matters, because the markers are vertical lines spread across the width of the
        /// content view.
        /// </summary>
        private double MouseViewPosition
        {
            get
            {
                // Passing null to ConvertPointFromView converts from window coordinates.
                var mouseLocationInWindow = ContentView.Window.MouseLocationOutsideOfEventStream;
                var mouseLocationInContentView = ContentView.ConvertPointFromView(mouseLocationInWindow, null);
                return mouseLocationInContentView.X;
            }
        }
        
        private bool IsClosestLineViewToContentViewPosition(LineView lineView, double contentViewPosition)
        {
            // Distances are from each line's centre to the position. With centres at 100 and 130
            // and the mouse at 120, the distances are 20 and 10, so only the second line returns
            // true; equal distances all return true, since only a strictly smaller one rules a
            // line out.
            var lineViews = ContentView.Subviews.Cast<LineView>().ToArray();
            var distances = lineViews.ToDictionary(x => x, x => GetDistance(x, contentViewPosition));
            var lineViewDistance = distances[lineView];
            return !distances.Values.Any(x => x < lineViewDistance);
        }

        private static double GetDistance(LineView lineView, double viewPosition)
        {
            // A frame at X 98 with width 4 has its centre at 100.
            var lineViewCenter = lineView.Frame.X + lineView.Frame.Width / 2;
            return Math.Abs(lineViewCenter - viewPosition);
        }
        
        private void TimePointViewModel_IsSelectedChanged(object sender, EventArgs e)
        {
            var timePointViewModel = (ITimePointViewModel) sender;
            var lineView = _viewModelViews[timePointViewModel];
            
            // Only a selection is pushed to the line; when IsSelected is false nothing is called
            // here.
            if (timePointViewModel.IsSelected)
            {
                lineView.Select();
            }
        }

        private void TimePointViewModel_PositionChanged(object sender, EventArgs e)
        {
            var timePointViewModel = (ITimePointViewModel) sender;
            _viewModelViews[timePointViewModel].ViewProportion = GetViewProportion(timePointViewModel);
        }

        private void AddHandlers(LineView lineView)
        {
            lineView.SelectedChanged += LineView_SelectedChanged;
            lineView.MouseDraggedEvent += LineView_MouseDraggedEvent;
            lineView.MoveLeftRequested += LineView_MoveLeftRequested;
            lineView.MoveRightRequested += LineView_MoveRightRequested;
            lineView.DeleteRequested += LineView_DeleteRequested;
        }

        private void LineView_SelectedChanged(object sender, BooleanEventArgs e)
        {
            var lineView = (LineView) sender;
            var timePointViewModel = (ITimePointViewModel) lineView.AssociatedObject;
            var isSelected = e.Value;
            // Deselecting a line clears the model's selection by passing null rather than
            // unselecting one item.
            TimePointsViewModel.SetSelected(isSelected ? timePointViewModel : null);
        }
        
        private void AddHandlers(ITimePointViewModel timePointViewModel)
        {
            timePointViewModel.PositionChanged += TimePointViewModel_PositionChanged;
            timePointViewModel.IsSelectedChanged += TimePointViewModel_IsSelectedChanged;
        }

        private void RemoveHandlers(ITimePointViewModel timePointViewModel)
        {
            timePointViewModel.PositionChanged -= TimePointViewModel_PositionChanged;
            timePointViewModel.IsSelectedChanged -= TimePointViewModel_IsSelectedChanged;
        }

        private void LineView_MoveLeftRequested(object sender, EventArgs e)
        {
            var lineView = (LineView) sender;
            // The multiplier gives the direction: -1 moves left and 1 moves right, by a step the
            // provider turns into pixels.
            var proportionIncrement = GetViewProportionIncrement(-1);
            UpdateViewProportion(lineView, proportionIncrement);
        }

        private void LineView_MoveRightRequested(object sender, EventArgs e)
        {
            var lineView = (LineView) sender;
            var proportionIncrement = GetViewProportionIncrement(1);
            UpdateViewProportion(lineView, proportionIncrement);
        }
        
        private void LineView_DeleteRequested(object sender, EventArgs e)
        {
            var lineView = (LineView) sender;
            var timePointViewModel = (ITimePointViewModel) lineView.AssociatedObject;
            // The line itself is not touched here; removing the item raises CollectionChanged,
            // whose handler removes the line.
            TimePointsViewModel.TimePointViewModels.Remove(timePointViewModel);
        }

        private void UpdateViewProportion(LineView lineView, double proportionIncrement)
        {
            // The shifted proportion is turned back into seconds from the visible range. With a
            // range starting at 10 s that is 20 s long, a proportion of 0.25 gives 10 + 0.25 × 20
            // = 15 s.
            var lineViewProportion = lineView.ViewProportion + proportionIncrement;
            
            var timeInSeconds = TimePointsViewModel.TrackViewModel.ViewTimeRange.Start + lineViewProportion *
                TimePointsViewModel.TrackViewModel.ViewTimeRange.Length;
            
            // The result is bounded by 0 and the track's TimeLength through Constrain.InRange.
            timeInSeconds = Constrain.InRange(timeInSeconds, 0,
                TimePointsViewModel.TrackViewModel.TimeLength);

            var timePointViewModel = (ITimePointViewModel) lineView.AssociatedObject;

            // Keyboard moves pass false here, where a drag passes true.
            timePointViewModel.SetPosition(timeInSeconds, false);
        }

        private double GetViewProportionIncrement(int multiplier)
        {
            EnsureTransportIncrementProvider();
            var pixelIncrement = GetPixelIncrement(multiplier);
            var viewWidth = View.Frame.Width;
            // Pixels become a proportion of the width: a 5-pixel step on a 500-pixel view gives
            // 0.01.
            return pixelIncrement / viewWidth;
        }

        private double GetPixelIncrement(int multiplier)
        {
            EnsureTransportIncrementProvider();
            return _transportIncrementProvider.GetNextPixelChange(multiplier);
        }

        private void EnsureTransportIncrementProvider()
        {
            if (_transportIncrementProvider == null)
            {
                _transportIncrementProvider = new TransportIncrementProvider();
            }
        }

        private void LineView_MouseDraggedEvent(object sender, LocationInViewEventArgs e)
        {
            var lineView = (LineView) sender;
            var locationInView = e.LocationInView;
            var contentViewWidth = ContentView.Frame.Width;
            // A drag at X 250 in a 500-wide content view gives 0.5; with a range from 10 s lasting
            // 20 s that is 10 + 0.5 × 20 = 20 s.
            var lineViewViewProportion = locationInView.X / contentViewWidth;
            var viewTimeRange = TimePointsViewModel.TrackViewModel.ViewTimeRange;
            var timeInSeconds = viewTimeRange.Start + (double) lineViewViewProportion * viewTimeRange.Length;

            var timePointViewModel = (TimePointViewModel) lineView.AssociatedObject;

            timePointViewModel.SetPosition(timeInSeconds, true);
        }

        private double GetViewProportion(ITimePointViewModel timePointViewModel)
        {
            // The time point's position in seconds is placed within the visible range, the reverse
            // of the seconds formula used by the drag and keyboard handlers.
            return ViewTime.GetViewProportion(timePointViewModel.Position, TimePointsViewModel.TrackViewModel.ViewTimeRange);
        }

        /// <summary>
        /// Connected from the nib when the view loads and null before that, which is why Add and
        /// Remove check ViewLoaded.
        /// </summary>
        [Outlet]
        private NSView ContentView { get; set; }

        /// <summary>
        /// Disposes the outlet's wrapper and clears the property, so later reads of ContentView see
        /// null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
			if (ContentView != null) {
				ContentView.Dispose ();
				ContentView = null;
			}
        }
    }
}
