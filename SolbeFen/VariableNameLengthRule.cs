/*
 * Code analysis rule, run for procedures, functions and triggers, that reports variables whose
 * names are no longer than ELNENORSettings.MinimumVariableNameLength. Analyze loads the settings,
 * points SqlComparer at the model's collation, then walks the element's script twice.
 * VariableDefinitionVisitor yields ordinary declarations, filtered by a case-insensitive list of
 * excluded data types; TableVariableDeclarationVisitor yields table variables, which a single
 * settings flag can skip as a whole. Each hit becomes a DataRuleProblem placed on the offending
 * declaration.
 */
#pragma warning disable 1591
namespace SolbeFen
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Microsoft.Data.Schema.Extensibility;
    using Microsoft.Data.Schema.ScriptDom.Sql;
    using Microsoft.Data.Schema.Sql;
    using Microsoft.Data.Schema.Sql.SchemaModel;
    using Microsoft.Data.Schema.StaticCodeAnalysis;

    /// <summary>
    /// Variable name length should be greater than the configured minimum.
    /// </summary>
    [DatabaseSchemaProviderCompatibility(typeof(SqlDatabaseSchemaProvider))]
    [SupportedElementType(typeof(ISqlProcedure))]
    [SupportedElementType(typeof(ISqlFunction))]
    [SupportedElementType(typeof(ISqlTrigger))]
    [SupportedElementType(typeof(ISqlTableValuedFunction))]
    [SupportedElementType(typeof(ISqlMultiStatementTableValuedFunction))]
    [DataRule(ELNENORConstants.NameSpace, ELNENORConstants.VariableNameLengthRuleId, ELNENORConstants.ResourceBaseName, ELNENORConstants.VariableNameLength_RuleName, ELNENORConstants.CategoryVariableNaming, DescriptionResourceId = ELNENORConstants.VariableNameLength_ProblemDescription)]
    public class VariableNameLengthRule : StaticCodeAnalysisRule
    {
        /// <summary>
        /// Execute the custom code analysis procedures against the model
        /// </summary>
        /// <param name="ruleSetting">Rule setting that passed by visual studio</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting, DataRuleExecutionContext context)
        {
            // Settings are loaded on every Analyze call, before any ELNENORSettings value is read
            // below.
            ELNENORSettings.LoadSettings();

            // Stores the model's collation comparer in SqlComparer's shared static field, so later
            // CompareEqual calls in this run compare by that collation.
            SqlComparer.Comparer = context.SchemaModel.Comparer;

            var result = new List<DataRuleProblem>();

            // get element model from context.ModelElement
            Microsoft.Data.Schema.SchemaModel.IModelElement current = context.ModelElement;

            SqlSchemaModel model = current.Model as SqlSchemaModel;
            Debug.Assert(model != null, "SqlSchemaModel is expected");

            ISqlModelElement modelElement = current as ISqlModelElement;
            Debug.Assert(modelElement != null, "ISqlModelElement is expected");

            TSqlFragment fragment = context.ScriptFragment as TSqlFragment;
            Debug.Assert(fragment != null, "TSqlFragment is expected");

            VariableDefinitionVisitor visitor = new VariableDefinitionVisitor();
            fragment.Accept(visitor);

            List<DeclareVariableElement> declarations = visitor.VariableDeclarations;

            foreach (DeclareVariableElement declaration in declarations)
            {
                // The pattern is rebuilt from the settings for each declaration and anchors the
                // whole type name, so with excluded types cursor and xml, 'cursor' matches but
                // 'cursorx' does not.
                Regex excludedVariableTypes = new Regex(@"(?i:^(" + string.Join(@"|", ELNENORSettings.ExcludedVariableTypesForNameLengthRule) + @")$)");
                // Only the first identifier of the possibly multi-part type name is tested.
                var declarationType = declaration.DataType.Name.Identifiers[0].Value.ToLower();
                bool excludedVariableTypeFound = excludedVariableTypes.IsMatch(declarationType);
                // Because the test uses <=, a name exactly at the minimum is reported: with a
                // minimum of 3, a 3-character name is flagged and a 4-character name passes.
                if (!excludedVariableTypeFound &&
                    declaration.VariableName.Value.Length <= ELNENORSettings.MinimumVariableNameLength)
                {
                    // The message is the rule's description resource formatted with the containing
                    // element's name, so all problems from one element carry the same text and
                    // differ only in position.
                    DataRuleProblem problem = new DataRuleProblem(this, string.Format(CultureInfo.CurrentCulture, RuleProperties.Description, SqlRuleUtils.GetElementName(model, modelElement)), modelElement);
                    // Moves the reported location from the whole element to the declaration's own
                    // character span.
                    SqlRuleUtils.UpdateProblemPosition(problem, declaration.StartOffset, declaration.FragmentLength);
                    result.Add(problem);
                }
            }

            TableVariableDeclarationVisitor tableVariableDeclarationVisitor = new TableVariableDeclarationVisitor();
            fragment.Accept(tableVariableDeclarationVisitor);
            List<Literal> tableVariableDeclarations = tableVariableDeclarationVisitor.TableVariableDeclarations;
            foreach (var tableDeclaration in tableVariableDeclarations)
            {
                // A single flag skips every table variable instead of going through the type list
                // used above; the name length test is the same as for ordinary variables.
                if (!ELNENORSettings.ExcludedVariableTypesForNameLengthRuleIncludesTable &&
                    tableDeclaration.Value.Length <= ELNENORSettings.MinimumVariableNameLength)
                {
                    DataRuleProblem problem = new DataRuleProblem(this, string.Format(CultureInfo.CurrentCulture, RuleProperties.Description, SqlRuleUtils.GetElementName(model, modelElement)), modelElement);
                    SqlRuleUtils.UpdateProblemPosition(problem, tableDeclaration.StartOffset, tableDeclaration.FragmentLength);
                    result.Add(problem);
                }
            }
            // The list is empty when no name is too short; otherwise it holds one problem per
            // short declaration.
            return result;
        }
    }
}
#pragma warning restore 1591
