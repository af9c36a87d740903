using System;
using PatternBuilder.Core.DefinitionHierarchy;

namespace PatternBuilder.Core.Trees
{
    /// <summary>
    /// A stored expression as a tree: the root node holds the expression, its children the
    /// expressions it is built from.
    /// </summary>
    public class RegexpTree
    {
        /// <summary>
        /// Null until CreateItem is called.
        /// </summary>
        private RegexpNode _root;

        public RegexpNode Root
        {
            get { return _root; }
        }

        /// <summary>
        /// Starts the tree afresh with a root node for the given expression (none by default).
        /// </summary>
        public RegexpNode CreateItem(Guid regexpId = default(Guid), string expression = "")
        {
            // Replaces any earlier root, which drops the old node and its children from the tree.
            _root = new RegexpNode(regexpId, expression);
            return _root;
        }
    }
}
