// Part of the stand-in for the T-SQL script DOM (see ScriptDom.cs): builds its nodes from the tree
// of the served Microsoft.SqlServer.TransactSql.ScriptDom parser.
namespace Microsoft.Data.Schema.ScriptDom.Sql
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Dom = Microsoft.SqlServer.TransactSql.ScriptDom;

    internal static class FragmentConverter
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> ChildProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// Converts a node and all beneath it; map receives each served node's stand-in.
        /// </summary>
        public static TSqlFragment Convert(Dom.TSqlFragment source, Dictionary<Dom.TSqlFragment, TSqlFragment> map)
        {
            return Convert(source, null, map);
        }

        private static TSqlFragment Convert(Dom.TSqlFragment source, Dom.TSqlFragment parent, Dictionary<Dom.TSqlFragment, TSqlFragment> map)
        {
            List<TSqlFragment> children = ChildrenOf(source).Select(child => Convert(child, source, map)).ToList();
            TSqlFragment node = Create(source, parent, map);
            node.StartOffset = source.StartOffset;
            node.FragmentLength = source.FragmentLength;
            node.FirstTokenIndex = source.FirstTokenIndex;
            node.LastTokenIndex = source.LastTokenIndex;
            node.Children.AddRange(children);
            map[source] = node;
            return node;
        }

        /// <summary>
        /// The child fragments of a node, each once, in source order.
        /// </summary>
        private static IEnumerable<Dom.TSqlFragment> ChildrenOf(Dom.TSqlFragment source)
        {
            PropertyInfo[] properties = ChildProperties.GetOrAdd(source.GetType(), type => type.GetProperties()
                .Where(property => property.GetIndexParameters().Length == 0 &&
                    (typeof(Dom.TSqlFragment).IsAssignableFrom(property.PropertyType) ||
                     (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(IList<>) &&
                      typeof(Dom.TSqlFragment).IsAssignableFrom(property.PropertyType.GetGenericArguments()[0]))))
                .ToArray());
            List<Dom.TSqlFragment> children = new List<Dom.TSqlFragment>();
            foreach (PropertyInfo property in properties)
            {
                object value = property.GetValue(source);
                IEnumerable values = value as IEnumerable ?? new[] { value };
                children.AddRange(values.OfType<Dom.TSqlFragment>());
            }

            return children.Distinct(ReferenceEqualityComparer.Instance).Cast<Dom.TSqlFragment>().OrderBy(child => child.StartOffset);
        }

        private static TSqlFragment Create(Dom.TSqlFragment source, Dom.TSqlFragment parent, Dictionary<Dom.TSqlFragment, TSqlFragment> map)
        {
            Func<Dom.TSqlFragment, TSqlFragment> get = fragment => fragment == null ? null : map[fragment];
            switch (source)
            {
                case Dom.VariableReference variable:
                    return new Literal { LiteralType = LiteralType.Variable, Value = variable.Name };
                case Dom.Literal literal:
                    return new Literal { LiteralType = Enum.Parse<LiteralType>(literal.LiteralType.ToString()), Value = literal.Value };
                case Dom.Identifier identifier:
                    // The names in DECLARE @v ..., DECLARE @t TABLE ... and RETURNS @t TABLE are
                    // variables; a parameter's name stays an identifier.
                    bool isVariableName = (parent is Dom.DeclareVariableElement element && !(parent is Dom.ProcedureParameter) && element.VariableName == identifier) ||
                                          (parent is Dom.DeclareTableVariableBody tableBody && tableBody.VariableName == identifier);
                    return isVariableName
                        ? new Literal { LiteralType = LiteralType.Variable, Value = identifier.Value }
                        : new Identifier { Value = identifier.Value };
                case Dom.SchemaObjectName name:
                    return new SchemaObjectName
                    {
                        Identifiers = name.Identifiers.Select(get).Cast<Identifier>().ToList(),
                        SchemaIdentifier = (Identifier)get(name.SchemaIdentifier),
                        BaseIdentifier = (Identifier)get(name.BaseIdentifier)
                    };
                case Dom.DataTypeReference dataType:
                    // CURSOR has no name in the served tree: it gets a one-part name of its kind.
                    return new DataTypeReference
                    {
                        Name = (SchemaObjectName)get(dataType.Name) ?? new SchemaObjectName
                        {
                            Identifiers = new List<Identifier> { new Identifier { Value = ((Dom.SqlDataTypeReference)dataType).SqlDataTypeOption.ToString().ToLowerInvariant() } }
                        }
                    };
                case Dom.ProcedureParameter parameter:
                    return new ProcedureParameter { Name = (Identifier)get(parameter.VariableName) };
                case Dom.DeclareVariableElement declaration:
                    return new DeclareVariableElement
                    {
                        VariableName = (Literal)get(declaration.VariableName),
                        DataType = (DataTypeReference)get(declaration.DataType),
                        InitialValue = get(declaration.Value)
                    };
                case Dom.DeclareTableVariableStatement:
                    return new DeclareTableStatement();
                case Dom.DeclareTableVariableBody body:
                    return new DeclareTableBody { VariableName = (Literal)get(body.VariableName) };
                case Dom.SetVariableStatement set:
                    // SET @c = CURSOR FOR ... has a cursor definition and no expression.
                    return new SetVariableStatement { VariableName = (Literal)get(set.Variable), Expression = get(set.Expression) };
                case Dom.SelectSetVariable select:
                    return new SelectSetVariable { VariableName = (Literal)get(select.Variable), Expression = get(select.Expression) };
                case Dom.ExecuteStatement execute:
                    return new ExecuteStatement { Variable = (Literal)get(execute.ExecuteSpecification?.Variable) };
                case Dom.ExecuteParameter parameter:
                    return new ExecuteParameter { Variable = (Literal)get(parameter.Variable), IsOutput = parameter.IsOutput, ParameterValue = get(parameter.ParameterValue) };
                case Dom.AssignmentSetClause assignment:
                    return new AssignmentSetClause { Variable = (Literal)get(assignment.Variable), NewValue = get(assignment.NewValue) };
                case Dom.FetchCursorStatement fetch:
                    return new FetchCursorStatement { IntoVariables = fetch.IntoVariables.Select(get).Cast<Literal>().ToList() };
                case Dom.BeginDialogStatement dialog:
                    return new BeginDialogStatement { Handle = (Literal)get(dialog.Handle) };
                case Dom.ReceiveStatement receive:
                    return new ReceiveStatement { SelectElements = receive.SelectElements.Select(get).ToList() };
                case Dom.CreateProcedureStatement procedure:
                    return Body(new CreateProcedureStatement(), procedure, get);
                case Dom.AlterProcedureStatement procedure:
                    return Body(new AlterProcedureStatement(), procedure, get);
                case Dom.CreateFunctionStatement function:
                    return Body(new CreateFunctionStatement { ReturnType = (FunctionReturnType)get(function.ReturnType) }, function, get);
                case Dom.AlterFunctionStatement function:
                    return Body(new AlterFunctionStatement { ReturnType = (FunctionReturnType)get(function.ReturnType) }, function, get);
                case Dom.TableValuedFunctionReturnType:
                    return new TableValuedFunctionReturnType();
                case Dom.SelectFunctionReturnType:
                    return new SelectFunctionReturnType();
                case Dom.FunctionReturnType:
                    return new FunctionReturnType();
                case Dom.CreateTableStatement table:
                    return new CreateTableStatement { SchemaObjectName = (SchemaObjectName)get(table.SchemaObjectName) };
                case Dom.AlterTableAddTableElementStatement alter:
                    return new AlterTableAddTableElementStatement { SchemaObjectName = (SchemaObjectName)get(alter.SchemaObjectName) };
                case Dom.AlterTableConstraintModificationStatement alter:
                    return new AlterTableConstraintModificationStatement { SchemaObjectName = (SchemaObjectName)get(alter.SchemaObjectName) };
                case Dom.CreateIndexStatement index:
                    return new CreateIndexStatement { Unique = index.Unique, Columns = index.Columns.Select(get).Cast<ColumnWithSortOrder>().ToList() };
                case Dom.ColumnWithSortOrder column:
                    return new ColumnWithSortOrder { ColumnIdentifier = (Identifier)get(column.Column.MultiPartIdentifier.Identifiers.Last()) };
                case Dom.UniqueConstraintDefinition unique:
                    return Named(new UniqueConstraint { IsPrimaryKey = unique.IsPrimaryKey, Columns = unique.Columns.Select(get).Cast<ColumnWithSortOrder>().ToList() }, unique, get);
                case Dom.CheckConstraintDefinition check:
                    return Named(new CheckConstraint(), check, get);
                case Dom.DefaultConstraintDefinition defaultConstraint:
                    return Named(new DefaultConstraint(), defaultConstraint, get);
                case Dom.ForeignKeyConstraintDefinition foreignKey:
                    return Named(new ForeignKeyConstraint(), foreignKey, get);
                default:
                    // Any other served node becomes a bare TSqlFragment holding only its span and
                    // children, so visitors see no type or properties for it; the real script DOM
                    // has a class for each kind of node.
                    return new TSqlFragment();
            }
        }

        private static TSqlFragment Body(ProcedureStatementBodyBase node, Dom.ProcedureStatementBodyBase source, Func<Dom.TSqlFragment, TSqlFragment> get)
        {
            node.Parameters = source.Parameters.Select(get).Cast<ProcedureParameter>().ToList();
            node.MethodSpecifier = get(source.MethodSpecifier);
            return node;
        }

        private static TSqlFragment Named(Constraint node, Dom.ConstraintDefinition source, Func<Dom.TSqlFragment, TSqlFragment> get)
        {
            node.ConstraintIdentifier = (Identifier)get(source.ConstraintIdentifier);
            return node;
        }
    }
}
