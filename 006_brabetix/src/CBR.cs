using System;

namespace brabetix
{
	/// <summary>
	/// Table information class.
	/// </summary>
	internal sealed class CBR
	 {

        public string n;		//table name
        public string u;		//catalog name
        public string j;		//schema name
        public string V;		//preferred name

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public CBR()
		 {
			n = "";
            u = "";
            j = "";
            V = "";
         }

		/// <summary>
		/// Constructor where actual and preferred table names are the same.
		/// </summary>
		/// <param name="tableName">table name</param>
        public CBR(string tableName)
		 {
			n = tableName;
            u = "";
            j = "";
            V = tableName;
         }

		/// <summary>
		/// Constructor where actual and preferred table names are different.
		/// </summary>
		/// <param name="catalogName">catalog name</param>
		/// <param name="schemaName">schema name</param>
		/// <param name="tableName">table name</param>
		/// <param name="tableNameSanitized">table name sanitized</param>
		public CBR(string catalogName, string tableName, string schemaName, string tableNameSanitized)
		 {
			// Argument order is catalog, table, schema, then preferred name, which differs from
			// the order of the fields.
			n = tableName;
			u = catalogName;
			j = schemaName;
			V = tableNameSanitized;
		 }

		/// <summary>
		/// Get fully qualified table name.
		/// </summary>
		/// <returns>fully qualified table name</returns>
        public string P()
         {
			// Worked example: schema "dbo", table "Orders" gives "dbo/Orders"; schema "dbo/" gives
			// the same without a doubled slash; empty schema gives "Orders". The catalog is never
			// part of this name.
			string name = n;
            if (j.Length > 0 && !j.EndsWith("/"))
                name = "/" + name;
            name = j + name;
			return name;
		 }

		/// <summary>
		/// Is this the name of this table?
		/// </summary>
		/// <param name="name">name to test</param>
		/// <returns>true if name is name of table, otherwise false</returns>
        public bool x(string name)
         {
            // A match on the preferred name, the actual name or the schema-qualified name counts,
            // so a caller may pass any of these forms.
            return (CDy.b(V, name) || CDy.b(n, name) || CDy.b(name, P()));
		 }
	}
}
