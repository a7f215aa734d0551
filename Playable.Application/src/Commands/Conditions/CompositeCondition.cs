/*
 * Base for conditions that combine their own test with a set of child conditions: it is satisfied
 * only when the base test and every child pass, and it calls Update whenever a child reports a
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Playable.Application.Commands.Conditions
{
  internal abstract class CompositeCondition : ApplicationCondition
  {
    private readonly HashSet<ICondition> _conditions = new HashSet<ICondition>();

    public CompositeCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
    }

    protected void AddCondition(ICondition condition)
    {
      condition.IsSatisfiedChanged += Condition_IsSatisfiedChanged;
      _conditions.Add(condition);
    }

    private void Condition_IsSatisfiedChanged(object sender, EventArgs e)
    {
      Update();
    }

    /// <summary>
    /// With no children, All is true and only the base test counts.
    /// </summary>
    public override bool IsSatisfied => base.IsSatisfied && _conditions.All(condition => condition.IsSatisfied);
  }
}
