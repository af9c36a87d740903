using System.Text;

namespace PatternBuilder.BusinessLayer.RegularExpression.Generator
{
    /// <summary>
    /// Pieces the generator puts a pattern together from.
    /// </summary>
    public static class RegexpConstuctor
    {
        /// <summary>
        /// The expression written count times, each copy followed by the range quantifier
        /// {from,to} ({from,} when to is 0; none when both are 0). Example: ("(.*)", 0, 0, 3)
        /// gives "(.*)(.*)(.*)", and a count of 0 gives "".
        /// </summary>
        public static string AddQuantifiers(string expression, int from, int to, int count)
        {
            // A to of 0 means no upper bound. from is written as given; nothing checks that from
            // <= to.
            string quantifier = to > 0 ? "{" + from + "," + to + "}" : from > 0 ? "{" + from + ",}" : string.Empty;
            var result = new StringBuilder();
            // A count of 0 or less leaves the result empty.
            for (int i = 0; i < count; i++)
            {
                result.Append(expression).Append(quantifier);
            }

            return result.ToString();
        }

        /// <summary>
        /// Inserts a group at the position in the expression: "(?&lt;name&gt;)" when a name is
        /// given, else "()". Example: ("", @"*\s", 0) gives @"()*\s", an optional empty group
        /// followed by one white-space character.
        /// </summary>
        public static string AddGroup(string name, string expression, int position)
        {
            string group = string.IsNullOrEmpty(name) ? "()" : "(?<" + name + ">)";
            // position must lie in 0..expression.Length, else Insert throws. The name is inserted
            // as given.
            return expression.Insert(position, group);
        }
    }
}
