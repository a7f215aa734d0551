/*
 * Satisfied when the main window is key, a track is loaded and the last reported play state is
 * anything but Playing.
 */
using Playable.Application.Audio;

namespace Playable.Application.Commands.Conditions
{
  internal class CanPlayCondition : CompositeCondition
  {
    private PlayState _playState;

    public CanPlayCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      // Only play-state events update the cached state; a change of selected track alone leaves it
      // as it was.
      applicationViewModel.PlayStateChanged += HandlePlayStateChanged;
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

    public override bool IsSatisfied => base.IsSatisfied && _playState != PlayState.Playing;
  }
}
