using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PatternBuilder.BusinessLayer.RegularExpression.Generator;

namespace PatternBuilder.RegularExpressions
{
    /// <summary>
    /// Token viewer: the words of a value and, per word, the stored expressions found in it, the
    /// chosen one marked.
    /// </summary>
    public class ExpressionToken : Form
    {
        private readonly ListView listTokens;

        public ExpressionToken()
        {
            listTokens = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            listTokens.Columns.Add("№", 40);
            listTokens.Columns.Add("Слово", 120);
            listTokens.Columns.Add("Выражение", 160);
            listTokens.Columns.Add("Найдено", 120);
            listTokens.Columns.Add("Лучшее", 60);

            Text = "Лексемы выражения";
            ClientSize = new System.Drawing.Size(520, 260);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(listTokens);
            Load += ExpressionToken_Load;
        }

        /// <summary>
        /// These three lists are read on Load, so set them before showing the form; a null list
        /// counts as empty.
        /// </summary>
        public List<RegexpMatchedExpression> ExpressionTokens { get; set; }

        public List<string> WordList { get; set; }

        public List<RegexpMatchedExpression> BestTokens { get; set; }

        private void ExpressionToken_Load(object sender, EventArgs e)
        {
            var words = WordList ?? new List<string>();
            var tokens = ExpressionTokens ?? new List<RegexpMatchedExpression>();
            var best = BestTokens ?? new List<RegexpMatchedExpression>();
            for (int i = 0; i < words.Count; i++)
            {
                // Position is the 0-based word index, while the № column shows it 1-based.
                var found = tokens.Where(t => t.Position == i).ToList();
                // A word with no stored expression still gets a row, with its last three columns
                // blank.
                if (found.Count == 0)
                {
                    listTokens.Items.Add(new ListViewItem(new[] { (i + 1).ToString(), words[i], string.Empty, string.Empty, string.Empty }));
                }

                foreach (var token in found)
                {
                    // One row per token found in the word. ✓ marks the tokens that BestTokens
                    // contains; CreateRegularExpressionFromDataMatch puts the same objects in both
                    // lists.
                    listTokens.Items.Add(new ListViewItem(new[]
                    {
                        (i + 1).ToString(), words[i], token.Expression != null ? token.Expression.Expression : string.Empty,
                        token.MatchedResult, best.Contains(token) ? "✓" : string.Empty
                    }));
                }
            }
        }
    }
}
