// Stand-in for the INI reader of the Nini library (not served by NuGet): reads [section] headers,
// key = value lines and ; comments.
namespace Nini.Ini
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class IniDocument
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniDocument(string filePath)
        {
            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(filePath))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!_sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        _sections.Add(name, section);
                    }
                }
                else if (section != null && line.Contains("="))
                {
                    int separator = line.IndexOf('=');
                    section[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The keys and values of each section, by section name.
        /// </summary>
        public IDictionary<string, Dictionary<string, string>> Sections
        {
            get { return _sections; }
        }
    }
}
