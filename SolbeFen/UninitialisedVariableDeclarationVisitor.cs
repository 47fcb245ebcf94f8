/*
 * Walks a script and records the name literal of each variable declaration element that has no
 * initial value.
 */
using System.Collections.Generic;

using Microsoft.Data.Schema.ScriptDom.Sql;

namespace SolbeFen
{
  class UninitialisedVariableDeclarationVisitor : TSqlConcreteFragmentVisitor
  {
    private List<Literal> _variableDeclarations;
        
    public UninitialisedVariableDeclarationVisitor()
    {
      _variableDeclarations = new List<Literal>();
    }
    
    public List<Literal> VariableDeclarations
    {
      get
      {
        return _variableDeclarations;
      }
    }
    
    public override void ExplicitVisit(DeclareVariableElement node)
    {
      // For example, DECLARE @x INT is recorded, but DECLARE @x INT = 0 is not.
      if (null == node.InitialValue)
      {
        _variableDeclarations.Add(node.VariableName);
      }
    }
  }
}
