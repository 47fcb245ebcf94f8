/*
 * Walks a script and records the Variable literal of every EXECUTE parameter whose literal is of
 * variable type, so the caller can subtract these names from plain variable uses.
 */
using System.Collections.Generic;

using Microsoft.Data.Schema.ScriptDom.Sql;

namespace SolbeFen
{
  class NamedParameterUsageVisitor : TSqlConcreteFragmentVisitor
  {
    private List<Literal> _targets = null;

    public NamedParameterUsageVisitor()
    {
      _targets = new List<Literal>();
    }

    public List<Literal> NamedParameters
    {
      get
      {
        return _targets;
      }
    }
    
    /// <summary>
    /// process execute parameters for named parameter usage
    /// </summary>
    /// <param name="node"></param>
    public override void ExplicitVisit(ExecuteParameter node)
    {
      Literal value = node.Variable;
      // A parameter with no Variable literal adds nothing.
      if (value == null)
      {
        return;
      }
      if (value.LiteralType == LiteralType.Variable)
      {
        _targets.Add(value);
      }
    }
  }
}
