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

namespace SolbeFen
{
  /// <summary>
  /// This class is example using TSql script model, and testing variable name strings having little difference
  /// </summary>
  [SupportedElementType(typeof(ISqlProcedure))]
  [SupportedElementType(typeof(ISqlTableValuedFunction))]
  [SupportedElementType(typeof(ISqlMultiStatementTableValuedFunction))]
  [SupportedElementType(typeof(ISqlFunction))]
  [SupportedElementType(typeof(ISqlTrigger))]
  [DataRule("ELNENOR", "ELNENOR008", "ELNENOR.SolbeFenResource", "VariableNameProximity_RuleName", "CategoryVariableNaming", DescriptionResourceId = "VariableNameProximity_ProblemDescription")]
  [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]
  public class VariableNameProximityRule : StaticCodeAnalysisRule
  {
    /// <summary>
    /// The main function of data rule, invoked by data quality tool
    /// </summary>
    public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting,
                                                   DataRuleExecutionContext context)
    {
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

      VariableDeclarationVisitor declVisitor = new VariableDeclarationVisitor();
      scriptFragment.Accept(declVisitor);
      List<Literal> varDeclarations = declVisitor.VariableDeclarations;
      
      foreach (Literal var in varDeclarations)
      {
        string varName = var.Value;
        // ToLower uses the current culture, so matching here ignores case by that culture rather
        // than by the model's SQL comparer.
        string lc_varName = varName.ToLower();
        // require an exemplar search, must remove literals which match themselves with
        // a matching case
        List<Literal> matchingLiterals = varDeclarations.FindAll
        (
          delegate(Literal item)
          {
            return item.Value.ToLower() == lc_varName;
          }
      );
        // same declaration found more than once -> add problem
        if (matchingLiterals.Count > 1)
        {
          DataRuleProblem problem = new DataRuleProblem(this, String.Format(CultureInfo.CurrentCulture, this.RuleProperties.Description, SqlRuleUtils.GetElementName(sqlModel, sqlModelElem)), sqlModelElem);
          // get indicies of literal's first and last characters, we dont have line number as top level ast is the procedure
          SqlRuleUtils.UpdateProblemPosition(problem, var.StartOffset, var.FragmentLength);
          problemCollection.Add(problem);
        }
        // only names of at least the minimum length are checked for similarity
        else if (varName.Length >= ELNENORSettings.MinimumVariableNameLength)
        {
          // find all the literals that are similar
          List<Literal> closeVariablesList = varDeclarations.FindAll
                                              (
                                                item => LevenshteinDistance.Compute(lc_varName, item.Value.ToLower()) <= 1
                                              );

          // if search found any similar variables, place problems
          if (closeVariablesList.Count > 1)
          {
            DataRuleProblem problem = new DataRuleProblem(this, String.Format(CultureInfo.CurrentCulture, this.RuleProperties.Description, SqlRuleUtils.GetElementName(sqlModel, sqlModelElem)), sqlModelElem);
            SqlRuleUtils.UpdateProblemPosition(problem, var.StartOffset, var.FragmentLength);
            problemCollection.Add(problem);
          }
          // otherwise don't bother, they are the same case or different enough
          else
          {

          }
        }
      }
      
      // return list of problems, if one exists
      return problemCollection;
    }
  }
}
