// Stand-in for the T-SQL script DOM of the Visual Studio 2010 Database Edition code analysis API
// (not served by NuGet): the node classes and members the rules use. The nodes are built from the
// tree of the served Microsoft.SqlServer.TransactSql.ScriptDom parser (see FragmentConverter).
namespace Microsoft.Data.Schema.ScriptDom
{
    public interface IScriptFragment
    {
    }
}

namespace Microsoft.Data.Schema.ScriptDom.Sql
{
    using System.Collections.Generic;

    /// <summary>
    /// A node of the script: offsets and token indexes are relative to the whole file; its children
    /// are its child fragments in source order.
    /// </summary>
    public class TSqlFragment : IScriptFragment
    {
        private readonly List<TSqlFragment> _children = new List<TSqlFragment>();

        public int StartOffset { get; set; }

        public int FragmentLength { get; set; }

        public int FirstTokenIndex { get; set; }

        public int LastTokenIndex { get; set; }

        internal List<TSqlFragment> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// A node type that does not override this method is passed over: only its children are
        /// visited, and no ExplicitVisit is called for the node itself. In the library, every node
        /// type has its own Accept that calls the visitor. So in this stub a visitor never sees
        /// Identifier, SchemaObjectName, DataTypeReference, ProcedureParameter, ColumnWithSortOrder
        /// or any FunctionReturnType node directly.
        /// </summary>
        public virtual void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            AcceptChildren(visitor);
        }

        /// <summary>
        /// Walks the Children list instead of the node's typed properties, as the library does. A
        /// fragment held only in a property such as VariableName or Expression is therefore visited
        /// only if it was also put into Children.
        /// </summary>
        public void AcceptChildren(TSqlConcreteFragmentVisitor visitor)
        {
            foreach (TSqlFragment child in _children)
            {
                child.Accept(visitor);
            }
        }
    }

    public enum LiteralType
    {
        Integer,
        Real,
        Money,
        Binary,
        String,
        Null,
        Default,
        Max,
        Odbc,
        Identifier,
        Numeric,
        Variable
    }

    /// <summary>
    /// A constant, or a variable (LiteralType.Variable, Value "@name").
    /// </summary>
    public class Literal : TSqlFragment
    {
        public string Value { get; set; }

        public LiteralType LiteralType { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class Identifier : TSqlFragment
    {
        public string Value { get; set; }
    }

    public class SchemaObjectName : TSqlFragment
    {
        public IList<Identifier> Identifiers { get; set; }

        public Identifier SchemaIdentifier { get; set; }

        public Identifier BaseIdentifier { get; set; }
    }

    public class DataTypeReference : TSqlFragment
    {
        public SchemaObjectName Name { get; set; }
    }

    public class DeclareVariableElement : TSqlFragment
    {
        public Literal VariableName { get; set; }

        public DataTypeReference DataType { get; set; }

        public TSqlFragment InitialValue { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class DeclareTableStatement : TSqlFragment
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class DeclareTableBody : TSqlFragment
    {
        public Literal VariableName { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class ProcedureParameter : TSqlFragment
    {
        public Identifier Name { get; set; }
    }

    public class SetVariableStatement : TSqlFragment
    {
        public Literal VariableName { get; set; }

        public TSqlFragment Expression { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class SelectSetVariable : TSqlFragment
    {
        public Literal VariableName { get; set; }

        public TSqlFragment Expression { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class ExecuteStatement : TSqlFragment
    {
        /// <summary>
        /// The variable that takes the return value, as in EXEC @rc = proc.
        /// </summary>
        public Literal Variable { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class ExecuteParameter : TSqlFragment
    {
        /// <summary>
        /// The parameter name of "@p = value"; null for a positional argument.
        /// </summary>
        public Literal Variable { get; set; }

        public bool IsOutput { get; set; }

        public TSqlFragment ParameterValue { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class AssignmentSetClause : TSqlFragment
    {
        public Literal Variable { get; set; }

        public TSqlFragment NewValue { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class FetchCursorStatement : TSqlFragment
    {
        public IList<Literal> IntoVariables { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class BeginDialogStatement : TSqlFragment
    {
        public Literal Handle { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class ReceiveStatement : TSqlFragment
    {
        public IList<TSqlFragment> SelectElements { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public abstract class ProcedureStatementBodyBase : TSqlFragment
    {
        public IList<ProcedureParameter> Parameters { get; set; }

        /// <summary>
        /// The EXTERNAL NAME of a CLR body; null for a T-SQL body.
        /// </summary>
        public TSqlFragment MethodSpecifier { get; set; }
    }

    public class CreateProcedureStatement : ProcedureStatementBodyBase
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class AlterProcedureStatement : ProcedureStatementBodyBase
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public abstract class FunctionStatementBody : ProcedureStatementBodyBase
    {
        public FunctionReturnType ReturnType { get; set; }
    }

    public class CreateFunctionStatement : FunctionStatementBody
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class AlterFunctionStatement : FunctionStatementBody
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class FunctionReturnType : TSqlFragment
    {
    }

    /// <summary>
    /// RETURNS @t TABLE (...).
    /// </summary>
    public class TableValuedFunctionReturnType : FunctionReturnType
    {
    }

    /// <summary>
    /// RETURNS TABLE AS RETURN SELECT ...
    /// </summary>
    public class SelectFunctionReturnType : FunctionReturnType
    {
    }

    public class CreateTableStatement : TSqlFragment
    {
        public SchemaObjectName SchemaObjectName { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public abstract class AlterTableStatement : TSqlFragment
    {
        public SchemaObjectName SchemaObjectName { get; set; }
    }

    public class AlterTableAddTableElementStatement : AlterTableStatement
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class AlterTableConstraintModificationStatement : AlterTableStatement
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class CreateIndexStatement : TSqlFragment
    {
        public bool Unique { get; set; }

        public IList<ColumnWithSortOrder> Columns { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class ColumnWithSortOrder : TSqlFragment
    {
        /// <summary>
        /// The last identifier of the column's name.
        /// </summary>
        public Identifier ColumnIdentifier { get; set; }
    }

    public abstract class Constraint : TSqlFragment
    {
        /// <summary>
        /// The name after CONSTRAINT; null for a constraint declared without a name.
        /// </summary>
        public Identifier ConstraintIdentifier { get; set; }
    }

    /// <summary>
    /// A PRIMARY KEY (IsPrimaryKey) or UNIQUE constraint.
    /// </summary>
    public class UniqueConstraint : Constraint
    {
        public bool IsPrimaryKey { get; set; }

        public IList<ColumnWithSortOrder> Columns { get; set; }

        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class CheckConstraint : Constraint
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class DefaultConstraint : Constraint
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    public class ForeignKeyConstraint : Constraint
    {
        public override void Accept(TSqlConcreteFragmentVisitor visitor)
        {
            visitor.ExplicitVisit(this);
        }
    }

    /// <summary>
    /// Visits the nodes of a fragment: each ExplicitVisit visits the node's children unless a
    /// visitor overrides it.
    /// </summary>
    public class TSqlConcreteFragmentVisitor
    {
        public virtual void ExplicitVisit(Literal node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(DeclareVariableElement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(DeclareTableStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(DeclareTableBody node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(SetVariableStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(SelectSetVariable node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(ExecuteStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(ExecuteParameter node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(AssignmentSetClause node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(FetchCursorStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(BeginDialogStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(ReceiveStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(CreateProcedureStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(AlterProcedureStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(CreateFunctionStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(AlterFunctionStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(CreateTableStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(AlterTableAddTableElementStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(AlterTableConstraintModificationStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(CreateIndexStatement node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(UniqueConstraint node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(CheckConstraint node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(DefaultConstraint node) { node.AcceptChildren(this); }

        public virtual void ExplicitVisit(ForeignKeyConstraint node) { node.AcceptChildren(this); }
    }
}
