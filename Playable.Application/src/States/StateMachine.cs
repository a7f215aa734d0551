/*
 * Drives event processing over State objects registered by name. ProcessEvent picks the current
 * state's first matching transition; if it has a destination, it runs the old state's exit
 * actions, the instruction, the switch of the current state and the new state's entry actions, in
 * that order. A state must be set through SetState or State before the first event, since
 * ProcessEvent reads the current state without a null check. The non-generic StateMachine is the
 * same machine with object data.
 */
using System.Collections.Generic;
using System.Linq;
using Playable.Application.Events;
using Playable.Common.Logging;

namespace Playable.Application.States
{
    public class StateMachine<TData>
    {
        private readonly Dictionary<string, State> _states = new Dictionary<string, State>();
        private State _state;

        public event System.EventHandler<EventArgs<string>> StateChanged;

        public string Name { get; set; }

        public void Add(params State[] states)
        {
            foreach (var state in states)
            {
                // Dictionary.Add throws ArgumentException on a duplicate name, and states earlier
                // in the same call stay registered.
                _states.Add(state.Name, state);
            }
        }

        public bool ProcessEvent(string @event, TData data = default(TData))
        {
            var logPrefix = string.IsNullOrEmpty(Name) ? "" : Name + ": ";

            if (DebugLoggingEnabled)
                Log.Instance.Debug($"{logPrefix}Current state is {State.Name}. Event received is {@event}.");

            // Event names are compared with ordinary string equality, and each condition receives
            // the data boxed as object.
            var transition = State.Transitions.FirstOrDefault(x => x.Event == @event && x.Condition(data));

            if (transition == null)
            {
                if (DebugLoggingEnabled)
                    Log.Instance.Debug($"{logPrefix}There is no corresponding transition");
                return false;
            }

            if (DebugLoggingEnabled)
                Log.Instance.Debug($"{logPrefix}transition = {transition}");

            // A null destination leaves the machine in its state: only the instruction runs, and
            // no exit or entry actions fire.
            var isStateChanging = transition.DestinationState != null;

            if (isStateChanging)
                ProcessExitActions(State, data);

            transition.Instruction(data);

            if (isStateChanging)
            {
                // A destination naming the current state still runs exit and entry actions, but
                // the setter sees the same reference and raises no StateChanged. An unknown name
                // throws KeyNotFoundException after the exit actions and the instruction have
                // already run.
                State             = _states[transition.DestinationState];

                if (DebugLoggingEnabled)
                    Log.Instance.Debug($"{logPrefix}New state is {State}");
            }

            if (isStateChanging)
                ProcessEntryActions(State, data);

            return true;
        }

        private void ProcessEntryActions(State state, TData data)
        {
            if (state == null) return;
            foreach (var x in state.EntryActions)
            {
                x(data);
            }
        }

        private void ProcessExitActions(State state, TData data)
        {
            if (state == null) return;
            foreach (var x in state.ExitActions)
            {
                x(data);
            }
        }

        public bool DebugLoggingEnabled { get; set; }

        public void SetState(string stateName)
        {
            State = _states[stateName];
        }

        public State State
        {
            get => _state;
            set
            {
                if (_state == value) return; 
                _state = value;

                StateChanged?.Invoke(this, new EventArgs<string>(_state?.Name));
            }
        }
    }

    public class StateMachine : StateMachine<object>
    {
    }
}
