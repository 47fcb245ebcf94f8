using System.Collections.Generic;

using Microsoft.Data.Schema.ScriptDom;
using Microsoft.Data.Schema.ScriptDom.Sql;


namespace Neznayka
{
    /// <summary>
    /// Parse tree visitor that determines the variables that are assigned values.
    /// </summary>
    internal class VariableAssignmentVisitor : TSqlConcreteFragmentVisitor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableAssignmentVisitor"/> class.
        /// </summary>
        public VariableAssignmentVisitor()
        {
            _targets = new List<Literal>();
        }

        /// <summary>
        /// Gets the list of target variables that are assigned values.
        /// </summary>
        /// <value>The list of variables that are assigned values.</value>
        public List<Literal> VariableAssignments
        {
            get { return _targets; }
        }

        /// <summary>
        /// Only OUTPUT arguments count as assignments, since the callee writes them back to the
        /// caller's variable.
        /// </summary>
        public override void ExplicitVisit(ExecuteParameter node)
        {
            if (node.IsOutput)
            {
                Literal literal = node.ParameterValue as Literal;
                // Constants and other expressions passed as OUTPUT are skipped; only variable
                // literals are collected.
                if (literal != null && literal.LiteralType == LiteralType.Variable)
                {
                    // Add only variables as targets
                    _targets.Add(literal);
                }
            }
        }

        public override void ExplicitVisit(SetVariableStatement node)
        {
            if ((node.VariableName != null) && node.VariableName.LiteralType == LiteralType.Variable)
            {
                // Add only variables as targets
                _targets.Add(node.VariableName);
            }
        }

        public override void ExplicitVisit(SelectSetVariable node)
        {
            if ((node.VariableName != null) && node.VariableName.LiteralType == LiteralType.Variable)
            {
                // Add only variables as targets
                _targets.Add(node.VariableName);
            }
        }

        public override void ExplicitVisit(ExecuteStatement node)
        {
            // Covers "EXEC @ret = proc", where the return code is written to @ret; an empty name
            // is skipped.
            if ((node.Variable != null)
                && (node.Variable.LiteralType == LiteralType.Variable)
                && (!string.IsNullOrEmpty(node.Variable.Value)))
            {
                // Add the retval as a variable assignment
                _targets.Add(node.Variable);
            }

            // Walk through the children of the node explicitly so that
            // assignments nested inside the statement are found too.
            node.AcceptChildren(this);
        }

        public override void ExplicitVisit(AssignmentSetClause node)
        {
            if ((node.Variable != null) && (node.Variable.LiteralType == LiteralType.Variable))
            {
                // Add only variables as targets
                _targets.Add(node.Variable);
            }
        }

        public override void ExplicitVisit(FetchCursorStatement node)
        {
            // Add only variables as targets
            if (node.IntoVariables != null)
            {
                // Only the variable entries in the INTO list are collected; IntoVariables may be
                // null when there is no INTO.
                foreach (Literal literal in node.IntoVariables)
                {
                    if (literal.LiteralType == LiteralType.Variable)
                    {
                        _targets.Add(literal);
                    }
                }
            }
        }

        /// <summary>
        /// BEGIN DIALOG writes the new conversation handle into this variable.
        /// </summary>
        public override void ExplicitVisit(BeginDialogStatement node)
        {
            if ((node.Handle != null) && node.Handle.LiteralType == LiteralType.Variable)
            {
                // Add only variables as targets
                _targets.Add(node.Handle);
            }
        }

        public override void ExplicitVisit(ReceiveStatement node)
        {
            if (node.SelectElements != null)
            {
                foreach (TSqlFragment fragment in node.SelectElements)
                {
                    SelectSetVariable setVariable = fragment as SelectSetVariable;
                    if (setVariable != null)
                    {
                        // Each "@v = column" item in a RECEIVE select list is collected; other
                        // select items are ignored.
                        _targets.Add(setVariable.VariableName);
                    }
                }
            }
        }

        /// <summary>
        /// List of variables that are assigned values.
        /// </summary>
        private List<Literal> _targets;
    }
}
