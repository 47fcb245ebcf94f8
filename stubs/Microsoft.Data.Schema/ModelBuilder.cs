// Stand-in for the host's model building (the Visual Studio 2010 Database Edition host is not to
// be had): loads .sql scripts into a SqlSchemaModel, parsing them with the served
// Microsoft.SqlServer.TransactSql.ScriptDom package.
namespace Microsoft.Data.Schema.ModelBuilder
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Microsoft.Data.Schema.SchemaModel;
    using Microsoft.Data.Schema.ScriptDom.Sql;
    using Microsoft.Data.Schema.Sql.SchemaModel;
    using Dom = Microsoft.SqlServer.TransactSql.ScriptDom;

    public static class SqlModelBuilder
    {
        private const string DefaultSchema = "dbo";

        /// <summary>
        /// Each top-level CREATE of a file becomes an element whose script fragment is that
        /// statement; a script that does not parse throws, naming file, line and message. The ALTER
        /// TABLE statements of all the files are read after their other statements.
        /// </summary>
        public static SqlSchemaModel Load(params string[] files)
        {
            SqlSchemaModel model = new SqlSchemaModel();
            List<Tuple<Loader, Dom.TSqlStatement>> statements = new List<Tuple<Loader, Dom.TSqlStatement>>();
            foreach (string file in files)
            {
                IList<Dom.ParseError> errors;
                Dom.TSqlFragment script;
                using (StreamReader reader = new StreamReader(file))
                {
                    script = new Dom.TSql100Parser(true).Parse(reader, out errors);
                }

                if (errors.Count > 0)
                {
                    throw new InvalidDataException(string.Format("{0}({1},{2}): {3}", file, errors[0].Line, errors[0].Column, errors[0].Message));
                }

                Dictionary<Dom.TSqlFragment, TSqlFragment> map = new Dictionary<Dom.TSqlFragment, TSqlFragment>();
                FragmentConverter.Convert(script, map);
                Loader loader = new Loader(model, new SourceInformation { SourceName = file }, map);
                statements.AddRange(((Dom.TSqlScript)script).Batches.SelectMany(batch => batch.Statements).Select(statement => Tuple.Create(loader, statement)));
            }

            foreach (Tuple<Loader, Dom.TSqlStatement> statement in statements.OrderBy(pair => pair.Item2 is Dom.AlterTableAddTableElementStatement))
            {
                statement.Item1.Add(statement.Item2);
            }

            return model;
        }

        private class Loader
        {
            private readonly SqlSchemaModel _model;
            private readonly ISourceInformation _source;
            private readonly Dictionary<Dom.TSqlFragment, TSqlFragment> _map;

            public Loader(SqlSchemaModel model, ISourceInformation source, Dictionary<Dom.TSqlFragment, TSqlFragment> map)
            {
                _model = model;
                _source = source;
                _map = map;
            }

            public void Add(Dom.TSqlStatement statement)
            {
                switch (statement)
                {
                    case Dom.CreateTableStatement create:
                        AddTable(create);
                        break;
                    case Dom.AlterTableAddTableElementStatement alter:
                        SqlTable table = _model.GetElements<SqlTable>().FirstOrDefault(t =>
                            IsOfTable(t, SchemaOf(alter.SchemaObjectName), alter.SchemaObjectName.BaseIdentifier.Value));
                        if (table != null)
                        {
                            foreach (Dom.UniqueConstraintDefinition key in alter.Definition.TableConstraints.OfType<Dom.UniqueConstraintDefinition>())
                            {
                                AddKey(table, key, key.Columns.Select(ColumnName));
                            }
                        }

                        break;
                    case Dom.CreateIndexStatement index:
                        AddElement(new SqlIndex { IsClustered = index.Clustered == true }, index, SchemaOf(index.OnName), index.OnName.BaseIdentifier.Value, index.Name.Value);
                        break;
                    case Dom.CreateProcedureStatement procedure:
                        AddElement(new SqlProcedure(), procedure, procedure.ProcedureReference.Name);
                        break;
                    case Dom.CreateFunctionStatement function:
                        SqlModelElement element = function.ReturnType is Dom.SelectFunctionReturnType ? new SqlTableValuedFunction()
                            : function.ReturnType is Dom.TableValuedFunctionReturnType ? new SqlMultiStatementTableValuedFunction()
                            : new SqlFunction();
                        AddElement(element, function, function.Name);
                        break;
                    case Dom.CreateTriggerStatement trigger:
                        AddElement(new SqlTrigger(), trigger, trigger.Name);
                        break;
                    case Dom.CreateViewStatement view:
                        AddElement(new SqlView(), view, view.SchemaObjectName);
                        break;
                }
            }

            /// <summary>
            /// The table, its non-computed columns (nullable unless NOT NULL or in the primary key)
            /// and its PRIMARY KEY and UNIQUE constraints.
            /// </summary>
            private void AddTable(Dom.CreateTableStatement create)
            {
                string schema = SchemaOf(create.SchemaObjectName);
                string name = create.SchemaObjectName.BaseIdentifier.Value;
                SqlTable table = AddElement(new SqlTable(), create, schema, name);
                foreach (Dom.ColumnDefinition column in create.Definition.ColumnDefinitions)
                {
                    if (column.ComputedColumnExpression == null)
                    {
                        bool notNull = column.Constraints.OfType<Dom.NullableConstraintDefinition>().Any(c => !c.Nullable);
                        AddElement(new SqlSimpleColumn { IsNullable = !notNull }, column, schema, name, column.ColumnIdentifier.Value);
                    }

                    foreach (Dom.UniqueConstraintDefinition key in column.Constraints.OfType<Dom.UniqueConstraintDefinition>())
                    {
                        AddKey(table, key, new[] { column.ColumnIdentifier.Value });
                    }
                }

                foreach (Dom.UniqueConstraintDefinition key in create.Definition.TableConstraints.OfType<Dom.UniqueConstraintDefinition>())
                {
                    AddKey(table, key, key.Columns.Select(ColumnName));
                }
            }

            /// <summary>
            /// A PRIMARY KEY is clustered unless NONCLUSTERED and makes its columns NOT NULL; a
            /// UNIQUE constraint is nonclustered unless CLUSTERED.
            /// </summary>
            private void AddKey(SqlTable table, Dom.UniqueConstraintDefinition key, IEnumerable<string> columns)
            {
                string schema = table.Name.Parts[0];
                string name = key.ConstraintIdentifier == null ? string.Empty : key.ConstraintIdentifier.Value;
                if (key.IsPrimaryKey)
                {
                    AddElement(new SqlPrimaryKeyConstraint { IsClustered = key.Clustered != false, DefiningTable = table }, key, schema, name);
                    foreach (SqlSimpleColumn column in _model.GetElements<SqlSimpleColumn>().Where(c =>
                        IsOfTable(c, schema, table.Name.Parts[1]) && columns.Contains(c.Name.Parts[2], _model.Comparer)))
                    {
                        column.IsNullable = false;
                    }
                }
                else
                {
                    AddElement(new SqlUniqueConstraint { IsClustered = key.Clustered == true, DefiningTable = table }, key, schema, name);
                }
            }

            private T AddElement<T>(T element, Dom.TSqlFragment definition, Dom.SchemaObjectName name)
                where T : SqlModelElement
            {
                return AddElement(element, definition, SchemaOf(name), name.BaseIdentifier.Value);
            }

            private T AddElement<T>(T element, Dom.TSqlFragment definition, params string[] nameParts)
                where T : SqlModelElement
            {
                element.Name = new ModelIdentifier(nameParts);
                element.Model = _model;
                element.PrimarySource = _source;
                element.Fragment = _map[definition];
                _model.Add(element);
                return element;
            }

            /// <summary>
            /// Whether the element's name starts with the given schema and table.
            /// </summary>
            private bool IsOfTable(SqlModelElement element, string schema, string table)
            {
                return _model.Comparer.Equals(element.Name.Parts[0], schema) && _model.Comparer.Equals(element.Name.Parts[1], table);
            }

            private static string SchemaOf(Dom.SchemaObjectName name)
            {
                return name.SchemaIdentifier == null ? DefaultSchema : name.SchemaIdentifier.Value;
            }

            private static string ColumnName(Dom.ColumnWithSortOrder column)
            {
                return column.Column.MultiPartIdentifier.Identifiers.Last().Value;
            }
        }
    }
}
