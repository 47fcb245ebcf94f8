#pragma warning disable 1591
namespace SolbeFen
{
	using System.Collections.Generic;
	using Microsoft.Data.Schema.ScriptDom.Sql;

	/// <summary>
	/// Collects every variable written by SET, SELECT assignment, EXEC return value, UPDATE SET
	/// clauses and OUTPUT parameters.
	/// </summary>
	internal class UpdatedVariableVisitor : TSqlConcreteFragmentVisitor
	{
		private List<SQLExpressionDependency> _targets;

		public UpdatedVariableVisitor()
		{
			_targets = new List<SQLExpressionDependency>();
		}

		public List<SQLExpressionDependency> SetVariables
		{
			get { return _targets; }
		}

		public override void ExplicitVisit(ExecuteParameter node)
		{
			// An OUTPUT argument is treated as written by the call, with no dependencies recorded.
			if (node.IsOutput)
			{
				Literal literal = node.ParameterValue as Literal;
				if (literal != null && literal.LiteralType == LiteralType.Variable)
				{
					SQLExpressionDependency exp = new SQLExpressionDependency(literal);
					_targets.Add(exp);
				}
			}
		}

		/// <summary>
		/// visits the sql statement of type set variable statement
		/// </summary>
		public override void ExplicitVisit(SetVariableStatement node)
		{
			// Only variable targets are recorded; the right side, if any (SET @c = CURSOR FOR ... has
			// none), is scanned for the variables it reads.
			if (node.VariableName != null && node.VariableName.LiteralType == LiteralType.Variable)
			{
				SQLExpressionDependency exp = new SQLExpressionDependency(node.VariableName);

				VariableUsageVisitor variableUsageVisitor = new VariableUsageVisitor();
				if (node.Expression != null)
					node.Expression.Accept(variableUsageVisitor);
				List<Literal> dependencies = variableUsageVisitor.VariableReferences;

				exp.addDependencies(dependencies);
				_targets.Add(exp);
			}
		}

		/// <summary>
		/// visits the sql statement of type select parameter statement
		/// </summary>
		public override void ExplicitVisit(SelectSetVariable node)
		{
			if (node.VariableName != null && node.VariableName.LiteralType == LiteralType.Variable)
			{
				SQLExpressionDependency exp = new SQLExpressionDependency(node.VariableName);

				VariableUsageVisitor variableUsageVisitor = new VariableUsageVisitor();
				node.Expression.Accept(variableUsageVisitor);
				List<Literal> dependencies = variableUsageVisitor.VariableReferences;

				exp.addDependencies(dependencies);
				_targets.Add(exp);
			}
		}

		/// <summary>
		/// visits the sql statement of type Execute function 
		/// </summary>
		public override void ExplicitVisit(ExecuteStatement node)
		{
			// Records the variable receiving the return value, as in EXEC @rc = proc.
			if (node.Variable != null && node.Variable.LiteralType == LiteralType.Variable &&
					!string.IsNullOrEmpty(node.Variable.Value))
			{
				SQLExpressionDependency exp = new SQLExpressionDependency(node.Variable);
				_targets.Add(exp);
			}

			// Children are still visited so OUTPUT arguments of this call are recorded too.
			node.AcceptChildren(this);
		}

		/// <summary>
		/// visits the sql statement of type assignment 
		/// </summary>
		public override void ExplicitVisit(AssignmentSetClause node)
		{
			// Covers UPDATE ... SET @v = expr, where the variable takes a value from each updated
			// row.
			if (node.Variable != null && node.Variable.LiteralType == LiteralType.Variable)
			{
				SQLExpressionDependency exp = new SQLExpressionDependency(node.Variable);

				VariableUsageVisitor variableUsageVisitor = new VariableUsageVisitor();
				node.NewValue.Accept(variableUsageVisitor);
				List<Literal> dependencies = variableUsageVisitor.VariableReferences;

				exp.addDependencies(dependencies);
				_targets.Add(exp);
			}
		}
	}
}
#pragma warning restore 1591
