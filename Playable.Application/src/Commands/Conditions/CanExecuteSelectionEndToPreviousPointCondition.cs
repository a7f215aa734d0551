/*
 * Satisfied when the main window is key, a track is loaded and the selected track has a time
 * selection of positive length.
 */
using System;
using Playable.Common;

namespace Playable.Application.Commands.Conditions
{
  internal class CanExecuteSelectionEndToPreviousPointCondition : CompositeCondition
  {
    /// <summary>
    /// null until the first selection change, so the condition starts unsatisfied.
    /// </summary>
    private DoubleRange? _timeSelection;

    public CanExecuteSelectionEndToPreviousPointCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      AddCondition(applicationViewModel.MainWindowIsKeyCondition);
      AddCondition(applicationViewModel.TrackIsLoadedCondition);
      applicationViewModel.SelectedTrackTimeSelectionChanged += HandleSelectedTrackTimeSelectionChanged;
    }

    private void HandleSelectedTrackTimeSelectionChanged(object sender, Events.EventArgs<DoubleRange?> e)
    {
      _timeSelection = e.Value;
      Update();
    }

    /// <summary>
    /// A zero-length selection, with start equal to end, also fails.
    /// </summary>
    public override bool IsSatisfied => base.IsSatisfied && _timeSelection != null && _timeSelection.Value.Length > 0;
  }
}
