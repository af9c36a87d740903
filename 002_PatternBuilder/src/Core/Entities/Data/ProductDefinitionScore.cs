/*
 * Records where a standardization rule matched: the rule, its regular-expression text, the match's
 * start and length, and flags for match and cross along with a priority. IsExclude and Order read
 * straight through Rule, so Rule must be assigned before either is read. RuleType checks for a
 * null Rule before using it.
 */
using System;

namespace PatternBuilder.Core.Entities.Data
{
    public class ProductDefinitionScore
    {
        private StandardizationRule _rule;
        private string _regexp;
        private int _startPos;
        private int _length;
        private bool _isMatch;
        private bool _isCross;
        private int _priority;

        public ProductDefinitionScore()
        {
        }

        public StandardizationRule Rule
        {
            get
            {
                return _rule;
            }

            set
            {
                _rule = value;
            }
        }

        public string Regexp
        {
            get
            {
                return _regexp;
            }

            set
            {
                _regexp = value;
            }
        }

        public int StartPos
        {
            get
            {
                return _startPos;
            }

            set
            {
                _startPos = value;
            }
        }

        public int Length
        {
            get
            {
                return _length;
            }

            set
            {
                _length = value;
            }
        }

        /// <summary>
        /// The exclusive end of the span: StartPos 4 and Length 3 give 7, the first position past
        /// the match.
        /// </summary>
        public int FinishPos
        {
            get
            {
                return this.StartPos + this.Length;
            }
        }

        public bool IsExclude
        {
            get
            {
                return this.Rule.IsExclude;
            }
        }

        /// <summary>
        /// IsRequired is checked before IsExclude, so a rule with both set reads as "Required". A
        /// rule with neither set reads as "Primary", and no rule at all gives an empty string.
        /// </summary>
        public string RuleType
        {
            get
            {
                if (this.Rule == null)
                {
                    return String.Empty;
                }
                else if (this.Rule.IsRequired)
                {
                    return "Required";
                }
                else if (this.Rule.IsExclude)
                {
                    return "Exclude";
                }
                else
                {
                    return "Primary";
                }
            }
        }

        public bool IsMatch
        {
            get
            {
                return _isMatch;
            }

            set
            {
                _isMatch = value;
            }
        }

        public bool IsCross
        {
            get
            {
                return _isCross;
            }

            set
            {
                _isCross = value;
            }
        }

        /// <summary>
        /// Taken from the rule, unlike Priority, which is set on this score.
        /// </summary>
        public int Order
        {
            get
            {
                return Rule.Order;
            }
        }

        public int Priority
        {
            get
            {
                return _priority;
            }

            set
            {
                _priority = value;
            }
        }
    }
}
