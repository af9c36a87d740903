using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace System.Data.CData.Email
{
	/// <summary>Base of EmailDataReader: reads the rows of a statement's result set forward.</summary>
	public abstract class CommonDataReader : DbDataReader
	{
		private readonly IResultSet results;
		private readonly string schemaTableName;
		private ColumnInfo[] columns;
		private bool closed;
		private bool hasRow;
		internal EventHandler closedHandler;
		internal event EventHandler SPOutputResultFetched;

		internal CommonDataReader(IResultSet results, string schemaTableName) {
			this.results = results;
			this.schemaTableName = schemaTableName;
		}

		/// <summary>Reads the columns and hands a procedure's output values on.</summary>
		internal void Initialize() {
			// A null result set or null metadata leaves zero columns, so FieldCount is 0 and
			// GetSchemaTable returns an empty table instead of throwing.
			columns = results == null ? new ColumnInfo[0] : results.GetMetadata() ?? new ColumnInfo[0];
			// This runs after the columns are set, and only for a procedure result set. A handler
			// added after Initialize never receives the output values.
			if (results is ISPResultSet && SPOutputResultFetched != null) SPOutputResultFetched(results, EventArgs.Empty);
		}

		protected int GetDepth() { return 0; }
		protected int GetFieldCount() { return columns.Length; }
		/// <summary>
		/// Any result set that reaches this point must be a reo170s.YRs, or the cast throws
		/// InvalidCastException.
		/// </summary>
		protected bool GetHasRows() { return results != null && results.GetColumnCount() > 0 && ((reo170s.YRs)results).values.Count > 0; }
		protected bool GetIsClosed() { return closed; }
		protected int GetRecordsAffected() { return results == null ? -1 : results.GetRowsAffected(); }

		public override bool Read() {
			// After Close or past the last row, hasRow stays false, so GetValue throws instead of
			// reading a stale row.
			hasRow = !closed && results != null && results.Next();
			return hasRow;
		}

		/// <summary>
		/// A reader carries exactly one result set.
		/// </summary>
		public override bool NextResult() { return false; }

		public override void Close() {
			// Close runs only once: the result set is closed and closedHandler fires at most once,
			// however often Close or Dispose is called.
			if (closed) return;
			closed = true;
			if (results != null) results.Close();
			if (closedHandler != null) closedHandler(this, EventArgs.Empty);
		}

		public override string GetName(int ordinal) { return columns[ordinal].GetColumnName(); }

		public override int GetOrdinal(string name) {
			for (int i = 0; i < columns.Length; i++) {
				// The match ignores case, and the first of two same-named columns wins.
				if (string.Equals(columns[i].GetColumnName(), name, StringComparison.OrdinalIgnoreCase)) return i;
			}
			throw new IndexOutOfRangeException("No column named " + name + ".");
		}

		public override object GetValue(int ordinal) {
			if (!hasRow) throw new InvalidOperationException("No row is available.");
			// A null value becomes DBNull, so IsDBNull sees it and the Convert-based getters throw
			// InvalidCastException on it.
			return results.GetValue(ordinal) ?? DBNull.Value;
		}

		public override int GetValues(object[] values) {
			// Only as many values as both the array and the row hold are copied. A longer array
			// keeps its extra slots, and a shorter one gets the leading columns.
			int count = Math.Min(values.Length, columns.Length);
			for (int i = 0; i < count; i++) values[i] = GetValue(i);
			return count;
		}

		public override bool IsDBNull(int ordinal) { return GetValue(ordinal) == DBNull.Value; }
		public override Type GetFieldType(int ordinal) { return ADOAttributes.GetType((DbType)columns[ordinal].GetDataType()); }
		public override string GetDataTypeName(int ordinal) { return columns[ordinal].GetDataTypeName(); }
		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture); }
		/// <summary>
		/// A value that is not a Guid is parsed from its text, and malformed text throws
		/// FormatException.
		/// </summary>
		public override Guid GetGuid(int ordinal) { object value = GetValue(ordinal); return value is Guid ? (Guid)value : new Guid(value.ToString()); }
		public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }
		protected TimeSpan ReadTimeSpan(int ordinal) { object value = GetValue(ordinal); return value is TimeSpan ? (TimeSpan)value : TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
			object value = GetValue(ordinal);
			// A value that is not a byte array is taken as base64 text.
			byte[] data = value as byte[] ?? Convert.FromBase64String(value.ToString());
			// A null buffer asks for the total length, so a caller can size the buffer first.
			if (buffer == null) return data.Length;
			// With 10 bytes, dataOffset 8 and length 5, the count is min(5, 2) = 2 bytes copied.
			int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			Array.Copy(data, dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
			string data = GetString(ordinal);
			if (buffer == null) return data.Length;
			int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

		public override DataTable GetSchemaTable() {
			DataTable table = new DataTable("SchemaTable");
			table.Columns.Add("ColumnName");
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("ColumnSize", typeof(int));
			table.Columns.Add("NumericPrecision", typeof(short));
			table.Columns.Add("NumericScale", typeof(short));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("AllowDBNull", typeof(bool));
			table.Columns.Add("IsReadOnly", typeof(bool));
			table.Columns.Add("IsUnique", typeof(bool));
			table.Columns.Add("IsKey", typeof(bool));
			table.Columns.Add("IsAutoIncrement", typeof(bool));
			table.Columns.Add("IsLong", typeof(bool));
			table.Columns.Add("IsRowVersion", typeof(bool));
			table.Columns.Add("IsAliased", typeof(bool));
			table.Columns.Add("IsExpression", typeof(bool));
			table.Columns.Add("BaseTableName");
			table.Columns.Add("BaseColumnName");
			table.Columns.Add("BaseSchemaName");
			table.Columns.Add("BaseCatalogName");
			foreach (ColumnInfo column in columns) {
				// Precision and scale are always 0 and AllowDBNull is always true. IsKey feeds
				// IsUnique too, and a column without a table name reports schemaTableName.
				table.Rows.Add(column.GetColumnName(), column.GetOrdinal(), column.GetColumnSize(), (short)0, (short)0,
					ADOAttributes.GetType((DbType)column.GetDataType()), true, column.GetIsReadonly(), column.GetIsKey(), column.GetIsKey(), false, false, false, false, false,
					column.GetTableName() ?? schemaTableName, column.GetColumnName(), null, null);
			}
			return table;
		}
	}
}
