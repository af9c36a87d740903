using System.Collections.Generic;
using PatternBuilder.Core.Trees;

namespace PatternBuilder.BusinessLayer.RegularExpression.Generator
{
    /// <summary>
    /// The expression trees a pattern is generated from.
    /// </summary>
    public class RegexpBaseCollection : List<RegexpTree>
    {
        /// <summary>
        /// The list takes the trees given at construction. A null sequence throws.
        /// </summary>
        public RegexpBaseCollection(IEnumerable<RegexpTree> trees)
            : base(trees)
        {
        }
    }
}
