/*
 * Walks a script and gathers the key columns of each unique CREATE INDEX into one list. A
 * non-unique index adds nothing. The list keeps growing across visits, and the caller reads it
 * through Objects once the walk ends.
 */
using System.Collections.Generic;
using Microsoft.Data.Schema.ScriptDom.Sql;

namespace Neznayka
{
    /// <summary>
    /// Collects the columns of each CREATE UNIQUE INDEX.
    /// </summary>
    internal class CheckUniqueIndexHasNoNullColumnsVisitor : TSqlConcreteFragmentVisitor
    {
        private List<ColumnWithSortOrder> _objects;
        public CheckUniqueIndexHasNoNullColumnsVisitor()
        {
            _objects = new List<ColumnWithSortOrder>();
        }

        public List<ColumnWithSortOrder> Objects
        {
            get
            {
                return _objects;
            }
        }

        public override void ExplicitVisit(CreateIndexStatement node)
        {
            if (node.Unique)
            {
                // Every unique index adds its columns to the same list, so a column that appears
                // in two unique indexes is listed twice.
                _objects.AddRange(node.Columns);
            }
        }
    }
}
