/*
 * Satisfied when the main window is key and the set holds at least two tracks; it doesn't require
 * a loaded track.
 */
namespace Playable.Application.Commands.Conditions
{
  internal class SetHasMoreThanOneTrackCondition : CompositeCondition
  {
    public SetHasMoreThanOneTrackCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      applicationViewModel.TrackCountChanged += HandleApplicationViewModelTrackCountChanged;
      // Reading the current count here makes the condition correct before any count change
      // arrives, e.g. 1 track gives false and 2 give true.
      UpdateFromTrackCount(applicationViewModel.TrackCount);
    }

    private void HandleApplicationViewModelTrackCountChanged(object sender, Events.EventArgs<int> e)
    {
      UpdateFromTrackCount(e.Value);
    }

    private void UpdateFromTrackCount(int trackCount)
    {
      _setHasMoreThanOneTrack = trackCount > 1;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && _setHasMoreThanOneTrack;

    private bool _setHasMoreThanOneTrack;
  }
}
