/*
 * Satisfied when no play-position selection is in progress, as reported through a named message,
 * on top of the key-window and loaded-track conditions.
 */
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
  internal class CanStartSelectionCondition : CompositeCondition
  {
    private bool _isSelecting;

    public CanStartSelectionCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      // The string key must match what the publisher sends.
      MessageService.Instance.Subscribe<bool>(this, "TransportIsPlayPositionSelectingChanged", SetIsSelecting);
    }

    private void SetIsSelecting(bool value)
    {
      _isSelecting = value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && !_isSelecting;
  }
}
