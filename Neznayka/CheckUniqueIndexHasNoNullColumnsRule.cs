/*
 * Reports each column of an index whose matching column in the owning table is nullable. The
 * shared setup helper supplies the problem list, schema model, model element and parsed fragment,
 * and the DDL cache is refreshed before any column lookup. A visitor collects the index's columns
 * from the fragment. Those columns are matched by name against the owning table's cached columns.
 * Each nullable match becomes one problem positioned on that index column.
 */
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
    [SupportedElementType(typeof(ISqlIndex))]
    [DataRule("Neznayka","DM0017","Neznayka.NeznaykaResource", "CheckUniqueIndexHasNoNullColumns_RuleName", "CategoryDatabaseStructures",
    DescriptionResourceId = "CheckUniqueIndexHasNoNullColumns_ProblemDescription")]
    [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]
    public class CheckUniqueIndexHasNoNullColumnsRule : StaticCodeAnalysisRule
    {

        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting,DataRuleExecutionContext context)
        {
            List<DataRuleProblem> problems;
            SqlSchemaModel model;
            ISqlModelElement modelElement;
            TSqlFragment fragment;
            
            //Eliminating First Dispatch
            ELNENORRuleSetup.RuleSetup(context,out problems,out model,out modelElement,out fragment);
            
            //Refreshing ELNENOR Cache
            ELNENORRuleSetup.RefreshDDLCache(model);
            
            //Getting owning object name
            string ownerSchemaName;
            string ownerObjectName;
            // Yields the schema and name of the object that owns the index; together they form the
            // key for the column lookup below.
            ELNENORRuleSetup.getOwningObject(modelElement, out ownerSchemaName, out ownerObjectName);
            
            CheckUniqueIndexHasNoNullColumnsVisitor visitor = new CheckUniqueIndexHasNoNullColumnsVisitor();
            // The visitor collects the index's column references from the parsed index definition,
            // in script order.
            fragment.Accept(visitor);
            
            
            List<ColumnWithSortOrder> indexColumns = visitor.Objects;
            
            //Getting table columns
            // The key is "schema.object"; if no columns are known for it, the rule reports
            // nothing.
            List<ISqlSimpleColumn> tableColumns = ELNENORSettings.tableColumns(ownerSchemaName + "." + ownerObjectName).ToList();

            if (tableColumns.Count!=0){
              // Pairs every index column with every table column and keeps the pairs whose names
              // compare equal under SqlComparer, where Parts[2] is the column part of a
              // schema.table.column name; only nullable table columns survive. For example, an
              // index on (A, B) over a table with A NOT NULL and B NULL yields only B.
              IEnumerable<ColumnWithSortOrder> result =
                  indexColumns
                  .SelectMany(
                     iCol => tableColumns, 
                     (iCol, tCol) => new { iCol, tCol })
                  .Where(d => SqlComparer.CompareEqual(d.iCol.ColumnIdentifier.Value, d.tCol.Name.Parts[2]))
                  .Where(d => d.tCol.IsNullable)
                  .Select(d => d.iCol);

                // One problem per surviving index column; the message text names only the index,
                // so problems for the same index differ only in their position.
                foreach (TSqlFragment indexColumn in result)
                {
                    // Create a problem and report it
                    DataRuleProblem problem = new DataRuleProblem(
                        this,
                        string.Format(
                            CultureInfo.CurrentCulture,
                            RuleProperties.Description,
                            SqlRuleUtils.GetElementName(model, modelElement)),
                        modelElement);

                    // Anchoring the problem on the column fragment, not the whole index, points
                    // the user at the offending column in the script.
                    SqlRuleUtils.UpdateProblemPosition(problem, indexColumn.StartOffset, indexColumn.FragmentLength);

                    problems.Add(problem);
                }                
            }

            return problems;
        
        }


    }
    
}
