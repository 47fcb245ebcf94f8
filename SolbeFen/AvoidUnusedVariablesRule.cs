/*
 * Reports local variables in functions, procedures and triggers whose reference count is zero or
 * one. Analyze gathers declared names with VariableDeclarationVisitor and gathers every variable
 * reference. It removes named-argument literals from those references, then counts the rest per
 * name with the model's comparer. Each declared name that has no count, or a count of exactly one,
 * becomes a problem placed on its declaration. SqlComparer.Comparer is set first because both
 * dictionaries are built with it.
 */
namespace SolbeFen
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using Microsoft.Data.Schema;
    using Microsoft.Data.Schema.Extensibility;
    using Microsoft.Data.Schema.ScriptDom.Sql;
    using Microsoft.Data.Schema.SchemaModel;
    using Microsoft.Data.Schema.Sql.SchemaModel;
    using Microsoft.Data.Schema.StaticCodeAnalysis;

    /// <summary>
    /// Rule to find unused variables.
    /// </summary>
    [DatabaseSchemaProviderCompatibility(typeof(Microsoft.Data.Schema.Sql.SqlDatabaseSchemaProvider))]
    [DataRule("ELNENOR", "ELNENOR001", "ELNENOR.SolbeFenResource", "AvoidUnusedVariables_RuleName", "CategoryVariableNaming", DescriptionResourceId = "AvoidUnusedVariables_ProblemDescription")]
    [SupportedElementType(typeof(ISqlFunction))]
    [SupportedElementType(typeof(ISqlProcedure))]
    [SupportedElementType(typeof(ISqlTableValuedFunction))]
    [SupportedElementType(typeof(ISqlMultiStatementTableValuedFunction))]
    [SupportedElementType(typeof(ISqlTrigger))]
    public class AvoidUnusedVariablesRule : StaticCodeAnalysisRule
    {
        /// <summary>
        /// Analyze the element and return a list of the problems found.
        /// </summary>
        /// <param name="ruleSetting">Setting of the rule.</param>
        /// <param name="context">Context for the rule to execute.</param>
        /// <returns>Problems found during the execution of the rule.</returns>
        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting, DataRuleExecutionContext context)
        {
            // SqlComparer.Comparer is static and both rules assign it, so it is reset from this
            // element's model on each call before the dictionaries read it.
            ELNENORSettings.LoadSettings();
            SqlComparer.Comparer = context.SchemaModel.Comparer;
            
            List<DataRuleProblem> ruleProblems = new List<DataRuleProblem>();
            IModelElement modelElement = context.ModelElement;
            SqlSchemaModel sqlModel = modelElement.Model as SqlSchemaModel;
            Debug.Assert(sqlModel != null, "SqlSchemaModel is expected");
            ISqlModelElement sqlModelElement = modelElement as ISqlModelElement;
            Debug.Assert(sqlModelElement != null, "ISqlModelElement is expected");
            TSqlFragment fragment = context.ScriptFragment as TSqlFragment;
            Debug.Assert(fragment != null, "TSqlFragment is expected");
            VariableDeclarationVisitor declarationVisitor = new VariableDeclarationVisitor();
            fragment.Accept(declarationVisitor);
            // Holds one Literal per DECLARE element, in the order the visitor reaches them.
            List<Literal> varDeclarations = declarationVisitor.VariableDeclarations;
            
            NamedParameterUsageVisitor visitorForNamed = new NamedParameterUsageVisitor();
            fragment.Accept(visitorForNamed);
            IEnumerable<Literal> namedParams = visitorForNamed.NamedParameters;

            VariableUsageVisitor visitor = new VariableUsageVisitor();
            fragment.Accept(visitor);
            List<Literal> varPointers = visitor.VariableReferences;

            //remove named pointers of params
            List<Literal> varCalls = varPointers.Except(namedParams, new SqlLiteralComparer()).ToList();
            
            // Add in the loop below throws ArgumentException if two declarations map to one key
            // under the comparer.
            Dictionary<string, Literal> varList = new Dictionary<string, Literal>(SqlComparer.Comparer);
            Dictionary<string, int> varReferences = new Dictionary<string, int>(SqlComparer.Comparer);

            foreach (Literal id in varDeclarations)
            {
                varList.Add(id.Value, id);
            }

            // Counts are built the same way as in the parameter rule: a name seen three times maps
            // to 3.
            foreach (Literal id in varCalls)
            {
                if (!varReferences.ContainsKey(id.Value))
                {
                    varReferences.Add(id.Value, 1);
                }
                else
                {
                    varReferences[id.Value] = varReferences[id.Value] + 1;
                }
            }            

            // For example, with declarations x, y and z and counts {x: 1, y: 3}, x is reported for
            // its count of 1 and z for having no entry, while y is not reported.
            foreach (string var in varList.Keys)
            {
                if (varReferences.ContainsKey(var))
                {
                    // A count of exactly one is reported just like a missing entry. Two or more
                    // references pass the check.
                    if (varReferences[var] == 1)//number of times reference exists
                    {                        
                        DataRuleProblem ruleProblem = new DataRuleProblem(
                            this,
                            string.Format(
                                CultureInfo.CurrentCulture,
                                this.RuleProperties.Description,
                                SqlRuleUtils.GetElementName(sqlModel, sqlModelElement)),
                            sqlModelElement);
                        // The problem is placed on the declared variable name's span.
                        SqlRuleUtils.UpdateProblemPosition(
                            ruleProblem, varList[var].StartOffset,
                            varList[var].FragmentLength);
                        ruleProblems.Add(ruleProblem);
                    }
                }
                else
                {
                    // The declared name does not appear among the remaining references at all.
                    DataRuleProblem ruleProblem = new DataRuleProblem(
                        this,
                        string.Format(
                            CultureInfo.CurrentCulture,
                            this.RuleProperties.Description,
                            SqlRuleUtils.GetElementName(sqlModel, sqlModelElement)),
                        sqlModelElement);
                    SqlRuleUtils.UpdateProblemPosition(
                        ruleProblem, varList[var].StartOffset,
                        varList[var].FragmentLength);
                    ruleProblems.Add(ruleProblem);
                }
            }

            return ruleProblems;
        }
        
    }

}
