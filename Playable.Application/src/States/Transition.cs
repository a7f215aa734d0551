/*
 * Holds one immutable transition: the event name it answers, a condition on the event data, an
 * instruction to run and an optional destination state name. The shorter constructors supply an
 * always-true condition, a no-op instruction or both; State builds its transitions through the
 * four-argument constructor.
 */
using System;

namespace Playable.Application.States
{
    public class Transition
    {
        public string           Event           { get; }
        public Func<object, bool> Condition     { get; }
        public Action<object>   Instruction     { get; }
        public string           DestinationState { get; }

        public Transition(string @event, Func<object, bool> condition, Action<object> instruction, string destinationState)
        {
            Event               = @event;
            Condition           = condition;
            Instruction         = instruction;
            DestinationState    = destinationState;
        }

        public Transition(string @event, Func<object, bool> condition, string destinationState) : this(@event, condition, state => { }, destinationState)
        {
        }

        public Transition(string @event, Action<object> instruction, string destinationState) : this(@event, state => true, instruction, destinationState)
        {
        }

        public Transition(string @event, string destinationState) : this(@event, state => true, state => { }, destinationState)
        {
        }

        /// <summary>
        /// The delegates do not override ToString, so Condition and Instruction print as their
        /// delegate type names.
        /// </summary>
        public override string ToString() => $"{GetType()}, Event = {Event}, Condition = {Condition}, Instruction = {Instruction}, DestinationState = {DestinationState}";
    }
}
