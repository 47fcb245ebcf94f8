/*
 * Reports a table that has no clustered storage structure. Analyze refreshes the constraint and
 * index cache, then looks up, by the table's schema and name, its clustered indexes, then its
 * clustered primary keys, then its clustered unique constraints. Each lookup runs only when the
 * previous one returned nothing. If all three are empty, the whole table fragment is recorded. One
 * problem is then raised for it, so a table yields zero or one problem.
 */
using System.Collections.Generic;
using System.Collections;


using Microsoft.Data.Schema.ScriptDom.Sql;
using Microsoft.Data.Schema.Extensibility;
using Microsoft.Data.Schema.Sql;
using Microsoft.Data.Schema.Sql.SchemaModel;
using Microsoft.Data.Schema.StaticCodeAnalysis;


using System.Globalization;

using Microsoft.Data.Schema.SchemaModel;

namespace Neznayka
{
    /// <summary>
    /// This rule checks that all tables have at least one clustered index.
    /// </summary>
    [SupportedElementType(typeof(ISqlTable))]
    [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]
    [DataRule("Neznayka", "DM0012", "Neznayka.NeznaykaResource", "EnforceClusteredIndex_RuleName",
        "CategoryDatabaseStructures", DescriptionResourceId = "EnforceClusteredIndex_ProblemDescription")]
    public class EnforceClusteredIndexRule : StaticCodeAnalysisRule
    {
        public override System.Collections.Generic.IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting, DataRuleExecutionContext context)
        {
            List<DataRuleProblem> problems;
            SqlSchemaModel sqlSchemaModel;
            ISqlModelElement sqlElement;
            TSqlFragment sqlFragment;
            ELNENORRuleSetup.RuleSetup(context, out problems, out sqlSchemaModel, out sqlElement, out sqlFragment);
            // The cache refresh comes before the lookups below, which take only schema and table
            // names.
            ELNENORSettings.RefreshConstraintsAndIndexesCache(sqlSchemaModel);
            // Name part 0 is the schema and part 1 the table, the same split getOwningObject
            // makes.
            string tabschema = sqlElement.Name.Parts[0];
            string tabname = sqlElement.Name.Parts[1];
            List<ISqlIndex> clusteredIndexes = ModelIndexAndKeysUtils.getClusteredIndexes(tabschema, tabname);
            List<TSqlFragment> tablesWithoutClusteredIndex = new List<TSqlFragment>();
            if (clusteredIndexes.Count == 0)
            {
                List<ISqlPrimaryKeyConstraint> clusteredPrimaryKeys = ModelIndexAndKeysUtils.getClusteredPrimaryKeys(tabschema, tabname);
                if (clusteredPrimaryKeys.Count == 0)
                {
                    List<ISqlUniqueConstraint> clusteredUniqueConstraints = ModelIndexAndKeysUtils.getClusteredUniqueConstraints(tabschema, tabname);
                    if (clusteredUniqueConstraints.Count == 0)
                    {
                        // The whole table fragment is recorded, so the problem spans the full
                        // table definition.
                        tablesWithoutClusteredIndex.Add(sqlFragment);
                    }
                }
            }

            // The list holds at most one fragment, so this loop adds no more than one problem.
            foreach(TSqlFragment table in tablesWithoutClusteredIndex)
            {
                DataRuleProblem problem = new DataRuleProblem(this, string.Format(CultureInfo.CurrentCulture, RuleProperties.Description, SqlRuleUtils.GetElementName(sqlSchemaModel, sqlElement)), sqlElement);
                // The problem is positioned at the table fragment's start offset and length.
                SqlRuleUtils.UpdateProblemPosition(problem, table.StartOffset, table.FragmentLength);
                problems.Add(problem);
            }
            return problems;
        }
    }
}
