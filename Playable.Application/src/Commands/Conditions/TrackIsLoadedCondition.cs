/*
 * Satisfied when the main window is key and a loaded track exists; the view model is kept only to
 * test it for null, and a null event value clears it.
 */
namespace Playable.Application.Commands.Conditions
{
  internal class TrackIsLoadedCondition : CompositeCondition
  {
    public TrackIsLoadedCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      applicationViewModel.LoadedTrackChanged += HandleLoadedTrackChanged;
    }

    private void HandleLoadedTrackChanged(object sender, Events.EventArgs<Track.ITrackViewModel> e)
    {
      _loadedTrackViewModel = e.Value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && _loadedTrackViewModel != null;

    private Track.ITrackViewModel _loadedTrackViewModel;
  }
}
