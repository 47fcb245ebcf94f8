#pragma warning disable 1591
namespace SolbeFen
{
    /// <summary>
    /// The class has only const members and a private constructor, so it cannot be instantiated
    /// from outside and is used only as ELNENORConstants.Name.
    /// </summary>
    internal class ELNENORConstants
    {
        /// <summary>
        /// The namespace of this analyzer.
        /// </summary>
        public const string NameSpace = "ELNENOR";

        /// <summary>
        /// The base name of the resource dll.
        /// </summary>
        public const string ResourceBaseName = "ELNENOR.SolbeFenResource";

        /// <summary>
        /// Category names; VariableNameLengthRule passes CategoryVariableNaming as the category
        /// argument of its DataRule attribute.
        /// </summary>
        public const string CategoryVariableNaming = "CategoryVariableNaming";
        public const string CategoryVariableUsage = "CategoryVariableUsage";

        /// <summary>
        /// Rule ids run in sequence under the ELNENOR namespace and must stay unique.
        /// </summary>
        public const string AvoidUnusedVariablesRuleId = "ELNENOR001";

        /// <summary>
        /// Resource key for the rule's display name, passed together with ResourceBaseName in the
        /// DataRule attribute.
        /// </summary>
        public const string AvoidUnusedVariables_RuleName = "AvoidUnusedVariables_RuleName";

        /// <summary>
        /// Resource key given as DescriptionResourceId; VariableNameLengthRule formats the
        /// resulting RuleProperties.Description with the element name as its single format
        /// argument.
        /// </summary>
        public const string AvoidUnusedVariables_ProblemDescription = "AvoidUnusedVariables_ProblemDescription";

        public const string AvoidUninitialisedVariablesRuleId = "ELNENOR002";

        public const string AvoidUninitialisedVariables_RuleName = "AvoidUninitialisedVariables_RuleName";

        public const string AvoidUninitialisedVariables_ProblemDescription = "AvoidUninitialisedVariables_ProblemDescription";

        public const string AvoidWriteOnlyVariablesRuleId = "ELNENOR003";

        public const string AvoidWriteOnlyVariables_RuleName = "AvoidWriteOnlyVariables_RuleName";

        public const string AvoidWriteOnlyVariables_ProblemDescription = "AvoidWriteOnlyVariables_ProblemDescription";

        public const string AvoidUnusedTableVariableRuleId = "ELNENOR004";

        public const string AvoidUnusedTableVariable_RuleName = "AvoidUnusedTableVariable_RuleName";

        public const string AvoidUnusedTableVariable_ProblemDescription = "AvoidUnusedTableVariable_ProblemDescription";

        public const string AvoidUnusedParameterRuleId = "ELNENOR005";

        public const string AvoidUnusedParameter_RuleName = "AvoidUnusedParameter_RuleName";

        public const string AvoidUnusedParameter_ProblemDescription = "AvoidUnusedParameter_ProblemDescription";

        /// <summary>
        /// VariableNameLengthRule's DataRule attribute uses this id together with the name key and
        /// description key that follow.
        /// </summary>
        public const string VariableNameLengthRuleId = "ELNENOR006";

        public const string VariableNameLength_RuleName = "VariableNameLength_RuleName";

        public const string VariableNameLength_ProblemDescription = "VariableNameLength_ProblemDescription";

        public const string VariableNameSuffixRuleId = "ELNENOR007";

        public const string VariableNameSuffix_RuleName = "VariableNameSuffix_RuleName";

        public const string VariableNameSuffix_ProblemDescription = "VariableNameSuffix_ProblemDescription";

        public const string VariableNameProximityRuleId = "ELNENOR008";

        public const string VariableNameProximity_RuleName = "VariableNameProximity_RuleName";

        public const string VariableNameProximity_ProblemDescription = "VariableNameProximity_ProblemDescription";

        public const string ParameterNameLengthRuleId = "ELNENOR009";

        public const string ParameterNameLength_RuleName = "ParameterNameLength_RuleName";

        public const string ParameterNameLength_ProblemDescription = "ParameterNameLength_ProblemDescription";

        public const string ParameterVariableNameFormatRuleId = "ELNENOR010";

        public const string ParameterVariableNameFormat_RuleName = "ParameterVariableNameFormat_RuleName";

        public const string ParameterVariableNameFormat_ProblemDescription = "ParameterVariableNameFormat_ProblemDescription";

        /// <summary>
        /// Prevents a default instance of the ELNENORConstants class from being created.
        /// </summary>
        private ELNENORConstants()
        {
        }
    }
}
#pragma warning restore 1591
