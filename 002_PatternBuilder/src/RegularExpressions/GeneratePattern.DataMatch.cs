using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PatternBuilder.BusinessLayer.Entities;
using PatternBuilder.BusinessLayer.RegularExpression.Generator;
using PatternBuilder.Storage.MsSqlStorage;

namespace PatternBuilder.RegularExpressions
{
    public partial class GeneratePattern
    {
        /// <summary>
        /// Builds the pattern from the stored expressions. Each row is split into words as in
        /// CreateRegularExpressionFromSource; every stored expression found in a word is kept in
        /// the row's ExpressionTokens, and the first one that covers the whole word stands for it
        /// in the pattern as a group, else "(.*)". The parts are joined by a separator class.
        /// Example: "M8 40" with stored "M\d+" and "\d+" gives @"(M\d+)[\s\-/]+(\d+)". Each row
        /// keeps its own Pattern; the returned pattern is that of the row with the most words
        /// (empty with no rows).
        /// </summary>
        private string CreateRegularExpressionFromDataMatch(List<Regexp> all)
        {
            char[] separators = new char[] { ' ', '-', '/' };
            // Empty expressions are dropped. The stored order is kept, and it decides which full
            // match becomes a word's best token.
            var stored = all.Where(d => !string.IsNullOrEmpty(d.Expression)).ToList();
            string result = string.Empty;
            // Starts below zero so that even a row with no words sets result. The strict > keeps
            // the first of several rows with the same word count.
            int maxLenArray = -1;
            foreach (ValueExpression valuses in this.ValuesExpression)
            {
                var words = valuses.ExpressionString.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                valuses.WordSplit = words.ToList();
                valuses.ExpressionTokens = new List<RegexpMatchedExpression>();
                valuses.BestExpressionTokens = new List<RegexpMatchedExpression>();
                var parts = new List<string>();
                for (int i = 0; i < words.Length; i++)
                {
                    RegexpMatchedExpression best = null;
                    foreach (var regexp in stored)
                    {
                        // Case is ignored. A pattern that runs past one second throws
                        // RegexMatchTimeoutException, which is not caught here.
                        var match = Regex.Match(words[i], regexp.Expression, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
                        if (!match.Success)
                        {
                            continue;
                        }

                        // A partial match still becomes a token but is not equal: "M8x" against
                        // "M\d+" gives MatchedResult "M8" and IsEqual false.
                        var token = new RegexpMatchedExpression { Position = i, Expression = regexp, MatchedResult = match.Value, IsEqual = match.Value == words[i] };
                        valuses.ExpressionTokens.Add(token);
                        if (best == null && token.IsEqual)
                        {
                            best = token;
                        }
                    }

                    if (best != null)
                    {
                        valuses.BestExpressionTokens.Add(best);
                    }
                    // The stored expression is inserted as written, so its own groups also count
                    // in the pattern's group numbering.
                    parts.Add(best != null ? "(" + best.Expression.Expression + ")" : "(.*)");
                }

                // The separator class matches runs of the same characters the split used: "M8 -
                // 40" is two words, and "[\s\-/]+" spans " - ".
                valuses.Pattern = string.Join(@"[\s\-/]+", parts);
                if (words.Length > maxLenArray)
                {
                    maxLenArray = words.Length;
                    result = valuses.Pattern;
                }
            }

            return result;
        }
    }
}
