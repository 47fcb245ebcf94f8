// Stand-in for the schema provider part of the Visual Studio 2010 Database Edition code analysis
// API (not served by NuGet): only the members the rules call.
namespace Microsoft.Data.Schema
{
    using System.Linq;
    using Microsoft.Data.Schema.SchemaModel;

    public class DatabaseSchemaProvider
    {
        private readonly UserInteractionServices _userInteractionServices = new UserInteractionServices();

        public UserInteractionServices UserInteractionServices
        {
            get { return _userInteractionServices; }
        }
    }

    public class UserInteractionServices
    {
        /// <summary>
        /// The bracketed name parts joined by dots, e.g. [dbo].[GetOrders].
        /// </summary>
        public string GetElementName(IModelElement element, ElementNameStyle style)
        {
            return string.Join(".", element.Name.Parts.Select(part => "[" + part + "]"));
        }
    }
}

namespace Microsoft.Data.Schema.Extensibility
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DatabaseSchemaProviderCompatibilityAttribute : Attribute
    {
        public DatabaseSchemaProviderCompatibilityAttribute(Type providerType)
        {
            ProviderType = providerType;
        }

        public Type ProviderType { get; private set; }
    }
}

namespace Microsoft.Data.Schema.Sql
{
    public class SqlDatabaseSchemaProvider : DatabaseSchemaProvider
    {
    }
}
