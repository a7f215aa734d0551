/*
 * Base condition that holds while the application is unlocked. It tracks the view model's lock
 * flag, raises IsSatisfiedChanged every time the flag is reported (including once at
 * construction), and subclasses call Update to signal their own changes.
 */
using System;
using Playable.Application.Events;

namespace Playable.Application.Commands.Conditions
{
    public abstract class ApplicationCondition : ICondition
    {
        public event EventHandler<EventArgs>? IsSatisfiedChanged;

        private bool _isLocked;

        protected ApplicationCondition(IApplicationViewModel applicationViewModel)
        {
            applicationViewModel.IsLockedChanged += ApplicationViewModelOnIsLockedChanged;
            SetIsLocked(applicationViewModel.IsLocked);
        }

        private void ApplicationViewModelOnIsLockedChanged(object sender, EventArgs<bool> e)
        {
            SetIsLocked(e.Value);
        }

        private void SetIsLocked(bool isLocked)
        {
            _isLocked = isLocked;
            Update();
        }

        /// <summary>
        /// Carries no value; listeners re-read IsSatisfied.
        /// </summary>
        protected void Update()
        {
            IsSatisfiedChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual bool IsSatisfied
        {
            get { return !_isLocked; }
        }
    }
}
