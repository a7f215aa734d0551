/*
 * Models one named state of a state machine as lists of entry actions, exit actions and
 * transitions, each built up through chained Add calls that return the same instance. Every
 * AddTransition overload funnels into the five-argument form and fills the parts it omits with
 * shared defaults: a condition that always passes, a modifier that returns the result unchanged,
 * an instruction that does nothing, and a null destination that keeps the machine in this state.
 * StateMachine reads these lists when it processes events.
 */
using System;
using System.Collections.Generic;

namespace Playable.Application.States
{
    public class State
    {
        public List<Action<object>> EntryActions { get; } = new List<Action<object>>();
        public List<Action<object>> ExitActions { get; } = new List<Action<object>>();
        /// <summary>
        /// Transitions stay in insertion order, and the machine fires the first one whose event and
        /// condition both match, so for the same event an earlier addition wins over a later one.
        /// </summary>
        public List<Transition> Transitions { get; } = new List<Transition>();

        public State(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public State AddEntryAction(Action<object> action)
        {
            EntryActions.Add(action);
            return this;
        }

        public State AddExitAction(Action<object> action)
        {
            ExitActions.Add(action);
            return this;
        }

        public State AddTransition(string @event, string destinationState)
        {
            return AddTransition(@event, _nullCondition, _nullConditionModifier, _nullInstruction, destinationState);
        }

        /// <summary>
        /// This overload takes neither an instruction nor a destination, so a match does nothing
        /// except make StateMachine.ProcessEvent return true and stop later transitions for that
        /// event from firing.
        /// </summary>
        public State AddTransition(string @event, Func<object, bool> condition)
        {
            return AddTransition(@event, condition, _nullConditionModifier, _nullInstruction, _nullDestinationState);
        }

        public State AddTransition(string @event, Func<object, bool> condition, string destinationState)
        {
            return AddTransition(@event, condition, _nullConditionModifier, _nullInstruction, destinationState);
        }

        public State AddTransition(string @event, Func<object, bool> condition, Func<bool, bool> conditionModifier, string destinationState)
        {
            return AddTransition(@event, condition, conditionModifier, _nullInstruction, destinationState);
        }

        public State AddTransition(string @event, Action<object> instruction, string destinationState)
        {
            return AddTransition(@event, _nullCondition, _nullConditionModifier, instruction, destinationState);
        }

        public State AddTransition(string @event, Action<object> instruction)
        {
            return AddTransition(@event, _nullCondition, _nullConditionModifier, instruction, _nullDestinationState);
        }

        public State AddTransition(string @event, Func<object, bool> condition, Action<object> instruction)
        {
            return AddTransition(@event, condition, _nullConditionModifier, instruction, _nullDestinationState);
        }

        public State AddTransition(string @event, Func<object, bool> condition, Func<bool, bool> conditionModifier, Action<object> instruction, string destinationState)
        {
            // The modifier post-processes the condition's result; with x => !x, a condition that
            // returns true becomes false and the transition is skipped. The wrapper is built here,
            // but both delegates run only when the machine evaluates it.
            Func<object, bool> modifiedCondition = obj => conditionModifier(condition(obj));

            Transitions.Add(new Transition(@event, modifiedCondition, instruction, destinationState));
            return this;
        }

        private static readonly Func<object, bool>   _nullCondition          = x => true;
        private static readonly Func<bool, bool>     _nullConditionModifier  = x => x;
        private static readonly Action<object>       _nullInstruction        = x => { };
        private static readonly string               _nullDestinationState   = null;

        public override string ToString() => Name;
    }
}
