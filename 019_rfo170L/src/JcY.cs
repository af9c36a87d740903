using System;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>
	/// Custom Parsing state class.
	/// </summary>
    internal class JcY
    {
		/// <summary>
		/// The first table of the join.
		/// </summary>
		public EvdeFen.Sql.SqlTable x;
		/// <summary>
		/// The second table of the join.
		/// </summary>
		public EvdeFen.Sql.SqlTable N;
		/// <summary>
		/// The join type in SqlType.
		/// </summary>
		public EvdeFen.Sql.JoinType L;
		/// <summary>
		/// The parsed join string.
		/// </summary>
		public string f;
		/// <summary>
		/// The join alias.
		/// </summary>
		public string U;
		/// <summary>
		/// Boolean value when it is possible to push the join down to the server.
		/// </summary>
		public bool R = false;
		/// <summary>
		/// Boolean value returned if the tables match the reltionship.
		/// </summary>
		public bool K = false;
		/// <summary>
		/// Boolean value returned if both tables are the same schema.
		/// </summary>
		public bool g = false;
    }
}
