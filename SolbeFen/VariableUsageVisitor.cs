namespace SolbeFen
{
    using System.Collections.Generic;
    using Microsoft.Data.Schema.ScriptDom.Sql;

    /// <summary>
    /// Collects every variable literal met, in visiting order; the name in a DECLARE counts as
    /// one of them.
    /// </summary>
    internal class VariableUsageVisitor : TSqlConcreteFragmentVisitor
    {
        private List<Literal> _targets;

        public VariableUsageVisitor()
        {
            _targets = new List<Literal>();
        }

        public List<Literal> VariableReferences
        {
            get { return _targets; }
        }

        public override void ExplicitVisit(Literal node)
        {
            if (node.LiteralType == LiteralType.Variable)
            {
                _targets.Add(node);
            }
        }
    }
}
