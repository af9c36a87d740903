namespace PatternBuilder.Core.DefinitionHierarchy
{
    /// <summary>
    /// A node of a definition hierarchy as a tree view shows it.
    /// </summary>
    public interface IHierarchyNode
    {
        /// <summary>
        /// Read-only here; BaseNode adds a setter for Name.
        /// </summary>
        string Name { get; }

        long ImageIndex { get; }
    }
}
