/*
 * Satisfied only while a play-position selection is in progress, as reported through a named
 * message, on top of the key-window and loaded-track conditions.
 */
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
  internal class CanStopSelectionCondition : CompositeCondition
  {
    /// <summary>
    /// false until the first message arrives.
    /// </summary>
    private bool _isSelecting;

    public CanStopSelectionCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      MessageService.Instance.Subscribe<bool>(this, "TransportIsPlayPositionSelectingChanged", SetIsSelecting);
    }

    private void SetIsSelecting(bool value)
    {
      _isSelecting = value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && _isSelecting;
  }
}
