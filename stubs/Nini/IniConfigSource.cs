// Stand-in for the configuration API of the Nini library (not served by NuGet): one IConfig for
// each section of an INI file.
namespace Nini.Config
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Nini.Ini;

    public interface IConfig
    {
        int GetInt(string key, int defaultValue);

        string GetString(string key, string defaultValue);
    }

    public class IniConfigSource
    {
        private readonly Dictionary<string, IConfig> _configs = new Dictionary<string, IConfig>(StringComparer.OrdinalIgnoreCase);

        public IniConfigSource(string filePath)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> section in new IniDocument(filePath).Sections)
            {
                _configs.Add(section.Key, new IniConfig(section.Value));
            }
        }

        /// <summary>
        /// Indexing this dictionary with a section name that is not present throws
        /// KeyNotFoundException, whereas Nini's Configs indexer returns null.
        /// </summary>
        public IDictionary<string, IConfig> Configs
        {
            get { return _configs; }
        }

        private class IniConfig : IConfig
        {
            private readonly Dictionary<string, string> _values;

            public IniConfig(Dictionary<string, string> values)
            {
                _values = values;
            }

            public int GetInt(string key, int defaultValue)
            {
                string value;
                return _values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
            }

            public string GetString(string key, string defaultValue)
            {
                string value;
                return _values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }
    }
}
