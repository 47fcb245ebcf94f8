/*
 * Reports a table that has no primary key. After the shared setup, the constraints and indexes
 * cache is refreshed from the model. Primary keys are then looked up by the table's schema and
 * name. If none are found, a single problem spanning the whole table fragment is raised.
 */
using System.Collections.Generic;
using System.Globalization;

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
    [SupportedElementType(typeof(ISqlTable))]
    [DataRule("Neznayka","DM0011","Neznayka.NeznaykaResource", "EnforcePrimaryKey_RuleName", "CategoryDatabaseStructures",
    DescriptionResourceId = "EnforcePrimaryKey_ProblemDescription")]
    [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]

    public class EnforcePrimaryKeyRule : StaticCodeAnalysisRule
    {

        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting,DataRuleExecutionContext context)
        {
            List<DataRuleProblem> problems;
            SqlSchemaModel model;
            ISqlModelElement modelElement;
            TSqlFragment fragment;
            //Disptach
           
            ELNENORRuleSetup.RuleSetup(context,out problems,out model,out modelElement,out fragment);
            ELNENORSettings.RefreshConstraintsAndIndexesCache(model);
            // Parts[0] is the schema and Parts[1] the table name; for dbo.Orders these are "dbo"
            // and "Orders".
            string ownerSchemaName = modelElement.Name.Parts[0];
            string ownerObjectName = modelElement.Name.Parts[1];

            List<TSqlFragment> fragmentsWithError = new List<TSqlFragment>();
            List<ISqlPrimaryKeyConstraint> constraints = ModelIndexAndKeysUtils.getPrimaryKeys(ownerSchemaName,ownerObjectName);

            // Only a count of zero flags the table, so each table produces at most one problem.
            if (constraints.Count == 0)
            {
                fragmentsWithError.Add(fragment);
            }

            //Creating a collection of Problems
            foreach (TSqlFragment frag in fragmentsWithError)
            {
                DataRuleProblem problem = new DataRuleProblem(
                    this,
                    string.Format(
                        CultureInfo.CurrentCulture,
                        RuleProperties.Description,
                        SqlRuleUtils.GetElementName(model, modelElement)),
                    modelElement);

                // The position covers the entire table definition, since there is no single
                // offending clause to point at.
                SqlRuleUtils.UpdateProblemPosition(problem, frag.StartOffset, frag.FragmentLength);

                problems.Add(problem);

            }

            return problems;
        
        }
    }
    
}
