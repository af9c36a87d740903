using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>Log levels of the engine connection (vw.Kp).</summary>
	internal static class LogLevel {
		public const int INFO = 1;
		public const int VERBOSE = 2;
		public const int DEBUG = 3;
	}

	/// <summary>A list of names.</summary>
	internal class crr : ArrayList {}

	/// <summary>A new input record for a call.</summary>
	internal static class bm {
		public static cSp d() { return new cSp(); }
	}

	/// <summary>
	/// A date and time (UTC ticks): V/M parse text, v formats ("" gives the Salesforce dateTime
	/// form, a format with Z gives the offset without a colon), q/x are now, w is the UTC time.
	/// </summary>
	internal class mY {
		private DateTime value;
		public mY(DateTime value) { this.value = value; }
		/// <summary>
		/// Milliseconds count from the Unix epoch in UTC. For example, 86400000 gives one day after
		/// the epoch at 00:00 UTC. The local and flag arguments do not change the result.
		/// </summary>
		public mY(long milliseconds, bool local, bool flag) { value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds); }
		public static mY q() { return new mY(DateTime.UtcNow); }
		public static mY x() { return q(); }
		public static mY M(string text) { return V(text, false, true); }
		public static mY V(string text, bool local, bool flag) {
			DateTime parsed;
			// AssumeUniversal reads text without an offset as UTC. AdjustToUniversal converts text
			// that has one, so 02:00+02:00 is stored as 00:00.
			if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out parsed))
				throw new mw("date", "Invalid date: " + text);
			// The kind is forced to Utc so that g and v treat the value as UTC.
			return new mY(DateTime.SpecifyKind(parsed, DateTimeKind.Utc));
		}
		/// <summary>
		/// This is the inverse of the millisecond constructor. Fractions below a millisecond are
		/// truncated.
		/// </summary>
		public long g() { return (long)(value - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }
		public mY w() { return new mY(value.ToUniversalTime()); }
		public string v(string format) {
			// A null or empty format gives millisecond precision with a literal Z, e.g.
			// 1970-01-01T00:00:00.000Z for 0.
			if (po.eX(format)) return value.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
			// The value is UTC, so each Z becomes the fixed literal +0000. Dropping '' joins
			// neighbouring literals, so ZZ gives +0000+0000.
			return value.ToString(format.Replace("Z", "'+0000'").Replace("''", ""), CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Reads CSV text: o the rows (each a crp of values), f the header names, d a column's position, q the first data row.</summary>
	internal class Jr {
		private crp rows = new crp();
		private crp header = new crp();
		private bool hasHeader;
		public Jr(string text, string separator, string lineSeparator, bool hasHeader) {
			this.hasHeader = hasHeader;
			// Blank lines are dropped instead of becoming empty rows, and null text gives no rows.
			foreach (string line in (text ?? "").Split(new string[] { lineSeparator }, StringSplitOptions.RemoveEmptyEntries)) {
				crp values = new crp();
				// Only the first character of the separator is used. An empty separator throws. A
				// trailing \r is removed so that splitting on \n also reads CRLF text.
				foreach (string cell in Split(line.TrimEnd('\r'), separator[0])) values.Add(cell);
				rows.Add(values);
			}
			// The header stays at index 0 of the rows, and q() returns 1 so readers skip it.
			if (hasHeader && rows.Count > 0) header = (crp)rows[0];
		}
		private static List<string> Split(string line, char separator) {
			List<string> cells = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++) {
				char c = line[i];
				if (quoted) {
					// A doubled quote inside quotes is one literal quote, so "a""b" gives a"b.
					if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
					else if (c == '"') quoted = false;
					else cell.Append(c);
				} else if (c == '"') quoted = true;
				else if (c == separator) { cells.Add(cell.ToString()); cell.Length = 0; }
				else cell.Append(c);
			}
			// The last cell is always added, so "a," gives the two cells a and "".
			cells.Add(cell.ToString());
			return cells;
		}
		public crp o() { return rows; }
		public crp f() { return header; }
		/// <summary>
		/// Names compare ignoring case. The result is -1 when the name is absent or the reader has
		/// no header.
		/// </summary>
		public int d(string name) { for (int i = 0; i < header.Count; i++) if (crd.P((string)header[i], name)) return i; return -1; }
		public int q() { return hasHeader ? 1 : 0; }
	}

	/// <summary>The two sides of a criteria (QQ.d): the column (Xz) and the values (TR).</summary>
	internal class Si {
		private SqlColumn column;
		private ccY<string> values = new ccY<string>();
		internal void Set(SqlColumn column) { this.column = column; }
		public SqlColumn Xz() { return column; }
		public ccY<string> TR() { return values; }
	}

	/// <summary>Notes of the engine on statements, columns and connection values.</summary>
	internal static class QQ {
		/// <summary>Parses "name=value;name=value" (values may be quoted).</summary>
		public static crt P(string text) {
			crt result = new crt();
			System.Data.CData.ConnectionStringParser parser = new System.Data.CData.ConnectionStringParser(text);
			System.Data.CData.Token token;
			while ((token = parser.get_next_token()) != null) result.N(token.key, token.val);
			return result;
		}

		/// <summary>Puts the transfer settings of the connection (timeout) on a call input.</summary>
		public static void P(cSp input, vw connection) {
			// The timeout goes on the input only when the connection sets it.
			if (!po.eX(connection.GetConnectionProperty("timeout"))) input.TH("timeout", connection.GetConnectionProperty("timeout"));
		}

		/// <summary>
		/// Null or unparsable text gives 2000.
		/// </summary>
		public static int an(string value) { return po.ee(value, 2000); }

		/// <summary>A formula column as SOQL: NAME(arguments).</summary>
		public static string h(SqlFormulaColumn column) {
			StringBuilder text = new StringBuilder(column.GetColumnName()).Append('(');
			bool first = true;
			foreach (SqlExpression parameter in column.GetParameters()) {
				if (!first) text.Append(',');
				first = false;
				SqlColumn c = parameter as SqlColumn;
				// A wildcard argument adds empty text, so COUNT(*) is written as COUNT().
				text.Append(c != null ? (c is SqlWildcardColumn ? "" : c.GetColumnName()) : bJ.Value(parameter));
			}
			return text.Append(')').ToString();
		}

		public static ColumnInfo[] U(IDataConnection connection, string catalog, string schema, string table) { return connection.GetColumns(catalog, schema, table); }
		public static ColumnInfo[] v(IDataConnection connection, string table) { return connection.GetColumns(null, null, table); }

		/// <summary>The table of a call (its connection's table info).</summary>
		public static TableInfo f(cQo item, string table, bool includeViews) {
			IDataConnection connection = (IDataConnection)item.Wa("connection");
			TableInfo[] tables = connection.GetTables(null, null, table);
			// When the connection finds no table, a placeholder TABLE entry carrying only the name
			// is returned instead of null.
			return tables.Length > 0 ? tables[0] : new TableInfo(null, null, table, "TABLE", null, null, false, null);
		}

		/// <summary>The columns of the call's table.</summary>
		public static ColumnInfo[] q(cQo item, string table) {
			// An empty table name gives no columns without asking the connection.
			if (po.eX(table)) return new ColumnInfo[0];
			return ((IDataConnection)item.Wa("connection")).GetColumns(null, null, table);
		}

		/// <summary>Splits a criteria into its column (left) and values (right); false when it is not column op values.</summary>
		public static bool d(SqlCriteria criteria, Si left, Si right, ColumnInfo[] columns, ComparisonType op, string prefix) {
			SqlColumn column = criteria.GetLeft() as SqlColumn;
			// When the left side is not a column, this returns false with both sides untouched.
			if (column == null) return false;
			left.Set(column);
			SqlExpression value = criteria.GetRight();
			IEnumerable list = value as IEnumerable;
			// Each expression of a list on the right (e.g. IN values) becomes one value, and
			// non-expression items are skipped. A column on the right is kept as one value.
			if (list != null && !(value is SqlColumn)) {
				foreach (object item in list) if (item is SqlExpression) right.TR().Add(bJ.Value((SqlExpression)item));
			} else {
				right.TR().Add(bJ.Value(value));
			}
			return true;
		}

		/// <summary>The text of a schema file (.rsd) for a table and its columns.</summary>
		public static string y(TableInfo table, ColumnInfo[] columns, string a, string b, string c, string d, string e, bool flag) {
			StringBuilder text = new StringBuilder();
			text.Append("<rsb:script xmlns:rsb='http://www.melmetro.com/ns/rsbscript/2/'>\n");
			// Names are XML-escaped so that quotes and angle brackets cannot break the attributes.
			text.Append("  <rsb:info title='").Append(po.ar(table.GetTableName())).Append("' desc='").Append(po.ar(table.GetTableName())).Append("'>\n");
			foreach (ColumnInfo column in columns)
				text.Append("    <attr name='").Append(po.ar(column.GetColumnName())).Append("' xs:type='").Append(po.ar(column.GetDataTypeName() ?? "string"))
					.Append("' readonly='").Append(column.GetIsReadonly() ? "true" : "false").Append("' key='").Append(column.GetIsKey() ? "true" : "false").Append("' />\n");
			text.Append("  </rsb:info>\n");
			text.Append("  <rsb:script method='GET'>\n    <rsb:call op='salesforceadoSelect' output='out'>\n      <rsb:push item='out'/>\n    </rsb:call>\n  </rsb:script>\n");
			text.Append("</rsb:script>");
			return text.ToString();
		}
	}

	/// <summary>Base of the SOQL builder (JcS): the select list of a (sub)query and the column names a statement sets.</summary>
	internal class QS {
		/// <summary>
		/// Valid only on a JcS instance; any other QS throws InvalidCastException.
		/// </summary>
		public string b(ti resolver, SqlQueryStatement query) { return ((JcS)this).l(); }
		public string P(SqlStatement statement) {
			List<string> names = new List<string>();
			foreach (SqlColumn column in statement.GetColumns()) names.Add(column.GetColumnName());
			// Names are comma-joined without spaces, in the order of the statement's columns.
			return string.Join(",", names.ToArray());
		}
	}
}
