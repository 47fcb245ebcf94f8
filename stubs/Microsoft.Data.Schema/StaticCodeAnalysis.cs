// Stand-in for the static code analysis part of the Visual Studio 2010 Database Edition code
// analysis API (not served by NuGet): the rule base class, its attributes and its problems.
namespace Microsoft.Data.Schema.StaticCodeAnalysis
{
    using System;
    using System.Collections.Generic;
    using System.Resources;
    using Microsoft.Data.Schema.SchemaModel;
    using Microsoft.Data.Schema.ScriptDom;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataRuleAttribute : Attribute
    {
        public DataRuleAttribute(string @namespace, string id, string resourceBaseName, string nameResourceId, string categoryResourceId)
        {
            Namespace = @namespace;
            Id = id;
            ResourceBaseName = resourceBaseName;
        }

        public string Namespace { get; private set; }

        public string Id { get; private set; }

        public string ResourceBaseName { get; private set; }

        public string DescriptionResourceId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SupportedElementTypeAttribute : Attribute
    {
        public SupportedElementTypeAttribute(Type elementType)
        {
            ElementType = elementType;
        }

        public Type ElementType { get; private set; }
    }

    public class DataRuleSetting
    {
    }

    public class DataRuleProperties
    {
        internal DataRuleProperties(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    public abstract class StaticCodeAnalysisRule
    {
        private DataRuleProperties _ruleProperties;

        /// <summary>
        /// The description is the text under the DataRule's DescriptionResourceId in the resource
        /// its ResourceBaseName names, in the rule's assembly; it is read once for each rule.
        /// </summary>
        public DataRuleProperties RuleProperties
        {
            get
            {
                if (_ruleProperties == null)
                {
                    DataRuleAttribute rule = (DataRuleAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DataRuleAttribute));
                    ResourceManager resources = new ResourceManager(rule.ResourceBaseName, GetType().Assembly);
                    _ruleProperties = new DataRuleProperties(resources.GetString(rule.DescriptionResourceId));
                }

                return _ruleProperties;
            }
        }

        public abstract IList<DataRuleProblem> Analyze(DataRuleSetting ruleSetting, DataRuleExecutionContext context);
    }

    public class DataRuleExecutionContext
    {
        public DataRuleExecutionContext(DataSchemaModel schemaModel, IModelElement modelElement, IScriptFragment scriptFragment)
        {
            SchemaModel = schemaModel;
            ModelElement = modelElement;
            ScriptFragment = scriptFragment;
        }

        public DataSchemaModel SchemaModel { get; private set; }

        public IModelElement ModelElement { get; private set; }

        public IScriptFragment ScriptFragment { get; private set; }
    }

    public class DataRuleProblem
    {
        public DataRuleProblem(StaticCodeAnalysisRule rule, string description, IModelElement modelElement)
        {
            Rule = rule;
            Description = description;
            ModelElement = modelElement;
        }

        public StaticCodeAnalysisRule Rule { get; private set; }

        public string Description { get; private set; }

        public IModelElement ModelElement { get; private set; }

        public string FileName { get; set; }

        public int StartLine { get; set; }

        public int StartColumn { get; set; }

        public int EndLine { get; set; }

        public int EndColumn { get; set; }
    }
}

namespace Microsoft.Data.Schema.Sql.StaticCodeAnalysis
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Data.Schema.SchemaModel;
    using Microsoft.Data.Schema.Sql.SchemaModel;
    using Microsoft.Data.Schema.StaticCodeAnalysis;

    /// <summary>
    /// The host's part: finds the rules of the given assemblies and runs them on a model.
    /// </summary>
    public static class SqlRuleRunner
    {
        /// <summary>
        /// One instance of each rule: a non-abstract StaticCodeAnalysisRule with a DataRule.
        /// </summary>
        public static List<StaticCodeAnalysisRule> FindRules(params Assembly[] ruleAssemblies)
        {
            return ruleAssemblies
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => !type.IsAbstract && typeof(StaticCodeAnalysisRule).IsAssignableFrom(type) && type.IsDefined(typeof(DataRuleAttribute), false))
                .Select(type => (StaticCodeAnalysisRule)Activator.CreateInstance(type))
                .ToList();
        }

        /// <summary>
        /// Runs each rule once on every element that one of its SupportedElementType attributes
        /// admits, element by element; a rule that throws there is reported on the error stream
        /// and the run goes on.
        /// </summary>
        public static List<DataRuleProblem> Run(SqlSchemaModel model, IEnumerable<StaticCodeAnalysisRule> rules)
        {
            List<DataRuleProblem> problems = new List<DataRuleProblem>();
            foreach (SqlModelElement element in model.GetElements<SqlModelElement>().ToList())
            {
                foreach (StaticCodeAnalysisRule rule in rules)
                {
                    if (rule.GetType().GetCustomAttributes<SupportedElementTypeAttribute>().Any(supported => supported.ElementType.IsInstanceOfType(element)))
                    {
                        try
                        {
                            problems.AddRange(rule.Analyze(new DataRuleSetting(), new DataRuleExecutionContext(model, element, element.Fragment)));
                        }
                        catch (Exception e)
                        {
                            DataRuleAttribute id = rule.GetType().GetCustomAttribute<DataRuleAttribute>();
                            Console.Error.WriteLine("{0}.{1} failed on {2}: {3}", id.Namespace, id.Id, model.DatabaseSchemaProvider.UserInteractionServices.GetElementName(element, ElementNameStyle.FullyQualifiedName), e.Message);
                        }
                    }
                }
            }

            return problems;
        }
    }
}
