/*
 * Holds setup steps that the rules share. RuleSetup must run at the start of each Analyze: it
 * loads settings, sets the shared SqlComparer.Comparer from the schema model, creates an empty
 * problem list, and casts the model, element and script fragment out of the execution context.
 * RefreshDDLCache refreshes the column cache and the constraint and index cache. getOwningObject
 * splits an element name into schema and table.
 */
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

using Microsoft.Data.Schema.Extensibility;
using Microsoft.Data.Schema.StaticCodeAnalysis;
using Microsoft.Data.Schema.Sql.StaticCodeAnalysis;
using Microsoft.Data.Schema.ScriptDom;

using Microsoft.Data.Schema.SchemaModel;
using Microsoft.Data.Schema.Sql.SchemaModel;
using Microsoft.Data.Schema.ScriptDom.Sql;
using Nini.Config;
using Nini.Ini;


namespace Neznayka
{
    public static class ELNENORRuleSetup
    {

        public static void RuleSetup(DataRuleExecutionContext context, out List<DataRuleProblem> problems, out SqlSchemaModel sqlSchemaModel, out ISqlModelElement sqlElement, out TSqlFragment sqlFragment)
        {
            ELNENORSettings.LoadSettings();
            SqlComparer.Comparer = context.SchemaModel.Comparer;
            problems = new List<DataRuleProblem>();
            IModelElement modelElement = context.ModelElement;
            sqlSchemaModel = modelElement.Model as SqlSchemaModel;
            // The casts use as, so a wrong type yields null, and these asserts are checked only in
            // debug builds.
            Debug.Assert(sqlSchemaModel != null, "SqlSchemaModel is expected");
            sqlElement = modelElement as ISqlModelElement;
            Debug.Assert(sqlElement != null, "ISqlModelElement is expected");
            sqlFragment = context.ScriptFragment as TSqlFragment;
            Debug.Assert(sqlFragment != null, "TSqlFragment is expected");
        }
        public static void RefreshDDLCache(ModelStore sqlSchemaModel)
        {
            ELNENORSettings.RefreshColumnCache(sqlSchemaModel);
            ELNENORSettings.RefreshConstraintsAndIndexesCache(sqlSchemaModel);
        }
        public static void getOwningObject(IModelElement sqlElement, out string owningObjectSchema, out string owningObjectTable)
        {
            // Expects a name with at least two parts, taking the first as schema and the second as
            // table.
            owningObjectSchema = sqlElement.Name.Parts[0];
            owningObjectTable  = sqlElement.Name.Parts[1];
        }
    }
}
