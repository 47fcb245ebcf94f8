/*
 * Provides two visitors over the T-SQL script tree that record variable names as Literal nodes.
 * VariableAssignmentVisitor collects variables that receive a value: OUTPUT arguments of EXECUTE,
 * SET targets, SELECT assignment targets, the return variable of EXECUTE, variables assigned in
 * SET clauses, and FETCH INTO targets. VariableDeclarationVisitor collects the name of each
 * DECLARE element. Both keep their lists in visit order and return them directly.
 */
namespace SolbeFen
{
    using Microsoft.Data.Schema.ScriptDom.Sql;

    /// <summary>
    /// VariableAssignmentVisitor 
    /// </summary>
    internal class VariableAssignmentVisitor : TSqlConcreteFragmentVisitor
    {
        System.Collections.Generic.List<Literal> _targets = null;

        public VariableAssignmentVisitor()
        {
            _targets = new System.Collections.Generic.List<Literal>();
        }

        public System.Collections.Generic.List<Literal> VariableAssignments
        {
            get
            {
                return _targets;
            }
        }

        /// <summary>
        /// Only OUTPUT arguments whose value is a plain variable literal are recorded. Constants
        /// and other expressions passed as OUTPUT are skipped.
        /// </summary>
        public override void ExplicitVisit(ExecuteParameter node)
        {
            if (node.IsOutput)
            {
                Literal literal = node.ParameterValue as Literal;
                if (literal != null)
                {
                    if (literal.LiteralType == LiteralType.Variable)
                    {
                        _targets.Add(literal);
                    }
                }
            }
        }

        /// <summary>
        /// Only the assignment target is recorded. Children are not visited, so variables on the
        /// right-hand side are not reached from here.
        /// </summary>
        public override void ExplicitVisit(SetVariableStatement node)
        {
            if (node.VariableName != null)
            {
                if (node.VariableName.LiteralType == LiteralType.Variable)
                {
                    _targets.Add(node.VariableName);
                }
            }
        }

        public override void ExplicitVisit(SelectSetVariable node)
        {
            if (node.VariableName != null)
            {
                if (node.VariableName.LiteralType == LiteralType.Variable)
                {
                    _targets.Add(node.VariableName);
                }
            }
        }

        public override void ExplicitVisit(ExecuteStatement node)
        {
            //if one statement is there, it's value can be identified by when option is true
            //when node.Variable is not a variable declaration
            if (node.Variable != null)
            {
                if ((node.Variable.LiteralType == LiteralType.Variable)
                    && !string.IsNullOrEmpty(node.Variable.Value))
                {
                    _targets.Add(node.Variable);
                }
            }            

            // Unlike the other overrides, this one recurses. That lets ExecuteParameter nodes
            // under the statement reach the OUTPUT check above; without this call they would not
            // be visited.
            node.AcceptChildren(this); //execute: since all three object are checked, use accepchilden
        }

        /// <summary>
        /// Records the Variable of a SET clause when it is a variable literal. The clause's
        /// children are not visited.
        /// </summary>
        public override void ExplicitVisit(AssignmentSetClause node)
        {
            if (node.Variable != null)
            {
                if (node.Variable.LiteralType == LiteralType.Variable)
                {
                    _targets.Add(node.Variable);
                }
            }
        }

        /// <summary>
        /// Each FETCH INTO target that is a variable is recorded. When IntoVariables is null,
        /// nothing is added.
        /// </summary>
        public override void ExplicitVisit(FetchCursorStatement node)
        {
            if (node.IntoVariables != null)
            {
                foreach (Literal variable in node.IntoVariables)
                {
                    if (variable.LiteralType == LiteralType.Variable)
                    {
                        _targets.Add(variable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// VariableDeclarationVisitor
    /// </summary>
    internal class VariableDeclarationVisitor : TSqlConcreteFragmentVisitor
    {
        System.Collections.Generic.List<Literal> _variableDeclarations;

        public VariableDeclarationVisitor()
        {
            _variableDeclarations = new System.Collections.Generic.List<Literal>();
        }

        public System.Collections.Generic.List<Literal> VariableDeclarations
        {
            get
            {
                return _variableDeclarations;
            }
        }

        /// <summary>
        /// Only the declared name is recorded, not its type or initial value. The element's
        /// children are not visited.
        /// </summary>
        public override void ExplicitVisit(DeclareVariableElement node) //declare variable: general variable declaration
        {
            _variableDeclarations.Add(node.VariableName);
        }
    }
}
