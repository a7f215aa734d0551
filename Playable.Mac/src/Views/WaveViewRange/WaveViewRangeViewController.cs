/*
 * Lets the user choose which part of the wave is viewed by clicking and dragging a range control
 * whose full span is the time length. The controller follows the application's current range view
 * model, moving its event handlers when that model changes and pushing TimeLength and
 * ViewTimeRange into the RangeView. Mouse-down converts X to seconds, remembers where within the
 * range the pointer grabbed it and moves the range there. Drags move the range from the state
 * saved at mouse-down so it follows the pointer, constrained to 0 to TimeLength, and mouse-up
 * clears the saved state.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Application;
using Playable.Application.Events;
using Playable.Application.WaveViewRange;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Mac.Events;

namespace Playable.Mac.Views.WaveViewRange
{
  [Register("WaveViewRangeViewController")]
  public class WaveViewRangeViewController : NSViewController
  {
    /// <summary>
    /// Zero while no view model is set, which makes every converted time zero.
    /// </summary>
    private double TimeLength => WaveViewRangeViewModel?.TimeLength ?? 0;

    private IWaveViewRangeViewModel _waveViewRangeViewModel;
    /// <summary>
    /// Mouse-down state. A drag moves the range only when all three fields are set, and mouse-up
    /// clears them together.
    /// </summary>
    private Point? _mouseDownPoint;
    private DoubleRange? _mouseDownRange;
    private double? _mouseDownThumbProportion;

    public WaveViewRangeViewController(IntPtr handle) : base(handle)
    {
      IApplicationViewModel applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
      applicationViewModel.WaveViewRangeViewModelChanged += HandleWaveViewRangeViewModelChanged;
      WaveViewRangeViewModel = applicationViewModel.WaveViewRangeViewModel;
    }

    private void HandleWaveViewRangeViewModelChanged(object sender, EventArgs<IWaveViewRangeViewModel> e)
    {
      // The change may be raised off the main thread, and the setter touches the RangeView, so the
      // assignment runs on the main thread.
      this.InvokeOnMainThread(() => WaveViewRangeViewModel = e.Value);
    }

    public override void ViewDidLoad()
    {
      RangeView.MouseDownEvent += RangeViewMouseDownEvent;
      RangeView.MouseDraggedEvent += RangeViewMouseDraggedEvent;
      RangeView.MouseUpEvent += RangeViewMouseUpEvent;
      UpdateFromViewModel(WaveViewRangeViewModel);
    }

    private void RangeViewMouseDownEvent(object sender, EventArgs<Point> e)
    {
      if (WaveViewRangeViewModel == null)
        return;
      double mouseTimePosition = ConvertLocationToTime(e.Value.X);

      bool isHit = WaveViewRangeViewModel.ViewTimeRange.Contains(mouseTimePosition);
      // Grab point as a fraction of the range length, so the same spot of the range stays under
      // the pointer. Example: a range of 10–30 clicked at 15 gives 0.25. A click outside the range
      // uses 0.5, which centers the range on the click.
      _mouseDownThumbProportion = isHit
        ? (mouseTimePosition - WaveViewRangeViewModel.ViewTimeRange.Start) / WaveViewRangeViewModel.ViewTimeRange.Length
        : 0.5;

      DoubleRange repositionedRange = GetRepositionedRange(WaveViewRangeViewModel.ViewTimeRange, mouseTimePosition, _mouseDownThumbProportion.Value);
      WaveViewRangeViewModel.ViewTimeRange = repositionedRange;

      _mouseDownPoint = e.Value;
      _mouseDownRange = WaveViewRangeViewModel.ViewTimeRange;
    }

    private void RangeViewMouseDraggedEvent(object sender, EventArgs<Point> e)
    {
      if (WaveViewRangeViewModel == null || !_mouseDownPoint.HasValue || !_mouseDownRange.HasValue || ! _mouseDownThumbProportion.HasValue)
        return;

      double mouseTimePosition = ConvertLocationToTime(e.Value.X);
      // Repositioning from the range saved at mouse-down, not the current one, keeps the grab
      // offset steady across drag events.
      DoubleRange repositionedRange = GetRepositionedRange(_mouseDownRange.Value, mouseTimePosition, _mouseDownThumbProportion.Value);
      DoubleRange zoomedRange = GetZoomedRange(repositionedRange, e.Value.Y, _mouseDownPoint.Value.Y, _mouseDownThumbProportion.Value);

      WaveViewRangeViewModel.ViewTimeRange = zoomedRange;
    }

    private DoubleRange GetRepositionedRange(DoubleRange currentRange, double mouseTimePosition, double thumbProportion)
    {
      double length = currentRange.Length;
      double thumbOffset = thumbProportion * length;

      // Example: with TimeLength 100, length 20 and the pointer at 95 with proportion 0.5, the
      // start of 85 is constrained to 80 and the end becomes 100. The end is derived from the
      // start so the length is kept.
      double start = Constrain.InRange(mouseTimePosition - thumbOffset, 0, TimeLength - length);
      double end = Constrain.InRange(start + length, length, TimeLength);

      return new DoubleRange(start, end);
    }

    private void RangeViewMouseUpEvent(object sender, EventArgs<Point> e)
    {
      _mouseDownPoint = null;
      _mouseDownRange = null;
      _mouseDownThumbProportion = null;
    }

    private DoubleRange GetZoomedRange(DoubleRange centeredRange, double currentY, double mouseDownY, double thumbProportion)
    {
      return centeredRange;
    }

    private double ConvertLocationToTime(double location)
    {
      // Maps X across the full view width to 0 through TimeLength. With a 500-point view and 100
      // s, X 125 gives 25 s.
      return location / View.Bounds.Width * TimeLength;
    }

    [Outlet]
    RangeView RangeView { get; set; }

    public IWaveViewRangeViewModel WaveViewRangeViewModel
    {
      get => _waveViewRangeViewModel;
      set
      {
        // For the same model the setter returns early, so handlers are not added twice.
        if (_waveViewRangeViewModel == value)
          return;

        // Handlers move from the old model to the new one before the view is refreshed, so later
        // changes from the new model reach the view.
        RemoveEventHandlers(_waveViewRangeViewModel);
        _waveViewRangeViewModel = value;
        AddEventHandlers(_waveViewRangeViewModel);
        UpdateFromViewModel(_waveViewRangeViewModel);
      }
    }

    private void AddEventHandlers(IWaveViewRangeViewModel viewModel)
    {
      if (viewModel == null)
        return;

      viewModel.TimeLengthChanged += ViewModelTimeLengthChanged;
      viewModel.ViewTimeRangeChanged += ViewModelViewTimeRangeChanged;
    }
    
    private void RemoveEventHandlers(IWaveViewRangeViewModel viewModel)
    {
      if (viewModel == null)
        return;

      viewModel.ViewTimeRangeChanged -= ViewModelViewTimeRangeChanged;
      viewModel.TimeLengthChanged -= ViewModelTimeLengthChanged;
    }

    private void UpdateFromViewModel(IWaveViewRangeViewModel viewModel)
    {
      // Until the view loads there is no RangeView; ViewDidLoad makes the first update.
      if (viewModel == null || !ViewLoaded)
        return;

      RangeView.Maximum = viewModel.TimeLength;
      RangeView.Range = viewModel.ViewTimeRange;
    }

    private void ViewModelTimeLengthChanged(object sender, EventArgs<double> e)
    {
      this.InvokeOnMainThread(() =>RangeView.Maximum = e.Value);
    }

    private void ViewModelViewTimeRangeChanged(object sender, EventArgs<DoubleRange> e)
    {
      this.InvokeOnMainThread(() => RangeView.Range = e.Value);
    }

    void ReleaseDesignerOutlets()
    {
      if (RangeView != null)
      {
        RangeView.Dispose();
        RangeView = null;
      }
    }
  }
}
