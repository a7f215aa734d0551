/*
 * A boolean condition that raises IsSatisfiedChanged when its IsSatisfied value changes.
 */
using System;

namespace Playable.Application.Commands.Conditions
{
    public interface ICondition
    {
        event EventHandler<EventArgs> IsSatisfiedChanged;
        bool IsSatisfied { get; }
    }
}
