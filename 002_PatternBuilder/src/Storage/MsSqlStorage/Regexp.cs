using System;
using PatternBuilder.BusinessLayer.RegularExpression;

namespace PatternBuilder.Storage.MsSqlStorage
{
    /// <summary>
    /// A stored regular expression (table Regexp). ProjectId is null for an expression shared by
    /// all projects; UseForMatch marks a project expression used for matching.
    /// </summary>
    public class Regexp : BaseRegularExpression
    {
        public Guid Id { get; set; }

        /// <summary>
        /// The pattern text, Expression, is inherited from BaseRegularExpression; rows where it is
        /// empty are skipped when matching.
        /// </summary>
        public string Name { get; set; }

        public Guid? ProjectId { get; set; }

        public bool UseForMatch { get; set; }
    }
}
