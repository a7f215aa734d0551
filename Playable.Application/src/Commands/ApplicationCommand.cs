/*
 * Models a named command that can be bound to keys and whose availability follows observable
 * conditions. An enabled condition gates the command; it defaults to the view model's
 * main-window-is-key condition. Optional named state conditions add a second gate: at least one of
 * them must hold, and the first satisfied one becomes CurrentState. A change in any subscribed
 * condition recomputes CanExecute and CurrentState, and StateChanged and CanExecuteChanged are
 * raised only when a value actually changes. Execute checks the same gates plus the application
 * lock, then raises Executed and, if Message is set, broadcasts it through the shared message
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Playable.Application.Commands.Conditions;
using Playable.Application.Events;
using Playable.Application.Input;
using Playable.Messaging;

namespace Playable.Application.Commands
{
    public class ApplicationCommand
    {
        private readonly IApplicationViewModel _applicationViewModel;
        private ICondition _enabledCondition;
        private bool _canExecute;
        private string? _currentState;

        public event EventHandler<EventArgs>? StateChanged;
        public event EventHandler<EventArgs>? CanExecuteChanged;
        public event EventHandler<EventArgs>? Executed;
        private readonly Dictionary<string, ICondition> _stateConditions = new Dictionary<string, ICondition>();

        /// <summary>
        /// Convenience overload that uses one string as both the title and the phrase.
        /// </summary>
        public ApplicationCommand(IApplicationViewModel applicationViewModel, string titleAndPhrase,
            string description, params KeyGesture[] keyGestures) : this(applicationViewModel, titleAndPhrase,
            titleAndPhrase, description, keyGestures)
        {
        }

        public ApplicationCommand(IApplicationViewModel applicationViewModel, string title, string phrase,
            string description, params KeyGesture[] keyGestures)
        {
            _applicationViewModel = applicationViewModel;
            Title = title;
            Phrase = phrase;
            Description = description;
            KeyGestures = keyGestures;
            // Assigns through the property setter, so the default condition is subscribed and
            // CanExecute is computed before construction finishes.
            EnabledCondition = _applicationViewModel.MainWindowIsKeyCondition;
        }

        public string Title { get; }
        public string Phrase { get; }
        public string? Message { get; set; }
        public string Description { get; }
        public KeyGesture[]? KeyGestures { get; }

        public void Execute()
        {
            // Executing is refused when disabled, when none of its states is satisfied, or when
            // locked, even if a caller ignored CanExecute.
            if (!EnabledCondition.IsSatisfied || (_stateConditions.Count > 0 && CurrentState == null) || _applicationViewModel.IsLocked)
                return;
            // Handlers run before the message is sent.
            Executed?.Invoke(this, EventArgs.Empty);
            if (Message != null)
                MessageService.Instance.Send(Message);
        }

        public ICondition EnabledCondition
        {
            get => _enabledCondition;
            set
            {
                // Reassigning the same condition does nothing, so a condition is never subscribed
                // twice.
                if (_enabledCondition == value)
                    return;
                // The old condition is null only on the first assignment, which comes from the
                // constructor.
                if (_enabledCondition != null)
                    _enabledCondition.IsSatisfiedChanged -= ConditionIsSatisfiedChanged;
                _enabledCondition = value;
                _enabledCondition.IsSatisfiedChanged += ConditionIsSatisfiedChanged;
                UpdateCanExecute();
            }
        }

        public void AddState(string stateName, ICondition condition)
        {
            // Dictionary.Add throws on a duplicate state name before the subscription line runs,
            // so a rejected state leaves no handler attached.
            _stateConditions.Add(stateName, condition);
            condition.IsSatisfiedChanged += ConditionIsSatisfiedChanged;
            UpdateCurrentState();
        }

        private void ConditionIsSatisfiedChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
            UpdateCurrentState();
        }

        private void UpdateCanExecute()
        {
            // With no states, only the enabled condition counts; with states, at least one must
            // also hold. Example: enabled true, state A false and state B true gives true.
            CanExecute = EnabledCondition.IsSatisfied && (_stateConditions.Count == 0 ||
                                                          _stateConditions.Values.Any(condition =>
                                                              condition.IsSatisfied));
        }

        private void UpdateCurrentState()
        {
            // Picks the first satisfied state in the dictionary's enumeration order; when none is
            // satisfied, FirstOrDefault yields the default pair, which maps to null.
            var satisfiedStateConditionPair = _stateConditions
                .FirstOrDefault(pair => pair.Value.IsSatisfied);
            CurrentState = satisfiedStateConditionPair.Equals(default(KeyValuePair<string, ICondition>))
                ? null
                : satisfiedStateConditionPair.Key;
            // Also covers AddState, which changes the set of states; the repeated evaluation from
            // ConditionIsSatisfiedChanged raises no extra event because the setter ignores
            // unchanged values.
            UpdateCanExecute();
        }

        public bool CanExecute
        {
            get => _canExecute;
            private set
            {
                // Raises CanExecuteChanged only on an actual transition.
                if (_canExecute == value)
                    return;
                _canExecute = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string? CurrentState
        {
            get => _currentState;
            private set
            {
                if (_currentState == value)
                    return;
                _currentState = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return base.ToString() + " Title = " + Title;
        }
    }
}
