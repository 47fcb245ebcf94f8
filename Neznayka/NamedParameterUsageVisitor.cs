using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Data.Schema;
using Microsoft.Data.Schema.ScriptDom;
using Microsoft.Data.Schema.ScriptDom.Sql;

namespace Neznayka
{
    /// <summary>
    /// Parse tree visitor that collects the variables used as named parameters in procedure calls
    /// </summary>
    internal class NamedParameterUsageVisitor : TSqlConcreteFragmentVisitor
    {
        /// <summary>
        /// A variable appears once for each call that names it, so duplicates are kept.
        /// </summary>
        private List<Literal>_targets;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedParameterUsageVisitor"/> class.
        /// </summary>
        public NamedParameterUsageVisitor()
        {
            _targets = new List<Literal>();
        }

        /// <summary>
        /// Gets the list of named parameters used in procedure calls
        /// </summary>
        /// <value>The list of named parameters</value>
        public List<Literal> NamedParameters
        {
            get
            {
                return _targets;
            }
        }

        public override void ExplicitVisit(ExecuteParameter node)
        {
            // The visitor framework passes only non-null nodes; this checks that in debug builds.
            Debug.Assert(node != null, "node");

            // This is the parameter name on the left of "@p = value", not the value passed;
            // positional arguments have none and are skipped.
            Literal parameter = node.Variable;

            if ((parameter != null) && (parameter.LiteralType == LiteralType.Variable))
            {
                _targets.Add(parameter);
            }
        }
    }
}
