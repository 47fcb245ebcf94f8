using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using Microsoft.Data.Schema.StaticCodeAnalysis;
using Microsoft.Data.Schema.SchemaModel;
using Microsoft.Data.Schema.Extensibility;
using Microsoft.Data.Schema.Sql;
using Microsoft.Data.Schema.ScriptDom.Sql;
using Microsoft.Data.Schema.Sql.SchemaModel;
using System.Linq;

namespace SolbeFen
{
  /// <summary>
  /// This class is example using TSql script model, testing table variable
  /// declaration but not used in the procedure
  /// </summary>
  [SupportedElementType(typeof(ISqlFunction))]
  [SupportedElementType(typeof(ISqlTableValuedFunction))]
  [SupportedElementType(typeof(ISqlMultiStatementTableValuedFunction))]
  [SupportedElementType(typeof(ISqlProcedure))]
  [SupportedElementType(typeof(ISqlTrigger))]
  [DataRule("ELNENOR", "ELNENOR004", "ELNENOR.SolbeFenResource", "AvoidUnusedTableVariable_RuleName", "CategoryVariableNaming", DescriptionResourceId = "AvoidUnusedTableVariable_ProblemDescription")]
  [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]
  public class AvoidUnusedTableVariableRule : StaticCodeAnalysisRule
  {
    /// <summary>
    /// The main function of data rule, invoked by data quality tool
    /// </summary>
    public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting,DataRuleExecutionContext context)
    {
      // Settings must be loaded before the rule reads them; the comparer is set next because the
      // dictionaries below are built with it.
      ELNENORSettings.LoadSettings();

      // Set SQL string comparer for dictionaries etc
      // This will allow to make this Data Quality source code compatible with versions of SQL before and after Kaitami
      // To change the approach, change this code only
      SqlComparer.Comparer = context.SchemaModel.Comparer;

      IList<DataRuleProblem> problemCollection = new List<DataRuleProblem>();

      IModelElement contextElem = context.ModelElement;

      SqlSchemaModel sqlModel = contextElem.Model as SqlSchemaModel;
      Debug.Assert(sqlModel != null, "SqlSchemaModel is expected");

      ISqlModelElement sqlModelElem = contextElem as ISqlModelElement;
      Debug.Assert(sqlModelElem != null, "ISqlModelElement is expected");

      TSqlFragment scriptFragment = context.ScriptFragment as TSqlFragment;
      Debug.Assert(scriptFragment != null, "TSqlFragment is expected");

      // visits the procedure to search for the variable declarations
      TableVariableDeclarationVisitor declVisitor = new TableVariableDeclarationVisitor();
      scriptFragment.Accept(declVisitor);
      List<Literal> varDeclarations = declVisitor.TableVariableDeclarations;

      // visit the procedure to search for the variable being
      // used as the procedure named parameter.  Named parameters
      // don't "use" a parameter, so we want to exclude the variable
      //
      // eg   exec dbo.procName @tableParam1 = @TableVar
      NamedParameterUsageVisitor procParameterVisitor = new NamedParameterUsageVisitor();
      scriptFragment.Accept(procParameterVisitor);
      IEnumerable<Literal> namedParameters = procParameterVisitor.NamedParameters;
      
      // visit the procedure to find the variables being used
      VariableUsageVisitor varUsageVisitor = new VariableUsageVisitor();
      scriptFragment.Accept(varUsageVisitor);
      List<Literal> usedVariables = varUsageVisitor.VariableReferences;
      // remove the named "parameter" values from the list of used values
      List<Literal> referencedVariablesList = usedVariables.Except(namedParameters, new SqlLiteralComparer()).ToList();

      // Create a dictionary of declared variable names mapped to their
      // declaration tokens
      Dictionary<string, Literal> varNameMap = new Dictionary<string, Literal>(SqlComparer.Comparer);
      // Keyed with the same SQL comparer as varNameMap so that lookups by declared name match
      // references that differ only as the comparer allows.
      Dictionary<string, int> referenceCounts = new Dictionary<string, int>(SqlComparer.Comparer);

      foreach (Literal literal in varDeclarations)
      {
        // Dictionary.Add throws on a repeated key, so two declarations whose names are equal under
        // the SQL comparer make the whole analysis throw.
        varNameMap.Add(literal.Value, literal);
      }

      foreach (Literal literal in referencedVariablesList)
      {
        if (!referenceCounts.ContainsKey(literal.Value))
        {
          referenceCounts.Add(literal.Value, 1);
        }
        else
        {
          // SqlLiteralComparer tells literals apart by their token range, so the Except above
          // drops only the named arguments and each later use of a name counts again.
          referenceCounts[literal.Value]++;
        }
      }

      foreach (string varName in varNameMap.Keys)
      {
        if (referenceCounts.ContainsKey(varName))
        {
          // one reference is just the declaration usage, two references
          // means that the declared variable is actually used, so if
          // we've seen one then put a problem down
          if (referenceCounts[varName] == 1)
          {
            DataRuleProblem problem = new DataRuleProblem(this, String.Format(CultureInfo.CurrentCulture, this.RuleProperties.Description, SqlRuleUtils.GetElementName(sqlModel, sqlModelElem)), sqlModelElem);

            // The problem is placed on the declaring literal, so it points at the DECLARE rather
            // than the element as a whole.
            SqlRuleUtils.UpdateProblemPosition(problem, varNameMap[varName].StartOffset, varNameMap[varName].FragmentLength);
            problemCollection.Add(problem);
          }
        }
        // ok - the variable is declared but never used
        else
        {
          DataRuleProblem problem = new DataRuleProblem(this, String.Format(CultureInfo.CurrentCulture, this.RuleProperties.Description, SqlRuleUtils.GetElementName(sqlModel, sqlModelElem)), sqlModelElem);
          
          SqlRuleUtils.UpdateProblemPosition(problem, varNameMap[varName].StartOffset, varNameMap[varName].FragmentLength);
          problemCollection.Add(problem);
        }
      }

      // return list of problems, if one exists
      return problemCollection;
    }
  }
}
