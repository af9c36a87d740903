using PatternBuilder.Core.Entities.Data.PropertyObjects;

namespace PatternBuilder.Core.Helpers
{
    public static class RegexHelper
    {
        /// <summary>
        /// Adds the quantifier of the properties to the expression (made lazy when Greedy is off),
        /// then wraps it in a named group when AddName is set. An expression longer than one
        /// character or escape is grouped first so the quantifier applies to all of it. Example:
        /// "\d" with OneOrMore and group "num" gives "(?&lt;num&gt;\d+)". An empty expression is
        /// returned as it is.
        /// </summary>
        public static string ApplyRegexPropertiesToRegex(string expression, RegexProperties properties)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return expression;
            }

            string result = expression;
            string quantifier = GetQuantifier(properties);
            if (quantifier.Length > 0)
            {
                // One character, or a backslash plus one character, takes the quantifier directly.
                // Anything longer is wrapped in a non-capturing group. Example: "ab" with
                // ZeroOrOne gives "(?:ab)?".
                bool single = result.Length == 1 || (result.Length == 2 && result[0] == '\\');
                // A trailing "?" makes the quantifier lazy. Example: "a" with OneOrMore and Greedy
                // off gives "a+?".
                result = (single ? result : "(?:" + result + ")") + quantifier + (properties.Greedy ? string.Empty : "?");
            }

            // AddName with an empty GroupName adds no group. The name is inserted unescaped.
            if (properties.AddName && !string.IsNullOrEmpty(properties.GroupName))
            {
                result = "(?<" + properties.GroupName + ">" + result + ")";
            }

            return result;
        }

        private static string GetQuantifier(RegexProperties properties)
        {
            switch (properties.Quantifier)
            {
                case RegexQuantifiers.ZeroOrMore:
                    return "*";
                case RegexQuantifiers.OneOrMore:
                    return "+";
                case RegexQuantifiers.ZeroOrOne:
                    return "?";
                case RegexQuantifiers.ExactlyN:
                    // From and To are written as given. ExactlyN and AtLeastN ignore To.
                    return "{" + properties.From + "}";
                case RegexQuantifiers.AtLeastN:
                    return "{" + properties.From + ",}";
                case RegexQuantifiers.BetweenNAndM:
                    return "{" + properties.From + "," + properties.To + "}";
                default:
                    return string.Empty;
            }
        }
    }
}
