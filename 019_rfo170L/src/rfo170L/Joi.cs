using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>
	/// Base of the ADO operations (SELECT, ADD, UPDATE, ...): f takes the call item (L), the engine
	/// connection (j), the parsed statement (bry) and its SOQL builder (O), and starts the input of
	/// the Salesforce call (G) with the login values of the connection (Joe.M).
	/// q finds a Salesforce operation by name, r calls it.
	/// </summary>
	internal class Joi {
		protected internal cSp G;
		protected internal cQo L;
		protected internal crp S = new crp();
		protected internal JcS O;
		protected internal IDataConnection j;
		protected internal SqlParser bry;
		/// <summary>The id of the engine connection the call runs on.</summary>
		protected internal string u;

		private static readonly cJJ<string, Type> operations = new cJJ<string, Type>();

		/// <summary>
		/// Keys are lower case, and q lowercases the name, so lookups ignore case. Both query names
		/// map to JJZ.
		/// </summary>
		static Joi() {
			operations.P("salesforcequery", typeof(JJZ));
			operations.P("salesforcequerymore", typeof(JJZ));
			operations.P("salesforceaddrow", typeof(Jcl));
			operations.P("salesforceupsertrow", typeof(Jmt));
			operations.P("salesforceupdaterow", typeof(JmS));
			operations.P("salesforcedeleterow", typeof(JJm));
			operations.P("salesforcedescribeobject", typeof(JJp));
			operations.P("salesforcelistobjects", typeof(JJk));
			operations.P("salesforcelogin", typeof(JJa));
			operations.P("salesforcemerge", typeof(JJN));
			operations.P("salesforcegetdeleted", typeof(JJw));
			operations.P("salesforcegetupdated", typeof(JJi));
			operations.P("salesforcegetuserinfo", typeof(JJb));
			operations.P("salesforceadoquerybatch", typeof(JcQ));
			operations.P("salesforceconvertlead", typeof(JJo));
			operations.P("salesforceabortjob", typeof(Jcf));
			operations.P("salesforceclosejob", typeof(JcZ));
			operations.P("salesforcecreatebatch", typeof(JJc));
			operations.P("salesforcegetjob", typeof(JJt));
			operations.P("salesforcegetjobbatchids", typeof(JJr));
			operations.P("salesforcegetbatchresults", typeof(JJx));
			operations.P("salesforcegetcustomreport", typeof(JJv));
		}

		/// <summary>The Salesforce operation of a name.</summary>
		public static cm q(string name) {
			// A null name finds nothing and throws like an unknown one.
			Type type = name == null ? null : operations.U(name.ToLowerInvariant());
			if (type == null)
				throw new mw("UnknownOperation", "The operation " + name + " is not supported.");
			// Each call makes a new instance, so every registered type needs a public
			// parameterless constructor.
			return (cm)Activator.CreateInstance(type);
		}

		/// <summary>
		/// Calls op with the input for a page of rows: the rows go out as rows of the item; a row
		/// holding only the locator of the next page (rows@next) goes to the sink.
		/// </summary>
		public static void r(cm op, cQo item, cSp input, Sk sink) {
			item.KH(op, input, new Pages(item, sink));
		}

		private sealed class Pages : Sk {
			private readonly cQo item;
			private readonly Sk sink;
			public Pages(cQo item, Sk sink) { this.item = item; this.sink = sink; }
			public void TO(cSp row) {
				// When WB holds, the row is written out through item.WD; every other row goes on
				// to sink.
				if (row.WB()) item.WD();
				else sink.TO(row);
			}
		}

		/// <summary>A value of a column's extra info.</summary>
		public static string k(ColumnInfo column, string name) {
			return column.GetExtraInfo(name);
		}

		protected internal void f(cQo item) {
			L = item;
			j = (IDataConnection)item.Wa("connection");
			bry = item.Wa("parser") as SqlParser;
			G = new cSp();
			// G and S are renewed on each call so a reused operation carries no earlier input.
			S = new crp();
			u = j == null ? null : j.GetConnectionProperty("_userconnection");
			if (j != null)
				Joe.M(item, G);
			// O is only replaced when a statement was parsed; otherwise it keeps any earlier
			// builder.
			if (bry != null && bry.GetStatement() != null)
				O = new JcS(j, bry.GetStatement());
		}

		/// <summary>Whether the statement joins tables.</summary>
		protected internal bool P() {
			// P, h and s need the parser that f took from the item; without one they throw
			// NullReferenceException.
			SqlSelectStatement select = bry.GetStatement() as SqlSelectStatement;
			return select != null && select.GetJoins() != null && select.GetJoins().Size() > 0;
		}

		/// <summary>The LIMIT of the statement ("" when none).</summary>
		protected internal string h() {
			SqlSelectStatement select = bry.GetStatement() as SqlSelectStatement;
			// A negative limit means none, but LIMIT 0 is kept as "0".
			return select == null || select.GetLimit() < 0 ? "" : select.GetLimit().ToString();
		}

		/// <summary>The OFFSET of the statement ("" when none).</summary>
		protected internal string s() {
			SqlSelectStatement select = bry.GetStatement() as SqlSelectStatement;
			// Unlike the limit, an offset of 0 is treated as none.
			return select == null || select.GetOffset() <= 0 ? "" : select.GetOffset().ToString();
		}

		/// <summary>
		/// Whether a script of the connection's Location handles the method. The provider holds no
		/// script interpreter, so the built-in calls always run.
		/// </summary>
		protected internal bool d(string method, Sk sink) {
			return false;
		}

		/// <summary>Whether the Bulk API took the call; Bulk jobs are not made here, so the SOAP calls run.</summary>
		protected internal bool i(Sk sink) {
			return false;
		}

		/// <summary>Writes the rows a script returned.</summary>
		protected internal void o(crp rows) {
			foreach (cQt row in rows) {
				// Only the id of each row is written, one output row per script row.
				L.TR("id", row.g("id"));
				L.WD();
			}
		}

		/// <summary>The columns of a table.</summary>
		protected internal ColumnInfo[] w(string table) {
			return j.GetColumns(null, null, table);
		}

		/// <summary>A value as Salesforce takes it for the column (booleans and dates in XML form).</summary>
		protected internal string J(ColumnInfo column, string value) {
			if (value == null) return null;
			string type = column.GetExtraInfo("sf_type") ?? "";
			// bool.TryParse ignores case, so "TRUE" gives "true". "1" and "0" are also taken; any
			// other text, such as "yes", is passed on unchanged.
			if (crd.P(type, "boolean")) {
				bool flag;
				if (bool.TryParse(value, out flag)) return flag ? "true" : "false";
				if (value == "1" || value == "0") return value == "1" ? "true" : "false";
			}
			return value;
		}

		/// <summary>Keeps the connection id for the call.</summary>
		protected internal void y() {
			u = j.GetConnectionProperty("_userconnection");
		}

		/// <summary>The id of the connection the call runs on.</summary>
		protected internal string e() {
			return u;
		}

		/// <summary>The Metadata API fields of new columns (CREATE/ALTER TABLE).</summary>
		protected internal string x(SqlCollection<SqlColumnDefinition> columns, string objectName, ccY<string> names) {
			crZ body = new crZ();
			body.FV("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			for (SqlCollectionEnum<SqlColumnDefinition> iter = columns.GetEnumerator(); iter.MoveNext();) {
				SqlColumnDefinition column = iter.Current;
				// For example, Account with column Score gives "Account.Score__c". Names are
				// collected so y can build the update for the same fields.
				string name = objectName + "." + column.ColumnName + "__c";
				names.Add(name);
				body.FV("<metadata xsi:type=\"CustomField\"><fullName>").FV(po.ar(name)).FV("</fullName><label>")
					.FV(po.ar(column.ColumnName)).FV("</label><type>Text</type><length>255</length></metadata>");
			}
			body.FV("</createMetadata>");
			return body.ToString();
		}

		/// <summary>The Metadata API update making the new fields visible.</summary>
		protected internal string y(ccY<string> names) {
			crZ body = new crZ();
			body.FV("<updateMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			foreach (string name in names)
				body.FV("<metadata xsi:type=\"CustomField\"><fullName>").FV(po.ar(name)).FV("</fullName></metadata>");
			body.FV("</updateMetadata>");
			return body.ToString();
		}

		/// <summary>The Metadata API field of a column definition.</summary>
		protected internal void N(string fullName, SqlColumnDefinition column, crZ soap) {
			soap.FV("<fullName>").FV(po.ar(fullName)).FV("</fullName><label>").FV(po.ar(column.ColumnName)).FV("</label><type>Text</type><length>")
				.FV(po.eX(column.ColumnSize) ? "255" : column.ColumnSize).FV("</length>");
		}

		/// <summary>The report filter as the Analytics API posts it.</summary>
		protected internal string U(string filter) {
			return filter;
		}
	}
}
