/*
 * Condition for moving to the next point: the composite of the main-window-key and track-loaded
 * conditions must be satisfied, and the transport must not be at its end, as reported by the
 * TransportIsAtEndPositionChanged message.
 */
using System;
using Playable.Messaging;

namespace Playable.Application.Commands.Conditions
{
    internal class CanExecuteNextPointCondition : CompositeCondition
    {
        /// <summary>
        /// Starts false, so the end check passes until a message says otherwise.
        /// </summary>
        private bool _isAtEndPosition;

        public CanExecuteNextPointCondition(IApplicationViewModel applicationViewModel) :
            base(applicationViewModel)
        {
            AddCondition(applicationViewModel.MainWindowIsKeyCondition);
            AddCondition(applicationViewModel.TrackIsLoadedCondition);
            MessageService.Instance.Subscribe<bool>(this, "TransportIsAtEndPositionChanged",
                SetIsAtEndPosition);
        }

        private void SetIsAtEndPosition(bool value)
        {
            _isAtEndPosition = value;
            Update();
        }

        public override bool IsSatisfied
        {
            get { return base.IsSatisfied && !_isAtEndPosition; }
        }
    }
}
