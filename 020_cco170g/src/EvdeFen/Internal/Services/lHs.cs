using System;
using System.Collections.Generic;

namespace EvdeFen.Internal.Services
{
    /// <summary>
    /// Named attributes (inputs, settings or one output row), in the order they were set; names ignore case.
    /// </summary>
    internal class lHs
    {
        /// <summary>
        /// Keeps the order in which names were first set; values holds the same names, so the two
        /// must change together.
        /// </summary>
        private List<String> names = new List<String>();
        private Dictionary<String, String> values = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The attribute's value, or null.
        /// </summary>
        public String OT(String name)
        {
            String value;
            return name != null && this.values.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The names that match the pattern, where "*" stands for any text.
        /// </summary>
        public String[] OC(String pattern)
        {
            List<String> matches = new List<String>();
            foreach (String name in this.names)
            {
                if (Matches(name, pattern))
                {
                    matches.Add(name);
                }
            }
            return matches.ToArray();
        }

        /// <summary>
        /// Sets the attribute; a null value removes it.
        /// </summary>
        public void Qd(String name, String value)
        {
            if (value == null)
            {
                if (this.values.Remove(name))
                {
                    // Removes every spelling of the name, since the dictionary treats "Id" and
                    // "ID" as one attribute.
                    this.names.RemoveAll(n => String.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                }
                return;
            }
            // A name set again in other letter case keeps its first place and first spelling, and
            // only the value changes.
            if (!this.values.ContainsKey(name))
            {
                this.names.Add(name);
            }
            this.values[name] = value;
        }

        private static bool Matches(String name, String pattern)
        {
            // Only the first "*" is a wildcard; any later "*" must appear literally.
            int star = pattern.IndexOf('*');
            if (star < 0)
            {
                return String.Equals(name, pattern, StringComparison.OrdinalIgnoreCase);
            }
            String head = pattern.Substring(0, star);
            String tail = pattern.Substring(star + 1);
            // Stops the head and tail from overlapping: "ab*ba" does not match "aba", which starts
            // with "ab" and ends with "ba" but has 3 characters, not 4.
            return name.Length >= head.Length + tail.Length
                && name.StartsWith(head, StringComparison.OrdinalIgnoreCase)
                && name.EndsWith(tail, StringComparison.OrdinalIgnoreCase);
        }
    }
}
