/*
 * Flags constraints declared without a name in tables, procedures, functions, triggers and views,
 * leaving out those that only exist temporarily. Two visitors walk the same parsed fragment. The
 * first gathers unnamed constraints. The second gathers exempt regions: table variable
 * declarations, statements on temporary tables, and table return types of functions. A constraint
 * is dropped when any exempt region contains it, checked by SqlComparisonUtils.Contains. Each
 * remaining constraint yields one problem positioned on the constraint itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.Data.Schema;
using Microsoft.Data.Schema.StaticCodeAnalysis;
using Microsoft.Data.Schema.Extensibility;

using Microsoft.Data.Schema.ScriptDom;
using Microsoft.Data.Schema.ScriptDom.Sql;

using Microsoft.Data.Schema.SchemaModel;
using Microsoft.Data.Schema.Sql;
using Microsoft.Data.Schema.Sql.SchemaModel;


namespace Neznayka
{
    /// <summary>
    /// Reports every constraint declared without a name, except those inside temporary tables, table
    /// variables and table-returning function definitions.
    /// </summary>
    [SupportedElementType(typeof(ISqlTable))]
    [SupportedElementType(typeof(ISqlProcedure))]
    [SupportedElementType(typeof(ISqlFunction))]
    [SupportedElementType(typeof(ISqlTrigger))]
    [SupportedElementType(typeof(ISqlView))]
    [DataRule("Neznayka","DM0022","Neznayka.NeznaykaResource", "EnforceNamedConstraint_RuleName", "CategoryDatabaseStructures",
    DescriptionResourceId = "EnforceNamedConstraint_ProblemDescription")]
    [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]

    public class EnforceNamedConstraintRule : StaticCodeAnalysisRule
    {

        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting,DataRuleExecutionContext context)
        {
            List<DataRuleProblem> problems;
            SqlSchemaModel model;
            ISqlModelElement modelElement;
            TSqlFragment fragment;
            //Disptach
           
            ELNENORRuleSetup.RuleSetup(context,out problems,out model,out modelElement,out fragment);

            EnforceNamedConstraintVisitor visitor = new EnforceNamedConstraintVisitor();
            fragment.Accept(visitor);
            // First pass collects the constraints declared without a name.
            List<Constraint> constraints = visitor.Constraints;
            // Second, independent pass over the same fragment; each visitor keeps its own list, so
            // the two passes do not affect each other.
            EnforceNamedConstraintDeclareTableVisitor declareTableVisitor = new EnforceNamedConstraintDeclareTableVisitor();                
            fragment.Accept(declareTableVisitor);
            
            List<TSqlFragment> tableDeclarations = declareTableVisitor.Objects;
            
            // Keeps a constraint only if no exempt fragment contains it. For example, a PRIMARY
            // KEY inside DECLARE @t TABLE (...) lies within that DeclareTableStatement and is
            // dropped. When there are no exempt fragments, Any is false and every constraint is
            // kept.
            List<Constraint> listOfconstraintDec = (from cons in constraints where !(tableDeclarations.Any(dec => SqlComparisonUtils.Contains(dec,cons))) select cons).ToList();
      
            // Each problem spans the constraint's own fragment rather than the whole object, so
            // several problems can point into one table or procedure.
            foreach (TSqlFragment curDeclStatement in listOfconstraintDec){

                DataRuleProblem problem = new DataRuleProblem(
                    this,
                    string.Format(
                        CultureInfo.CurrentCulture,
                        RuleProperties.Description,
                        SqlRuleUtils.GetElementName(model, modelElement)),
                    modelElement);

                SqlRuleUtils.UpdateProblemPosition(problem, curDeclStatement.StartOffset, curDeclStatement.FragmentLength);

                problems.Add(problem);

            }
        

            return problems;
        
        }

    }
 
    /// <summary>
    /// Collects the fragments whose nested constraints are exempt, so that containment can be
    /// tested against them later.
    /// </summary>
    internal class EnforceNamedConstraintDeclareTableVisitor : Microsoft.Data.Schema.ScriptDom.Sql.TSqlConcreteFragmentVisitor
    {
        /// <summary>
        /// The whole DECLARE statement is recorded, and its span covers every constraint declared
        /// inside it.
        /// </summary>
        public override void ExplicitVisit(DeclareTableStatement node)
        {
            _objects.Add(node);
        }
        public override void ExplicitVisit(CreateTableStatement node)
        {
            // StartsWith("#") matches both #local and ##global temporary tables. Statements on
            // permanent tables are neither recorded nor descended into, because base is not
            // called.
            if (node.SchemaObjectName.BaseIdentifier.Value.StartsWith("#"))
            {
                _objects.Add(node);
            }
        }
        public override void ExplicitVisit(AlterTableAddTableElementStatement node)
        {
            if (node.SchemaObjectName.BaseIdentifier.Value.StartsWith("#"))
            {
                _objects.Add(node);
            }
        }
        public override void ExplicitVisit(AlterTableConstraintModificationStatement node)
        {
            if (node.SchemaObjectName.BaseIdentifier.Value.StartsWith("#"))
            {
                _objects.Add(node);
            }
        }
        public override void ExplicitVisit(CreateFunctionStatement node)
        {
            // A function without a return type is not recorded, but its body is still walked
            // below.
            if (node.ReturnType!=null)
            {
                // Only the return type is added; the body is still visited below, so its table
                // variables are exempt too.
                if (node.ReturnType is TableValuedFunctionReturnType || node.ReturnType is SelectFunctionReturnType)
                    _objects.Add(node.ReturnType);
            }
            // Without this call, table variables declared in the function body would not be
            // reached.
            base.ExplicitVisit(node);
        }
        /// <summary>
        /// Mirrors the CREATE FUNCTION handling so that altered functions get the same exemptions.
        /// </summary>
        public override void ExplicitVisit(AlterFunctionStatement node)
        {
            if (node.ReturnType!=null)
            {
                if (node.ReturnType is TableValuedFunctionReturnType || node.ReturnType is SelectFunctionReturnType)
                    _objects.Add(node.ReturnType);
            }
            base.ExplicitVisit(node);
        }

        /// <summary>
        /// The list is created once per instance, so repeated Accept calls add to the same list.
        /// </summary>
        public EnforceNamedConstraintDeclareTableVisitor()
        {
            _objects = new List<TSqlFragment>();
        }

        /// <summary>
        /// Enforce Named Constraint rule all objects.
        /// </summary>
        public List<TSqlFragment> Objects
        {
            get { return _objects; }
        }
        
        private List<TSqlFragment> _objects;
    }
    
}
