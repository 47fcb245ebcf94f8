/*
 * Reports variables in procedures, triggers and functions that are assigned but never read.
 * Analyze runs four visitors over the same script fragment to gather declarations, named-parameter
 * uses, variable references and assignment expressions. It then repeats a counting pass until a
 * pass flags nothing. Each pass counts how often each variable appears and is assigned, and flags
 * declarations where these differ by one. It then removes the flagged variables together with the
 * references their assignments depended on, so a variable that only fed a write-only variable can
 * be flagged on a later pass.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Schema.Extensibility;
using Microsoft.Data.Schema.ScriptDom.Sql;
using Microsoft.Data.Schema.Sql;
using Microsoft.Data.Schema.StaticCodeAnalysis;
using Microsoft.Data.Schema.Sql.SchemaModel;

namespace Neznayka
{
    /// <summary>
    /// This rule checks procedures, trigger, function definition for variables that are assigned but never read.
    /// </summary>
    [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]
    [DataRule("Neznayka", "DM0003", "Neznayka.NeznaykaResource", "AvoidWriteOnlyVariables_RuleName",
    "CategoryVariableUsage", DescriptionResourceId = "AvoidWriteOnlyVariables_ProblemDescription")]
    #region [= Supported element types =]
    [SupportedElementType(typeof(ISqlProcedure))]
    [SupportedElementType(typeof(ISqlTrigger))]
    [SupportedElementType(typeof(ISqlFunction))]
    [SupportedElementType(typeof(ISqlMultiStatementTableValuedFunction))]
    [SupportedElementType(typeof(ISqlTableValuedFunction))]
    #endregion
    public class AvoidWriteOnlyVariablesRule : StaticCodeAnalysisRule
    {
        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting, DataRuleExecutionContext context)
        {
            List<DataRuleProblem> problems;
            SqlSchemaModel sqlSchemaModel;
            ISqlModelElement sqlElement;
            TSqlFragment sqlFragment;
            // RuleSetup also sets SqlComparer.Comparer, which the dictionaries below use for name
            // matching, so it must run before they are built.
            ELNENORRuleSetup.RuleSetup(context, out problems, out sqlSchemaModel, out sqlElement, out sqlFragment);
            VariableDeclarationVisitor varvisitor = new VariableDeclarationVisitor();
            sqlFragment.Accept(varvisitor);
            List<Literal> varDeclarations = varvisitor.VariableDeclarations;
            NamedParameterUsageVisitor namedvisitor = new NamedParameterUsageVisitor();
            sqlFragment.Accept(namedvisitor);

            IEnumerable<Literal> namedParams = namedvisitor.NamedParameters;
            VariableUsageVisitor usageVisitor = new VariableUsageVisitor();
            sqlFragment.Accept(usageVisitor);
            IEnumerable<Literal> varRefs = usageVisitor.VariableReferences;
            UpdatedVariableVisitor updatedVisitor = new UpdatedVariableVisitor();
            sqlFragment.Accept(updatedVisitor);
            List<SQLExpressionDependency> setVars = updatedVisitor.SetVariables;
            // References that are also reported as named parameters are dropped so they do not
            // count as uses; Except also returns each remaining element once, as judged by
            // SqlLiteralComparer.
            List<Literal> refs = varRefs.Except(namedParams, new SqlLiteralComparer()).ToList();
            Dictionary<string, Literal> decls = new Dictionary<string, Literal>(SqlComparer.Comparer);
            Dictionary<string, int> occurrences = new Dictionary<string, int>(SqlComparer.Comparer);
            Dictionary<string, int> assignments = new Dictionary<string, int>(SqlComparer.Comparer);
            foreach (Literal cv in varDeclarations)
            {
                // Dictionary.Add throws if two declarations have names the comparer treats as
                // equal.
                decls.Add(cv.Value, cv);
            }
            bool stable = false;
            while (!stable)
            {
                // occurrences counts every appearance of a variable, whether it is being read or
                // being assigned.
                foreach (Literal vr in refs)
                {
                    if (!occurrences.ContainsKey(vr.Value))
                    {
                        occurrences.Add(vr.Value, 1);
                    }
                    else
                    {
                        ++occurrences[vr.Value];
                    }
                }
                foreach (SQLExpressionDependency sd in setVars)
                {
                    Literal targetVariable = sd.Variable;
                    // value is minus the number of times the target appears in its own right-hand
                    // side, so for SET @a = @a + 1 one is taken off @a's count and a
                    // self-increment alone is not treated as a read.
                    int value = 0;
                    List<Literal> targetDependency = new List<Literal>(sd.Dependencies);
                    value -= targetDependency.FindAll(delegate(Literal e) { return SqlComparer.CompareEqual(e.Value, targetVariable.Value); }).Count;
                    if (!assignments.ContainsKey(targetVariable.Value))
                    {
                        assignments.Add(targetVariable.Value, 1);
                    }
                    else
                    {
                        ++assignments[targetVariable.Value];
                    }
                    // A target with no counted occurrence starts at 0 and skips the adjustment, so
                    // its difference from assignments is negative and it is not flagged on this
                    // pass.
                    if (!occurrences.ContainsKey(targetVariable.Value))
                    {
                        occurrences.Add(targetVariable.Value, 0);
                    }
                    else
                    {
                        occurrences[targetVariable.Value] += value;
                    }
                }
                // Flagged names are collected first and removed afterwards, because decls cannot
                // be changed while its keys are being enumerated.
                List<string> deleted = new List<string>();
                foreach (string key in decls.Keys)
                {
                    string curDecl = key;
                    // A variable is flagged when its occurrences exceed its assignments by exactly
                    // one, as when only the declaration sits beyond the assignments. Example:
                    // declared, assigned twice, never read gives occurrences 3 and assignments 2,
                    // so 3 - 2 = 1.
                    if (occurrences.ContainsKey(curDecl) && assignments.ContainsKey(curDecl) && occurrences[curDecl] - assignments[curDecl] == 1)
                    {
                        DataRuleProblem problem = new DataRuleProblem(this, string.Format(CultureInfo.CurrentCulture, RuleProperties.Description, SqlRuleUtils.GetElementName(sqlSchemaModel, sqlElement)), sqlElement);
                        SqlRuleUtils.UpdateProblemPosition(problem, decls[curDecl].StartOffset, decls[curDecl].FragmentLength);
                        problems.Add(problem);
                        deleted.Add(curDecl);
                    }
                }
                foreach (string deletedKey in deleted)
                {
                    // For every assignment to the flagged variable, each reference matching one of
                    // its dependencies is removed, so variables read only to compute it lose those
                    // occurrences before the next pass.
                    setVars.FindAll(delegate(SQLExpressionDependency e) { return SqlComparer.CompareEqual(e.Variable.Value, deletedKey);}).ForEach(delegate(SQLExpressionDependency e){e.Dependencies.ToList().ForEach(delegate(Literal d) { refs.RemoveAll(delegate(Literal vr) { return SqlComparisonUtils.Equals(vr, d); }); }); });
                    refs.RemoveAll(delegate(Literal e) { return SqlComparer.CompareEqual(e.Value, deletedKey); });
                    setVars.RemoveAll(delegate(SQLExpressionDependency e) { return SqlComparer.CompareEqual(e.Variable.Value, deletedKey);});
                    decls.Remove(deletedKey);
                    occurrences.Remove(deletedKey);
                    assignments.Remove(deletedKey);
                }
                // Surviving counts are reset to 1 each, so the next pass adds the same base to
                // both and only the new counts decide the difference, e.g. 1+3 occurrences against
                // 1+2 assignments still gives 1.
                foreach (string opKey in decls.Keys)
                {
                    string curDecl = opKey;
                    if (occurrences.ContainsKey(curDecl))
                    {
                        occurrences[curDecl] = 1;
                    }
                    if (assignments.ContainsKey(curDecl))
                    {
                        assignments[curDecl] = 1;
                    }
                }
                // Every pass that continues removes at least one declaration, so the loop runs at
                // most one more time than there are declarations.
                if (deleted.Count == 0)
                {
                    stable = true;
                }
            }
            return problems;
        }
    }
}
