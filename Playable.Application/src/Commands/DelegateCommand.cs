/*
 * Wraps an action and a predicate as a command. CanExecute caches the predicate's result, which is
 * evaluated once at construction and again only when UpdateCanExecute is called; CanExecuteChanged
 * carries the new value.
 */
using System;
using Playable.Application.Commands.Conditions;
using Playable.Application.Events;

namespace Playable.Application.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;
        private bool _canExecute;

        public event EventHandler<EventArgs<bool>>? CanExecuteChanged;

        /// <summary>
        /// The single-argument form is always executable.
        /// </summary>
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            // Both delegates are required; a null one fails construction with
            // ArgumentNullException.
            _executeMethod = executeMethod ??
                             throw new ArgumentNullException(nameof(executeMethod),
                                 "Command delegates cannot be null.");
            _canExecuteMethod = canExecuteMethod ??
                                throw new ArgumentNullException(nameof(canExecuteMethod),
                                    "Command delegates cannot be null.");
            UpdateCanExecute();
        }

        /// <summary>
        /// Runs the action without consulting CanExecute.
        /// </summary>
        public void Execute()
        {
            _executeMethod();
        }

        /// <summary>
        /// Must be called whenever the predicate's inputs change; nothing here re-evaluates it
        /// automatically.
        /// </summary>
        public void UpdateCanExecute()
        {
            CanExecute = _canExecuteMethod();
        }

        public bool CanExecute
        {
            get => _canExecute;
            private set
            {
                if (_canExecute == value)
                    return;
                _canExecute = value;
                CanExecuteChanged?.Invoke(this, new EventArgs<bool>(_canExecute));
            }
        }
    }
}
