/*
 * Satisfied when the transport is not at its end position, as a named message reports, on top of
 * the key-window and loaded-track conditions.
 */
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
  internal class IsNotAtEndCondition : CompositeCondition
  {
    public IsNotAtEndCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      MessageService.Instance.Subscribe<bool>(this, "TransportIsAtEndPositionChanged", SetIsAtEndPosition);
    }

    private void SetIsAtEndPosition(bool value)
    {
      _isAtEndPosition = value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && !_isAtEndPosition;

    /// <summary>
    /// Starts false, so the condition passes before any message.
    /// </summary>
    private bool _isAtEndPosition;
  }
}
