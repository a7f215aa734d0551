/*
 * Condition that is never satisfied; its change event is never raised.
 */
using System;

namespace Playable.Application.Commands.Conditions
{
  public class FalseCondition : ICondition
  {
    public event EventHandler<EventArgs> IsSatisfiedChanged;

    public bool IsSatisfied => false;

    public static FalseCondition Instance = new FalseCondition();
  }
}
