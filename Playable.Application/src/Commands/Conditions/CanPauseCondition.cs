/*
 * Satisfied only while the selected track is playing, on top of the key-window and loaded-track
 * conditions; the play state comes from both selected-track changes and play-state events.
 */
using Playable.Application.Audio;

namespace Playable.Application.Commands.Conditions
{
  internal class CanPauseCondition : CompositeCondition
  {
    private PlayState _playState;

    public CanPauseCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      applicationViewModel.SelectedTrackChanged += HandleSelectedTrackChanged;
      applicationViewModel.PlayStateChanged += HandlePlayStateChanged;
    }

    private void HandleSelectedTrackChanged(object sender, Events.EventArgs<Track.ITrackViewModel> e)
    {
      // Selecting no track counts as Stopped, which leaves the condition unsatisfied until a track
      // reports Playing.
      SetPlayState(e.Value?.PlayState ?? PlayState.Stopped);
    }

    private void HandlePlayStateChanged(object sender, Events.EventArgs<PlayState> e)
    {
      SetPlayState(e.Value);
    }

    private void SetPlayState(PlayState value)
    {
      _playState = value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && _playState == PlayState.Playing;
  }
}
