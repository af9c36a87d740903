namespace PatternBuilder.Resources
{
    /// <summary>
    /// The captions of the GeneratePattern grid columns.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Each caption is a fixed literal, the same whatever the current UI culture.
        /// </summary>
        public static string SourceID
        {
            get { return "№"; }
        }

        public static string ExpressionString
        {
            get { return "Выражение"; }
        }

        public static string FoundedExpr
        {
            get { return "Найденное выражение"; }
        }

        public static string Header
        {
            get { return "Заголовок"; }
        }

        public static string SourceType
        {
            get { return "Тип источника"; }
        }
    }
}
