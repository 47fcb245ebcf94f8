/*
 * Walks a script and gathers each constraint node that has no name into one list, in visiting
 * order. All four ExplicitVisit overrides hand their node to AddIfUnnamed. PRIMARY KEY constraints
 * come through the UniqueConstraint overload, because they are UniqueConstraint nodes with
 * IsPrimaryKey set.
 */
using System.Collections.Generic;
using Microsoft.Data.Schema.ScriptDom.Sql;

namespace Neznayka
{
    /// <summary>
    /// Collects each PRIMARY KEY, UNIQUE, FOREIGN KEY, CHECK and DEFAULT constraint declared without
    /// a name.
    /// </summary>
    internal class EnforceNamedConstraintVisitor : TSqlConcreteFragmentVisitor
    {
        private List<Constraint> _constraints;
        public EnforceNamedConstraintVisitor()
        {
            _constraints = new List<Constraint>();
        }

        public List<Constraint> Constraints
        {
            get
            {
                return _constraints;
            }
        }

        public override void ExplicitVisit(UniqueConstraint node)
        {
            AddIfUnnamed(node);
        }
        public override void ExplicitVisit(ForeignKeyConstraint node)
        {
            AddIfUnnamed(node);
        }
        public override void ExplicitVisit(CheckConstraint node)
        {
            AddIfUnnamed(node);
        }
        public override void ExplicitVisit(DefaultConstraint node)
        {
            AddIfUnnamed(node);
        }

        private void AddIfUnnamed(Constraint node)
        {
            // A null ConstraintIdentifier means the constraint was written without a CONSTRAINT
            // name clause. The caller reads the gathered nodes through Constraints after the walk.
            if (node.ConstraintIdentifier == null)
            {
                _constraints.Add(node);
            }
        }
    }
}
