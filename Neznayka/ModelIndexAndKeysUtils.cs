using System.Collections.Generic;
using System.Linq;

using Microsoft.Data.Schema.SchemaModel;
using Microsoft.Data.Schema.Sql.SchemaModel;

namespace Neznayka
{
    /// <summary>
    /// Looks up a table's indexes and keys in the cache that
    /// ELNENORSettings.RefreshConstraintsAndIndexesCache fills; names are compared with SqlComparer.
    /// </summary>
    public static class ModelIndexAndKeysUtils
    {
        public static List<ISqlPrimaryKeyConstraint> getPrimaryKeys(string tableSchema, string tableName)
        {
            return ELNENORSettings.PrimaryKeys.Where(key => IsTable(key.DefiningTable, tableSchema, tableName)).ToList();
        }

        public static List<ISqlPrimaryKeyConstraint> getClusteredPrimaryKeys(string tableSchema, string tableName)
        {
            return getPrimaryKeys(tableSchema, tableName).Where(key => key.IsClustered).ToList();
        }

        public static List<ISqlUniqueConstraint> getClusteredUniqueConstraints(string tableSchema, string tableName)
        {
            return ELNENORSettings.UniqueConstraints.Where(key => key.IsClustered && IsTable(key.DefiningTable, tableSchema, tableName)).ToList();
        }

        /// <summary>
        /// An index is named schema.table.index, so its first two parts name its table.
        /// </summary>
        public static List<ISqlIndex> getClusteredIndexes(string tableSchema, string tableName)
        {
            return ELNENORSettings.Indexes.Where(index => index.IsClustered && IsTable(index, tableSchema, tableName)).ToList();
        }

        private static bool IsTable(IModelElement element, string tableSchema, string tableName)
        {
            return SqlComparer.CompareEqual(element.Name.Parts[0], tableSchema) && SqlComparer.CompareEqual(element.Name.Parts[1], tableName);
        }
    }
}
