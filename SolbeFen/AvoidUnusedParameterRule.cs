/*
 * Reports parameters of functions and procedures that the body does not reference. Analyze runs
 * several visitors over the element's script fragment. One gathers declared parameters, one
 * gathers wrapper bodies whose parameters are left out, one gathers named-argument literals, and
 * one gathers every variable reference. Named-argument literals are taken out of the references,
 * the rest are counted by name, and each parameter with no entry in the counts becomes a problem
 * placed on its identifier. SqlComparer.Comparer is assigned first because both dictionaries take
 * it for matching names.
 */
namespace SolbeFen
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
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
    /// Rule to find unused parameters.
    /// </summary>
    [DatabaseSchemaProviderCompatibility(typeof(Microsoft.Data.Schema.Sql.SqlDatabaseSchemaProvider))]
    [DataRule("ELNENOR", "ELNENOR005", "ELNENOR.SolbeFenResource", "AvoidUnusedParameter_RuleName", "CategoryVariableNaming", DescriptionResourceId = "AvoidUnusedParameter_ProblemDescription")]
    [SupportedElementType(typeof(ISqlFunction))]
    [SupportedElementType(typeof(ISqlTableValuedFunction))]
    [SupportedElementType(typeof(ISqlProcedure))]
    [SupportedElementType(typeof(ISqlMultiStatementTableValuedFunction))]
    public class AvoidUnusedParameterRule : StaticCodeAnalysisRule
    {
        /// <summary>
        /// Analyze the element and return a list of the problems found.
        /// </summary>
        /// <param name="ruleSetting">Setting of the rule.</param>
        /// <param name="context">Context for the rule to execute.</param>
        /// <returns>Problems found during the execution of the rule.</returns>
        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting, DataRuleExecutionContext context)
        {
            // Settings are loaded on every run before any analysis. The schema model's comparer is
            // then stored in static state, so the name lookups below compare names the way the
            // model does.
            ELNENORSettings.LoadSettings();
            SqlComparer.Comparer = context.SchemaModel.Comparer;

            List<DataRuleProblem> ruleProblems = new List<DataRuleProblem>();
            IModelElement modelElement = context.ModelElement;
            SqlSchemaModel sqlModel = modelElement.Model as SqlSchemaModel;
            // The casts use as, so an element of another kind yields null. Debug.Assert checks
            // this only in debug builds, and a release build continues past these lines with the
            // null.
            Debug.Assert(sqlModel != null, "SqlSchemaModel is expected");
            ISqlModelElement sqlModelElement = modelElement as ISqlModelElement;
            Debug.Assert(sqlModelElement != null, "ISqlModelElement is expected");
            TSqlFragment fragment = context.ScriptFragment as TSqlFragment;
            Debug.Assert(fragment != null, "TSqlFragment is expected");

            //Generate white list
            CLRWrapperVisitor clrWrappersVisitor = new CLRWrapperVisitor();
            // Wrappers are collected before counting, so their parameters can be dropped up front.
            // A parameter for which SqlComparisonUtils.Contains finds a containing wrapper is
            // never reported.
            fragment.Accept(clrWrappersVisitor);
            List<ProcedureStatementBodyBase> clrWrappers = clrWrappersVisitor.CLRWrappers;

            ParameterDeclarationVisitor parameterVisitor = new ParameterDeclarationVisitor();
            // Parameters come only from CREATE and ALTER statements for functions and procedures;
            // see ParameterDeclarationVisitor.
            fragment.Accept(parameterVisitor);

            IEnumerable<ProcedureParameter> paramDeclarations = parameterVisitor.ParameterDeclarations;
            IEnumerable<Identifier> paramsAll = paramDeclarations.Select(t => t.Name);
            // With no wrappers found, Any is false for every parameter and all of them stay in the
            // list.
            List<Identifier> paramToPerform = paramsAll.ToList().FindAll(
                //check param is in control to remove
                pd => !clrWrappers.Any(
                    clr => SqlComparisonUtils.Contains(clr, pd)));

            NamedParameterUsageVisitor visitorForNamed = new NamedParameterUsageVisitor();
            fragment.Accept(visitorForNamed);
            IEnumerable<Literal> namedParams = visitorForNamed.NamedParameters;

            VariableUsageVisitor visitor = new VariableUsageVisitor();
            fragment.Accept(visitor);
            List<Literal> varPointers = visitor.VariableReferences;

            //remove named pointers of params
            List<Literal> varCalls = varPointers.Except(namedParams, new SqlLiteralComparer()).ToList();
            
            // Both dictionaries use the model comparer, so two spellings it treats as equal share
            // one key. Add in the next loop throws ArgumentException if two parameters map to the
            // same key.
            Dictionary<string, Identifier> paramList = new Dictionary<string, Identifier>(SqlComparer.Comparer);
            Dictionary<string, int> varReferences = new Dictionary<string, int>(SqlComparer.Comparer);

            foreach (Identifier id in paramToPerform)
            {
                paramList.Add(id.Value, id);
            }

            // Counts how often each remaining name is referenced; Except drops only the named
            // arguments themselves, as SqlLiteralComparer compares token ranges.
            foreach (Literal id in varCalls)
            {
                // The first sighting stores 1 and each later one adds 1. For example, the
                // references p1, p2, p1 give {p1: 2, p2: 1}.
                if (!varReferences.ContainsKey(id.Value))
                {
                    varReferences.Add(id.Value, 1);
                }
                else
                {
                    varReferences[id.Value] = varReferences[id.Value] + 1;
                }
            }            

            // Each parameter left after the wrapper filter is looked up in the counts. A parameter
            // with no entry did not appear among the references that remain once named arguments
            // are removed.
            foreach (string param in paramList.Keys)
            {
                if (varReferences.ContainsKey(param))
                {
                    if (varReferences[param] == 0)//number of times reference exists 0 means not there
                    {
                        // The message formats the rule description with the element's name, so all
                        // problems from one element share the same text and differ only in
                        // position.
                        DataRuleProblem ruleProblem = new DataRuleProblem(
                            this,
                            string.Format(
                                CultureInfo.CurrentCulture,
                                this.RuleProperties.Description,
                                SqlRuleUtils.GetElementName(sqlModel, sqlModelElement)),
                            sqlModelElement);
                        // The problem is placed on the parameter identifier's span, from its start
                        // offset and fragment length.
                        SqlRuleUtils.UpdateProblemPosition(
                            ruleProblem, paramList[param].StartOffset,
                            paramList[param].FragmentLength);
                        ruleProblems.Add(ruleProblem);
                    }
                }
                else
                {
                    DataRuleProblem ruleProblem = new DataRuleProblem(
                            this,
                            string.Format(
                                CultureInfo.CurrentCulture,
                                this.RuleProperties.Description,
                                SqlRuleUtils.GetElementName(sqlModel, sqlModelElement)),
                            sqlModelElement);
                    SqlRuleUtils.UpdateProblemPosition(
                        ruleProblem, paramList[param].StartOffset,
                        paramList[param].FragmentLength);
                    ruleProblems.Add(ruleProblem);
                }
            }

            return ruleProblems;

        }
    }

    /// <summary>
    /// Collects the parameters of CREATE and ALTER statements for functions and procedures, in
    /// visit order. The overrides do not call AcceptChildren, so nodes nested inside these
    /// statements are not visited through them.
    /// </summary>
    class ParameterDeclarationVisitor : TSqlConcreteFragmentVisitor
    {
        List<ProcedureParameter> _targets = null;
        public ParameterDeclarationVisitor()
        {
            _targets = new List<ProcedureParameter>();
        }
        /// <summary>
        /// Returns a read-only wrapper over the live list. Parameters added by later visits show
        /// through it, but callers cannot add any themselves.
        /// </summary>
        public ReadOnlyCollection<ProcedureParameter> ParameterDeclarations
        {
            get
            {
                return _targets.AsReadOnly();
            }
        }
        public override void ExplicitVisit(CreateFunctionStatement node)
        {
            foreach (ProcedureParameter procedureParameter in node.Parameters)
            {
                _targets.Add(procedureParameter);
            }
        }
        public override void ExplicitVisit(AlterFunctionStatement node)
        {
            foreach (ProcedureParameter procedureParameter in node.Parameters)
            {
                _targets.Add(procedureParameter);
            }
        }
        public override void ExplicitVisit(CreateProcedureStatement node)
        {
            foreach (ProcedureParameter procedureParameter in node.Parameters)
            {
                _targets.Add(procedureParameter);
            }
        }
        public override void ExplicitVisit(AlterProcedureStatement node)
        {
            foreach (ProcedureParameter procedureParameter in node.Parameters)
            {
                _targets.Add(procedureParameter);
            }
        }
    }

    /// <summary>
    /// Collects every DECLARE variable element it reaches, in visit order. The property returns the
    /// list itself rather than a copy.
    /// </summary>
    class VariableDefinitionVisitor : TSqlConcreteFragmentVisitor
    {
        List<DeclareVariableElement> _targets = null;
        public VariableDefinitionVisitor()
        {
            _targets = new List<DeclareVariableElement>();
        }
        public List<DeclareVariableElement> VariableDeclarations
        {
            get
            {
                return _targets;
            }
        }
        public override void ExplicitVisit(DeclareVariableElement node)
        {
            _targets.Add(node);
        }
    }
}
