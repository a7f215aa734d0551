/*
 * Satisfied when the visible range is shorter than the loaded track's full length, so there is
 * more to show, on top of the key-window and loaded-track conditions.
 */
using Playable.Common;

namespace Playable.Application.Commands.Conditions
{
  internal class CanZoomOutCondition : CompositeCondition
  {
    private DoubleRange _viewTimeRange;
    private double _timeLength;

    public CanZoomOutCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      applicationViewModel.LoadedTrackTimeLengthChanged += HandleLoadedTrackTimeLengthChanged;
      applicationViewModel.LoadedTrackViewTimeRangeChanged += HandleLoadedTrackViewTimeRangeChanged;
    }

    private void HandleLoadedTrackTimeLengthChanged(object sender, Events.EventArgs<double> e)
    {
      _timeLength = e.Value;
      Update();
    }

    private void HandleLoadedTrackViewTimeRangeChanged(object sender, Events.EventArgs<DoubleRange> e)
    {
      _viewTimeRange = e.Value;
      Update();
    }

    /// <summary>
    /// Both values start at zero, so 0 &lt; 0 fails until the length and range events have arrived;
    /// e.g. a 30-long view of a 120-long track passes.
    /// </summary>
    public override bool IsSatisfied => base.IsSatisfied && _viewTimeRange.Length < _timeLength;
  }
}
