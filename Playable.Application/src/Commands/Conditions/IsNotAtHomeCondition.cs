/*
 * Satisfied when the transport is away from its home position, as a named message reports, on top
 * of the key-window and loaded-track conditions.
 */
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
  internal class IsNotAtHomeCondition : CompositeCondition
  {
    public IsNotAtHomeCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      MessageService.Instance.Subscribe<bool>(this, "TransportIsAtHomePositionChanged", SetIsAtHomePosition);
    }

    private void SetIsAtHomePosition(bool value)
    {
      _isAtHomePosition = value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && !_isAtHomePosition;

    /// <summary>
    /// Starts true, so the condition fails until a message says otherwise.
    /// </summary>
    private bool _isAtHomePosition = true;
  }
}
