using System;
using System.Collections.Generic;
using System.IO;

namespace AddrCode.AccuConfiguration
{
    /// <summary>
    /// Reads an INI file: [SECTION] lines and KEY=VALUE lines. Section and key names are not
    /// case sensitive; lines starting with ';' or '#' are comments.
    /// </summary>
    public class Configuration
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Configuration(StreamReader sr)
        {
            string section = "";
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
                // "[X" without a closing bracket is not a section header and falls through to the
                // '=' test.
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                // Lines with no '=' or an empty key are ignored.
                if (eq <= 0) continue;
                // Trimmed lines hold no newline, so section and key joined by one cannot collide.
                // A repeated key overwrites the earlier one. Keys before any header go to section
                // "".
                values[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public bool FindValue(string section, string key)
        {
            return values.ContainsKey(section + "\n" + key);
        }

        public string GetValue(string section, string key)
        {
            string v;
            // A missing key and an empty value both give ""; FindValue tells them apart.
            return values.TryGetValue(section + "\n" + key, out v) ? v : "";
        }
    }
}
