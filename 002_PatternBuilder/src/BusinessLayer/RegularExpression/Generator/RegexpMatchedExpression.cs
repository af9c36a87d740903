/*
 * Holds the outcome of matching one expression: a position, the BaseRegularExpression involved,
 * the matched text and an equality flag. All four properties are plain get/set wrappers over their
 * backing fields with no checks, so null values and any integer position are stored as given.
 */
namespace PatternBuilder.BusinessLayer.RegularExpression.Generator
{
    public class RegexpMatchedExpression
    {
        #region [ Fields ]

        private int position;
        private BaseRegularExpression _expression;
        private string _matchedResult;
        private bool _isEqual;

        #endregion
        #region [ Properties ]

        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        public BaseRegularExpression Expression
        {
            get { return _expression; }
            set { _expression = value; }
        }

        public string MatchedResult
        {
            get { return _matchedResult; }
            set { _matchedResult = value; }
        }

        public bool IsEqual
        {
            get { return _isEqual; }
            set { _isEqual = value; }
        }

        #endregion
    }
}
