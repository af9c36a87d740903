using System;

namespace PatternBuilder.Storage.MsSqlStorage
{
    /// <summary>
    /// A link from a stored expression to one of its parts (table RegexpItemRelations), kept in
    /// Position order.
    /// </summary>
    public class RegexpItemRelations
    {
        public Guid Id { get; set; }

        public Guid ParentId { get; set; }

        public Guid ChildId { get; set; }

        /// <summary>
        /// Orders the parts under one ParentId.
        /// </summary>
        public int Position { get; set; }
    }
}
