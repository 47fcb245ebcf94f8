// Stand-in for the schema model part of the Visual Studio 2010 Database Edition code analysis API
// (not served by NuGet): the model of a database that the host builds from the project's scripts.
namespace Microsoft.Data.Schema.SchemaModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The library's GetElements takes a ModelElementQueryFilter argument that picks which elements
    /// to return; this stub takes none and yields every element added of the given type.
    /// </summary>
    public enum ElementNameStyle
    {
        FullyQualifiedName
    }

    public class ModelStore
    {
        private readonly List<IModelElement> _elements = new List<IModelElement>();

        /// <summary>
        /// The elements of the given type, in the order they were added.
        /// </summary>
        public IEnumerable<T> GetElements<T>()
        {
            return _elements.OfType<T>();
        }

        internal void Add(IModelElement element)
        {
            _elements.Add(element);
        }
    }

    public class DataSchemaModel : ModelStore
    {
        private readonly ModelCollationComparer _comparer = new ModelCollationComparer();

        public ModelCollationComparer Comparer
        {
            get { return _comparer; }
        }
    }

    /// <summary>
    /// Compares names as SQL Server's default collation does: without regard to case.
    /// </summary>
    public class ModelCollationComparer : IComparer<string>, IEqualityComparer<string>
    {
        public int Compare(string x, string y)
        {
            return StringComparer.OrdinalIgnoreCase.Compare(x, y);
        }

        public bool Equals(string x, string y)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(x, y);
        }

        public int GetHashCode(string obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }
    }

    public class ModelIdentifier
    {
        public ModelIdentifier(params string[] parts)
        {
            Parts = parts;
        }

        public IList<string> Parts { get; private set; }
    }

    public interface IModelElement
    {
        ModelIdentifier Name { get; }

        DataSchemaModel Model { get; }
    }

    public interface ISourceInformation
    {
        string SourceName { get; }
    }

    public interface IScriptSourcedModelElement : IModelElement
    {
        ISourceInformation PrimarySource { get; }
    }
}

namespace Microsoft.Data.Schema.Sql.SchemaModel
{
    using Microsoft.Data.Schema.SchemaModel;
    using Microsoft.Data.Schema.ScriptDom.Sql;

    public class SqlSchemaModel : DataSchemaModel
    {
        private readonly DatabaseSchemaProvider _provider = new SqlDatabaseSchemaProvider();

        public DatabaseSchemaProvider DatabaseSchemaProvider
        {
            get { return _provider; }
        }
    }

    public interface ISqlModelElement : IModelElement
    {
    }

    public interface ISqlTable : ISqlModelElement
    {
    }

    public interface ISqlView : ISqlModelElement
    {
    }

    public interface ISqlProcedure : ISqlModelElement
    {
    }

    public interface ISqlTrigger : ISqlModelElement
    {
    }

    public interface ISqlFunction : ISqlModelElement
    {
    }

    public interface ISqlTableValuedFunction : ISqlFunction
    {
    }

    public interface ISqlMultiStatementTableValuedFunction : ISqlFunction
    {
    }

    public interface ISqlSimpleColumn : ISqlModelElement
    {
        bool IsNullable { get; }
    }

    public interface ISqlIndex : ISqlModelElement
    {
        bool IsClustered { get; }
    }

    public interface ISqlPrimaryKeyConstraint : ISqlModelElement
    {
        bool IsClustered { get; }

        ISqlTable DefiningTable { get; }
    }

    public interface ISqlUniqueConstraint : ISqlModelElement
    {
        bool IsClustered { get; }

        ISqlTable DefiningTable { get; }
    }

    internal class SourceInformation : ISourceInformation
    {
        public string SourceName { get; set; }
    }

    /// <summary>
    /// An element built from a script: its name, its model, its file and its script fragment.
    /// </summary>
    internal class SqlModelElement : ISqlModelElement, IScriptSourcedModelElement
    {
        public ModelIdentifier Name { get; set; }

        public DataSchemaModel Model { get; set; }

        public ISourceInformation PrimarySource { get; set; }

        public TSqlFragment Fragment { get; set; }
    }

    internal class SqlTable : SqlModelElement, ISqlTable
    {
    }

    internal class SqlView : SqlModelElement, ISqlView
    {
    }

    internal class SqlProcedure : SqlModelElement, ISqlProcedure
    {
    }

    internal class SqlTrigger : SqlModelElement, ISqlTrigger
    {
    }

    internal class SqlFunction : SqlModelElement, ISqlFunction
    {
    }

    internal class SqlTableValuedFunction : SqlModelElement, ISqlTableValuedFunction
    {
    }

    internal class SqlMultiStatementTableValuedFunction : SqlModelElement, ISqlMultiStatementTableValuedFunction
    {
    }

    internal class SqlSimpleColumn : SqlModelElement, ISqlSimpleColumn
    {
        public bool IsNullable { get; set; }
    }

    internal class SqlIndex : SqlModelElement, ISqlIndex
    {
        public bool IsClustered { get; set; }
    }

    internal class SqlPrimaryKeyConstraint : SqlModelElement, ISqlPrimaryKeyConstraint
    {
        public bool IsClustered { get; set; }

        public ISqlTable DefiningTable { get; set; }
    }

    internal class SqlUniqueConstraint : SqlModelElement, ISqlUniqueConstraint
    {
        public bool IsClustered { get; set; }

        public ISqlTable DefiningTable { get; set; }
    }
}
