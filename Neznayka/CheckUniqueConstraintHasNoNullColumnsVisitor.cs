using System.Collections.Generic;
using Microsoft.Data.Schema.ScriptDom.Sql;

namespace Neznayka
{
    /// <summary>
    /// Collects the columns of each UNIQUE constraint; a PRIMARY KEY's columns are left out.
    /// </summary>
    internal class CheckUniqueConstraintHasNoNullColumnsVisitor : TSqlConcreteFragmentVisitor
    {
        private List<ColumnWithSortOrder> _objects;
        public CheckUniqueConstraintHasNoNullColumnsVisitor()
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

        public override void ExplicitVisit(UniqueConstraint node)
        {
            if (!node.IsPrimaryKey)
            {
                _objects.AddRange(node.Columns);
            }
        }
    }
}
