/*
 * Satisfied when the main window is key and a track is selected; the latest selected track view
 * model is stored from each change event and only tested for null.
 */
namespace Playable.Application.Commands.Conditions
{
  internal class TrackIsSelectedCondition : CompositeCondition
  {
    public TrackIsSelectedCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      applicationViewModel.SelectedTrackChanged += HandleSelectedTrackChanged;
    }

    private void HandleSelectedTrackChanged(object sender, Events.EventArgs<Track.ITrackViewModel> e)
    {
      _selectedTrackViewModel = e.Value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && _selectedTrackViewModel != null;

    private Track.ITrackViewModel _selectedTrackViewModel;
  }
}
