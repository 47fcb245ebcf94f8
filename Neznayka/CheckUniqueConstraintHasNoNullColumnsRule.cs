/*
 * Flags columns that are nullable in their table yet appear in a constraint column list inside a
 * CREATE TABLE or ALTER TABLE ADD statement, as a static analysis rule over tables, triggers and
 * procedures. Analyze refreshes shared column and constraint caches, then runs two visitors over
 * the element's script. One visitor collects the table statements and the other collects
 * column-with-sort-order fragments. Each collected column that lies inside a table statement and
 * matches a nullable column of that table by name becomes one problem, placed at the column's
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Data.Schema;
using Microsoft.Data.Schema.Extensibility;
using Microsoft.Data.Schema.ModelBuilder;
using Microsoft.Data.Schema.Sql;
using Microsoft.Data.Schema.Sql.SchemaModel;
using Microsoft.Data.Schema.SchemaModel;
using Microsoft.Data.Schema.StaticCodeAnalysis;
using Microsoft.Data.Schema.ScriptDom;
using Microsoft.Data.Schema.ScriptDom.Sql;

namespace Neznayka
{
    [SupportedElementType(typeof(ISqlTable))]
    [SupportedElementType(typeof(ISqlTrigger))]
    [SupportedElementType(typeof(ISqlProcedure))]
    [DataRule("Neznayka", "DM0018", "Neznayka.NeznaykaResource", "CheckUniqueConstraintHasNoNullColumns_RuleName",
        "CategoryDatabaseStructures", DescriptionResourceId = "CheckUniqueConstraintHasNoNullColumns_ProblemDescription")]
    [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]

    public class CheckUniqueConstraintHasNoNullColumnsRule : StaticCodeAnalysisRule
    {
        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting, DataRuleExecutionContext context)
        {
            List<DataRuleProblem> problems;
            SqlSchemaModel model;
            ISqlModelElement modelElement;
            TSqlFragment tsqlFragment;

            // The out parameters supply the problem list that is appended to and returned, plus
            // the model, element and script fragment used below.
            ELNENORRuleSetup.RuleSetup(context, out problems, out model, out modelElement, out tsqlFragment);

            // Both caches are refreshed before the tableColumns lookup further down, so the lookup
            // reads the current model.
            ELNENORSettings.RefreshColumnCache(model);
            ELNENORSettings.RefreshConstraintsAndIndexesCache(model);

            CheckUniqueConstraintParentObjectVisitor parentObjectVisitor = new CheckUniqueConstraintParentObjectVisitor();
            tsqlFragment.Accept(parentObjectVisitor);
            List<TSqlFragment> foundParentObjects = parentObjectVisitor.Objects;
            CheckUniqueConstraintHasNoNullColumnsVisitor visitor = new CheckUniqueConstraintHasNoNullColumnsVisitor();
            tsqlFragment.Accept(visitor);
            List<ColumnWithSortOrder> foundObjects = visitor.Objects;
            List<TSqlFragment> report = new List<TSqlFragment>();

            foreach (TSqlFragment tf in foundParentObjects)
            {
                // dynamic lets either statement type reach SchemaObjectName without a shared base
                // cast. A fragment that is neither type stays null and is skipped.
                dynamic parentObject = tf as CreateTableStatement;
                if (parentObject == null)
                {
                    parentObject = tf as AlterTableAddTableElementStatement;
                }

                if (parentObject != null)
                {
                    if (parentObject.SchemaObjectName != null)
                    {
                        string tableName = parentObject.SchemaObjectName.BaseIdentifier.Value;
                        // An unqualified table keeps an empty schema, so its lookup key is
                        // ".Orders". A qualified one gives "dbo.Orders".
                        string tableSchema = "";
                        if (parentObject.SchemaObjectName.SchemaIdentifier != null)
                        {
                            tableSchema = parentObject.SchemaObjectName.SchemaIdentifier.Value;
                        }

                        var tableColumns = ELNENORSettings.tableColumns(tableSchema + "." + tableName).ToList();
                        // A key with no cached columns yields an empty list, so that statement
                        // adds nothing to the report.
                        if ((tableColumns.Count != 0))
                        {
                            // The statement's own unique-constraint columns are matched to table
                            // columns by name, through the SQL comparer; Parts[2] is the column part
                            // of a schema.table.column name.
                            var objCol = (
                                          from iCol in foundObjects
                                          where (SqlComparisonUtils.Contains(tf, iCol))
                                          from tCol in tableColumns
                                          where (SqlComparer.CompareEqual(iCol.ColumnIdentifier.Value, tCol.Name.Parts[2]))
                                          where (tCol.IsNullable)
                                          select iCol
                                          ).ToList();

                            // The query emits a column once for every nullable table column whose
                            // name matches it, so each emitted entry becomes its own problem.
                            foreach (ColumnWithSortOrder tc in objCol)
                            {
                                report.Add(tc);
                            }
                        }
                    }
                }
            }

            foreach (TSqlFragment v in report)
            {
                // The message is the rule description formatted with the element's name, so every
                // problem for one element shares the same text and differs only in position.
                DataRuleProblem problem = new DataRuleProblem(this,
                                    string.Format(CultureInfo.CurrentCulture, this.RuleProperties.Description, SqlRuleUtils.GetElementName(model, modelElement))
                                    , modelElement);
                // The problem's location is narrowed from the whole element to the offending
                // column's offset and length.
                SqlRuleUtils.UpdateProblemPosition(problem, v.StartOffset, v.FragmentLength);
                problems.Add(problem);
            }
            // If no columns matched, the list from setup is returned without new problems.
            return problems;
        }
    }
}
