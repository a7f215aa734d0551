/*
 * Satisfied when a selection exists on the track, as reported through a named message, on top of
 * the key-window and loaded-track conditions.
 */
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
  internal class TimeSelectionExistsCondition : CompositeCondition
  {
    /// <summary>
    /// false until the first message arrives.
    /// </summary>
    private bool _selectionExists;

    public TimeSelectionExistsCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      MessageService.Instance.Subscribe<bool>(this, "TrackSelectionExistsChanged", SelectionExistsChanged);
    }

    private void SelectionExistsChanged(bool value)
    {
      _selectionExists = value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && _selectionExists;
  }
}
