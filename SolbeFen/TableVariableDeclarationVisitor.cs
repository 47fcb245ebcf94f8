/*
 * Walks a script and records the name literal of each table-variable declaration body, in visit
 * order, for the caller to match against later uses.
 */
using System.Collections.Generic;

using Microsoft.Data.Schema.ScriptDom.Sql;

namespace SolbeFen
{
  class TableVariableDeclarationVisitor : TSqlConcreteFragmentVisitor
  {
    private List<Literal> _targets;

    public TableVariableDeclarationVisitor()
    {
      _targets = new List<Literal>();
    }

    public List<Literal> TableVariableDeclarations
    {
      get
      {
        return _targets;
      }
    }

    public override void ExplicitVisit(DeclareTableBody node)
    {
      // Bodies without a name add nothing.
      if (null != node.VariableName)
      {
        _targets.Add(node.VariableName);
      }
    }
  }
}
