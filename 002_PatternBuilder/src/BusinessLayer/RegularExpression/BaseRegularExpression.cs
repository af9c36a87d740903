namespace PatternBuilder.BusinessLayer.RegularExpression
{
    /// <summary>
    /// What every regular expression item carries: its pattern text.
    /// </summary>
    public abstract class BaseRegularExpression
    {
        /// <summary>
        /// Starts as "" rather than null, but the setter accepts null.
        /// </summary>
        private string _expression = string.Empty;

        public string Expression
        {
            get { return _expression; }
            set { _expression = value; }
        }
    }
}
