/*
 * Collects CREATE TABLE and ALTER TABLE ADD statement nodes, in visit order, into the list exposed
 * by Objects.
 */
using System.Collections.Generic;
using Microsoft.Data.Schema.ScriptDom.Sql;

namespace Neznayka
{
    internal class CheckUniqueConstraintParentObjectVisitor : TSqlConcreteFragmentVisitor
    {
        private List<TSqlFragment> _objects;
        public CheckUniqueConstraintParentObjectVisitor()
        {
            _objects = new List<TSqlFragment>();
        }

        public List<TSqlFragment> Objects
        {
            get
            {
                return _objects;
            }
        }

        /// <summary>
        /// Overriding ExplicitVisit without calling the base method stops the visitor from
        /// descending into this statement's children.
        /// </summary>
        public override void ExplicitVisit(CreateTableStatement node)
        {
            _objects.Add(node);
        }
        public override void ExplicitVisit(AlterTableAddTableElementStatement node)
        {
            _objects.Add(node);
        }
    }
}
