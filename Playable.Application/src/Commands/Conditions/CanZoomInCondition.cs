/*
 * Satisfied when the visible time range is longer than 1, on top of the key-window and
 * loaded-track conditions; the range comes from the loaded track and from a named message.
 */
using Playable.Common;
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
  internal class CanZoomInCondition : CompositeCondition
  {
    private DoubleRange _viewTimeRange;

    public CanZoomInCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      applicationViewModel.LoadedTrackChanged += HandleLoadedTrackChanged;
      MessageService.Instance.Subscribe<DoubleRange>(this, "TrackViewTimeRangeChanged", ViewTimeRangeChanged);
    }

    private void HandleLoadedTrackChanged(object sender, Events.EventArgs<Track.ITrackViewModel> e)
    {
      var value = e.Value;
      // With no loaded track the last range is kept, but Update still runs.
      if (value != null)
      {
        _viewTimeRange = value.ViewTimeRange;
      }
      Update();
    }

    private void ViewTimeRangeChanged(DoubleRange value)
    {
      _viewTimeRange = value;
      Update();
    }

    /// <summary>
    /// E.g. a view from 10 to 10.8 has length 0.8 and fails.
    /// </summary>
    public override bool IsSatisfied => base.IsSatisfied && _viewTimeRange.Length > 1;
  }
}
