/*
 * Condition for moving to the previous point: the composite of the main-window-key and
 * track-loaded conditions must be satisfied, and the transport must have left its home position,
 * as reported by the TransportIsAtHomePositionChanged message.
 */
using System;
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
    internal class CanExecutePreviousPointCondition : CompositeCondition
    {
        /// <summary>
        /// Starts true, so the condition fails until a message reports leaving home.
        /// </summary>
        private bool _isAtHomePosition = true;

        public CanExecutePreviousPointCondition(IApplicationViewModel applicationViewModel) :
            base(applicationViewModel)
        {
            AddCondition(applicationViewModel.MainWindowIsKeyCondition);
            AddCondition(applicationViewModel.TrackIsLoadedCondition);
            MessageService.Instance.Subscribe<bool>(this, "TransportIsAtHomePositionChanged",
                SetIsAtHomePosition);
        }

        private void SetIsAtHomePosition(bool value)
        {
            _isAtHomePosition = value;
            Update();
        }

        public override bool IsSatisfied
        {
            get { return base.IsSatisfied && !_isAtHomePosition; }
        }
    }
}
