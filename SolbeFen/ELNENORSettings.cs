namespace SolbeFen
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Microsoft.Data.Schema.SchemaModel;
    using Microsoft.Data.Schema.Sql.SchemaModel;
    using Nini.Config;

    /// <summary>
    /// The rules' settings, read from ELNENORSettings.ini beside this assembly, and the caches of
    /// the model's columns, indexes and keys that the table rules share.
    /// </summary>
    public static class ELNENORSettings
    {
        private const string SettingsFileName = "ELNENORSettings.ini";
        private const string SectionName = "ELNENOR";

        private static Dictionary<string, List<ISqlSimpleColumn>> _tableColumns = new Dictionary<string, List<ISqlSimpleColumn>>();

        public static int MinimumVariableNameLength { get; private set; }

        /// <summary>
        /// The lower-cased type names of ExcludedVariableTypesForNameLengthRule.
        /// </summary>
        public static string[] ExcludedVariableTypesForNameLengthRule { get; private set; }

        public static bool ExcludedVariableTypesForNameLengthRuleIncludesTable { get; private set; }

        public static List<ISqlIndex> Indexes { get; private set; }

        public static List<ISqlPrimaryKeyConstraint> PrimaryKeys { get; private set; }

        public static List<ISqlUniqueConstraint> UniqueConstraints { get; private set; }

        public static void LoadSettings()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(ELNENORSettings).Assembly.Location), SettingsFileName);
            IConfig config = new IniConfigSource(path).Configs[SectionName];
            MinimumVariableNameLength = config.GetInt("MinimumVariableNameLength", 3);
            ExcludedVariableTypesForNameLengthRule = config.GetString("ExcludedVariableTypesForNameLengthRule", "cursor")
                .ToLower().Split(',').Select(type => type.Trim()).Where(type => type.Length > 0).ToArray();
            ExcludedVariableTypesForNameLengthRuleIncludesTable = ExcludedVariableTypesForNameLengthRule.Contains("table");
        }

        /// <summary>
        /// Groups the model's columns by "schema.table", compared with SqlComparer.
        /// </summary>
        public static void RefreshColumnCache(ModelStore model)
        {
            _tableColumns = model.GetElements<ISqlSimpleColumn>()
                .GroupBy(column => column.Name.Parts[0] + "." + column.Name.Parts[1], SqlComparer.Comparer)
                .ToDictionary(group => group.Key, group => group.ToList(), SqlComparer.Comparer);
        }

        /// <summary>
        /// The columns of the table named "schema.table"; none for a table not in the cache.
        /// </summary>
        public static IEnumerable<ISqlSimpleColumn> tableColumns(string schemaAndTable)
        {
            List<ISqlSimpleColumn> columns;
            return _tableColumns.TryGetValue(schemaAndTable, out columns) ? columns : new List<ISqlSimpleColumn>();
        }

        public static void RefreshConstraintsAndIndexesCache(ModelStore model)
        {
            Indexes = model.GetElements<ISqlIndex>().ToList();
            PrimaryKeys = model.GetElements<ISqlPrimaryKeyConstraint>().ToList();
            UniqueConstraints = model.GetElements<ISqlUniqueConstraint>().ToList();
        }
    }
}
