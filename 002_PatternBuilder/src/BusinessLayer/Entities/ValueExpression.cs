using System.Collections.Generic;
using PatternBuilder.BusinessLayer.RegularExpression.Generator;

namespace PatternBuilder.BusinessLayer.Entities
{
    /// <summary>
    /// One row of the GeneratePattern grid: a sample value, the pattern built for it, the text the
    /// pattern finds, and the tokens the value was split into.
    /// </summary>
    public class ValueExpression
    {
        /// <summary>The sample value the pattern is built from.</summary>
        public string ExpressionString { get; set; }

        /// <summary>The source data the constant part is matched against.</summary>
        public string Data { get; set; }

        /// <summary>
        /// No property here has a default, so the strings and lists start null and the flags false
        /// until assigned.
        /// </summary>
        public string HeaderType { get; set; }

        public string Pattern { get; set; }

        public string ResultString { get; set; }

        public bool UseExprAsMtch { get; set; }

        public bool NotHandled { get; set; }

        /// <summary>The words of the sample value.</summary>
        public List<string> WordSplit { get; set; }

        /// <summary>Every stored expression found in a word.</summary>
        public List<RegexpMatchedExpression> ExpressionTokens { get; set; }

        /// <summary>Per word, the stored expression chosen for the pattern.</summary>
        public List<RegexpMatchedExpression> BestExpressionTokens { get; set; }
    }
}
