/*
 * Satisfied when the track is playing or the transport is away from its home position, on top of
 * the key-window and loaded-track conditions. Play state comes from track and play-state events,
 * and home position from a named message.
 */
using Playable.Application.Audio;
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
  internal class CanStopCondition : CompositeCondition
  {
    private PlayState _playState;
    /// <summary>
    /// Starts true, so before any message only a playing track satisfies the condition.
    /// </summary>
    private bool _isAtHomePosition = true;

    public CanStopCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      applicationViewModel.SelectedTrackChanged += HandleSelectedTrackChanged;
      applicationViewModel.PlayStateChanged += HandlePlayStateChanged;
      MessageService.Instance.Subscribe<bool>(this, "TransportIsAtHomePositionChanged", SetIsAtHomePosition);
    }

    private void HandleSelectedTrackChanged(object sender, Events.EventArgs<Track.ITrackViewModel> e)
    {
      // No selected track counts as Stopped.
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

    private void SetIsAtHomePosition(bool value)
    {
      _isAtHomePosition = value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && (_playState == PlayState.Playing || !_isAtHomePosition);
  }
}
