/*
 * Walks a script and gathers, in visiting order, each CREATE or ALTER of a procedure or function
 * whose MethodSpecifier is set. All four ExplicitVisit overrides pass their statement to
 * AddIfWrapper, which fills one list that the caller reads through CLRWrappers after the walk.
 */
namespace SolbeFen
{
    using System.Collections.Generic;
    using Microsoft.Data.Schema.ScriptDom.Sql;

    /// <summary>
    /// Collects the procedures and functions whose body is an EXTERNAL NAME, the wrappers of CLR
    /// methods.
    /// </summary>
    internal class CLRWrapperVisitor : TSqlConcreteFragmentVisitor
    {
        private List<ProcedureStatementBodyBase> _targets;

        public CLRWrapperVisitor()
        {
            _targets = new List<ProcedureStatementBodyBase>();
        }

        public List<ProcedureStatementBodyBase> CLRWrappers
        {
            get { return _targets; }
        }

        public override void ExplicitVisit(CreateProcedureStatement node)
        {
            AddIfWrapper(node);
        }

        public override void ExplicitVisit(AlterProcedureStatement node)
        {
            AddIfWrapper(node);
        }

        public override void ExplicitVisit(CreateFunctionStatement node)
        {
            AddIfWrapper(node);
        }

        public override void ExplicitVisit(AlterFunctionStatement node)
        {
            AddIfWrapper(node);
        }

        private void AddIfWrapper(ProcedureStatementBodyBase node)
        {
            // A body written in T-SQL leaves MethodSpecifier null, so only EXTERNAL NAME bodies
            // are added. A routine that is both created and altered in one script is added once
            // for each statement.
            if (node.MethodSpecifier != null)
            {
                _targets.Add(node);
            }
        }
    }
}
