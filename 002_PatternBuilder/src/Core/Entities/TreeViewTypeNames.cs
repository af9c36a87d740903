namespace PatternBuilder.Core.Entities
{
    /// <summary>
    /// The type names the tree view shows for its nodes.
    /// </summary>
    public static class TreeViewTypeNames
    {
        /// <summary>
        /// These are not the class names. BaseNode.TypeName gives "RegexpNode" unless it is
        /// overridden.
        /// </summary>
        public const string RegexpNode = "Regexp";
        public const string VocabularyNode = "Vocabulary";
    }
}
