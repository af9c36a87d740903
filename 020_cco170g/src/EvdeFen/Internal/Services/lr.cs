using System;
using System.Collections.Generic;
using EvdeFen.Internal.System;
using Newtonsoft.Json.Linq;

namespace EvdeFen.Internal.Services
{
    /// <summary>
    /// Reads a JSON document into rows. Each row path ("/json/records/", "/json/*") gives a row per
    /// node (per item when the node is an array); with no row path the whole document is one row.
    /// Mapped paths (path to column name) become the named columns; with automatic columns every
    /// member of the row's node also becomes a column.
    /// </summary>
    internal class lr
    {
        private lMz map = null;
        private llA<String> rowPaths = new llA<String>();
        private bool autoColumns = true;
        private bool lowerCaseNames = true;
        private bool textOnly = true;
        private llA<lHs> rows = new llA<lHs>();

        public lr(lIV request)
        {
        }

        /// <summary>
        /// Whether the names of automatic columns are put in lower case (the default).
        /// </summary>
        public void B(bool lowerCase)
        {
            this.lowerCaseNames = lowerCase;
        }

        /// <summary>
        /// Whether an object or array value gives only the text of its values (the default) rather than its JSON.
        /// </summary>
        public void c(bool textOnly)
        {
            this.textOnly = textOnly;
        }

        public void l(lMz map)
        {
            this.map = map;
        }

        public void b(lMz map, llA<String> rowPaths, bool autoColumns)
        {
            if (map != null)
            {
                this.map = map;
            }
            // A null map keeps the map already set, but null row paths clear any earlier ones.
            this.rowPaths = rowPaths ?? new llA<String>();
            this.autoColumns = autoColumns;
        }

        public void K(String text)
        {
            JToken document = f.Parse(text);
            List<JToken> nodes = new List<JToken>();
            // With no row paths, an unreadable or empty document gives no rows at all.
            if (this.rowPaths.Count == 0 && document != null)
            {
                nodes.Add(document);
            }
            foreach (String path in this.rowPaths)
            {
                foreach (JToken node in f.SelectAll(document, path))
                {
                    // An array node gives one row per item unless the path ends in "*".
                    if (node is JArray && !path.EndsWith("*"))
                    {
                        nodes.AddRange((JArray)node);
                    }
                    else
                    {
                        nodes.Add(node);
                    }
                }
            }
            foreach (JToken node in nodes)
            {
                lHs row = new lHs();
                // Only object nodes get automatic columns; a scalar or array node gives a row with
                // mapped columns only.
                if (this.autoColumns && node is JObject)
                {
                    foreach (JProperty member in ((JObject)node).Properties())
                    {
                        // ToLower follows the current culture, so names can differ between
                        // machines with different cultures.
                        row.Qd(this.lowerCaseNames ? member.Name.ToLower() : member.Name, f.Text(member.Value, this.textOnly));
                    }
                }
                // Mapped columns are set after the automatic ones, so a mapped name replaces an
                // automatic column of the same name in any letter case.
                if (this.map != null)
                {
                    foreach (KeyValuePair<String, Object> column in this.map)
                    {
                        List<JToken> found = f.SelectAll(document, column.Key);
                        if (found.Count > 0)
                        {
                            row.Qd(column.Value.ToString(), f.Text(found[0], this.textOnly));
                        }
                    }
                }
                // Rows add up across calls; nothing clears them between documents.
                this.rows.Add(row);
            }
        }

        public llA<lHs> N()
        {
            return this.rows;
        }
    }
}
