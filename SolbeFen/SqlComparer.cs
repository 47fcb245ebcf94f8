/*
 * Keeps one collation comparer in a shared static field so that name comparisons follow the schema
 * model's collation. The field must be set through Comparer before CompareEqual is called, and
 * VariableNameLengthRule sets it at the start of Analyze.
 */
#pragma warning disable 1591
namespace SolbeFen
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Data.Schema.SchemaModel;

    public static class SqlComparer
    {
        private static ModelCollationComparer _ModelCollationComparer;
        public static ModelCollationComparer Comparer
        {
            get { return SqlComparer._ModelCollationComparer; }
            set { SqlComparer._ModelCollationComparer = value; }
        }

        public static bool CompareEqual(string arg1, string arg2)
        {
            return _ModelCollationComparer.Compare(arg1, arg2) == 0;
        }
    }
}
#pragma warning restore 1591
