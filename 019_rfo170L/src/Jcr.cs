using System;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>
	/// Object representing a join in a sql query.
	/// </summary>
    internal sealed class Jcr
    {
		/// <summary>
		///The SqlNode representing the join.
		/// </summary>
        public EvdeFen.Sql.SqlConditionNode h;
		/// <summary>
		/// The type of the join in string.
		/// </summary>
        public string A;
    }
}
