/*
 * Keeps a fixed set of fifteen characters, the regular expression metacharacters plus '/', and
 * reports whether a string contains any of them.
 */
using System.Linq;

namespace PatternBuilder.BusinessLayer.RegularExpression.Generator
{
	public static class RegexpSymbolsCatalog
	{
        #region [ Fields ]

        private static char[] _specialSymbolList = new char[]
        {
            '\\',
            '^',
            '$',
            '.',
            '*',
            '+',
            '?',
            '|',
            '(',
            ')',
            '{',
            '}',
            '[',
            ']',
            '/'
        };

        #endregion
        #region [ Members ]

        /// <summary>
        /// Returns the catalog's own array rather than a copy, so a caller that changes an element
        /// changes what ConsistSpecSymbol checks afterwards.
        /// </summary>
        public static char[] GetSpecSymbolArray()
        {
            return _specialSymbolList;
        }

        public static bool ConsistSpecSymbol(string data)
        {
            for (var i = 0; i < _specialSymbolList.Count(); i++)
            {
                // Stops at the first symbol found, so "a.b" returns true when i reaches '.'; an
                // empty string goes through all fifteen checks and returns false, and a null
                // string throws on IndexOf.
                if (data.IndexOf(_specialSymbolList[i]) > -1) return true;
            }

            return false;
        }

        #endregion
    }
}
