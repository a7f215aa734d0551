/*
 * Condition for moving the selection end to the next point. Beyond the composite of the
 * main-window-key and track-loaded conditions, it holds when there is no time selection or when
 * the selection ends before the loaded track's length; view-model events supply both values.
 */
using Playable.Application.Events;
using Playable.Common;

namespace Playable.Application.Commands.Conditions
{
    internal class CanExecuteSelectionEndToNextPointCondition : CompositeCondition
    {
        private DoubleRange? _timeSelection;
        private double _timeLength;

        public CanExecuteSelectionEndToNextPointCondition(IApplicationViewModel applicationViewModel) :
            base(applicationViewModel)
        {
            AddCondition(applicationViewModel.MainWindowIsKeyCondition);
            AddCondition(applicationViewModel.TrackIsLoadedCondition);
            applicationViewModel.LoadedTrackTimeLengthChanged += HandleLoadedTrackTimeLengthChanged;
            applicationViewModel.SelectedTrackTimeSelectionChanged += HandleSelectedTrackTimeSelectionChanged;
        }

        private void HandleLoadedTrackTimeLengthChanged(object sender, EventArgs<double> e)
        {
            _timeLength = e.Value;
            Update();
        }

        private void HandleSelectedTrackTimeSelectionChanged(object sender, EventArgs<DoubleRange?> e)
        {
            _timeSelection = e.Value;
            Update();
        }

        public override bool IsSatisfied
        {
            get
            {
                // Example: with a length of 60, a selection ending at 45 passes and one ending at
                // 60 fails; before any length event, _timeLength is 0, so any selection ending at
                // 0 or later fails.
                return base.IsSatisfied &&
                       (_timeSelection == null || _timeSelection.Value.End < _timeLength);
            }
        }
    }
}
