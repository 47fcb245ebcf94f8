/*
 * Gathers identifiers into two lists kept in step: the Identifier objects and their Value strings.
 * Both are handed out only as read-only views, so Add is the sole way to fill them.
 */
using System.Collections.Generic;

using Microsoft.Data.Schema.ScriptDom.Sql;
using System.Collections.ObjectModel;

namespace SolbeFen
{
  public class CTEUtil : SQLObjectFragment
  {
    private List<Identifier> _ExpressionNames;
    private List<string> _ExpressionNamesAsStrings;

    public CTEUtil()
    {
      _ExpressionNames = new List<Identifier>();
      _ExpressionNamesAsStrings = new List<string>();
    }

    public CTEUtil(int FirstTokenIndex, int LastTokenIndex, int StartOffset, int FragmentLength)
      : base(FirstTokenIndex, LastTokenIndex, StartOffset, FragmentLength)
    {
      _ExpressionNames = new List<Identifier>();
      _ExpressionNamesAsStrings = new List<string>();
    }

    public ReadOnlyCollection<Identifier> ExpressionNames
    {
      get 
      {
        // AsReadOnly wraps the live list, so later Add calls show through a view taken earlier.
        return _ExpressionNames.AsReadOnly();
      }
    } 

    public ReadOnlyCollection<string> ExpressionNamesAsStrings
    {
      get
      {
        return _ExpressionNamesAsStrings.AsReadOnly();
      }
    }
    /// <summary>
    /// Filling both lists in one step keeps position i in ExpressionNames matching position i in
    /// ExpressionNamesAsStrings.
    /// </summary>
    public void Add(Identifier identifier)
    {
      _ExpressionNames.Add(identifier);
      _ExpressionNamesAsStrings.Add(identifier.Value);
    }


  }
}
