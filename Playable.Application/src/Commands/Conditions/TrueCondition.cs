/*
 * Condition that is always satisfied; its change event is never raised.
 */
using System;

namespace Playable.Application.Commands.Conditions
{
  public class TrueCondition : ICondition
  {
    public event EventHandler<EventArgs> IsSatisfiedChanged;

    public bool IsSatisfied => true;

    public static TrueCondition Instance = new TrueCondition();
  }
}
