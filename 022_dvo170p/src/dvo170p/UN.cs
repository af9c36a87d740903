using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace dvo170p
{
	/// <summary>Base of the provider connection (XMLConnection derives through Base).</summary>
	public abstract class UU : System.Data.Common.DbConnection
	{
	}

	/// <summary>Base of the provider command: r is the reader last opened, DeriveParameters the query parameters.</summary>
	public abstract class Ul : DbCommand
	{
		protected internal DbDataReader r;
		internal abstract QueryParameterCollection DeriveParameters();
		internal abstract SqlParser GetSqlParser(string commandText);
	}

	/// <summary>Base of the provider data adapter.</summary>
	public abstract class UR : DbDataAdapter
	{
		protected int X() { return base.UpdateBatchSize; }
		protected void D(int size) { base.UpdateBatchSize = size; }
		protected abstract UU GetConnection();
	}

	/// <summary>Base of the provider factory.</summary>
	public abstract class Ut : DbProviderFactory
	{
	}

	/// <summary>A date or a time span handed to the SQL layer as a parameter value.</summary>
	internal sealed class IX
	{
		internal readonly object value;
		public IX(DateTime value) { this.value = value; }
		public IX(long ticks) { this.value = new TimeSpan(ticks); }
		/// <summary>
		/// Milliseconds always take three digits, so 3.25 seconds prints as 03.250; a TimeSpan
		/// prints in its own format, such as 01:30:00.
		/// </summary>
		public override string ToString() { return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) : value.ToString(); }
	}

	/// <summary>Provider strings: E is the name given when a result has no table.</summary>
	internal static class UE
	{
		public static string E = "";
	}

	/// <summary>Schema collection names: y is the procedure parameters.</summary>
	internal static class Uj
	{
		public static string y = "ProcedureParameters";
	}

	/// <summary>
	/// Base of the provider parameter: name (R/j), DbType (D/F, f tells it was set), direction
	/// (G/I), nullable (V/k), size (b/T), source column (A/D), null mapping (k/h), source version
	/// (j/E) and value (w/u).
	/// </summary>
	public abstract class UA : DbParameter
	{
		private string name = "";
		private DbType dbType = DbType.Object;
		/// <summary>
		/// While f is false, u sets the DbType from each new value; F sets it and stops that until
		/// ResetDbType.
		/// </summary>
		protected internal bool f;
		private System.Data.ParameterDirection direction = System.Data.ParameterDirection.Input;
		private bool nullable;
		private int size;
		private string sourceColumn = "";
		private bool nullMapping;
		private DataRowVersion version = DataRowVersion.Current;
		private object value;

		/// <summary>Whether a name is a parameter marker (@name, :name or ?).</summary>
		internal static bool R(string text) { return !string.IsNullOrEmpty(text) && (text[0] == '@' || text[0] == ':' || text[0] == '?'); }

		internal DbType D() { return dbType; }
		internal void F(DbType type) { j(type, true); }
		internal void j(DbType type, bool isSet)
		{
			dbType = type;
			f = isSet;
		}
		internal System.Data.ParameterDirection G() { return direction; }
		internal void I(System.Data.ParameterDirection value) { direction = value; }
		internal bool V() { return nullable; }
		internal void k(bool value) { nullable = value; }
		internal string R() { return name; }
		/// <summary>
		/// Null becomes "", so the name is never null.
		/// </summary>
		internal void j(string value) { name = value ?? ""; }
		internal int b() { return size; }
		internal void T(int value) { size = value; }
		internal string A() { return sourceColumn; }
		internal void D(string value) { sourceColumn = value ?? ""; }
		internal bool k() { return nullMapping; }
		internal void h(bool value) { nullMapping = value; }
		internal DataRowVersion j() { return version; }
		internal void E(DataRowVersion value) { version = value; }
		internal object w() { return value; }
		/// <summary>Sets the value; an unset DbType follows the value's type.</summary>
		internal void u(object newValue)
		{
			value = newValue;
			// Null and DBNull leave the DbType as it was.
			if (!f && newValue != null && newValue != DBNull.Value)
				dbType = RN.j(newValue.GetType());
		}
		/// <summary>The name without its marker, as the query parameter's name.</summary>
		internal string M() { return R(name) ? name.Substring(1) : name; }

		public override void ResetDbType() { j(DbType.Object, false); }
	}

	/// <summary>A data reader over a result set; closing it raises k (the Closed event).</summary>
	public abstract class UN : DbDataReader
	{
		private readonly IResultSet results;
		private readonly string tableName;
		private readonly ColumnInfo[] columns;
		protected internal EventHandler k;
		private EventHandler outputFetched;
		private bool closed, buffered, hasRow, anyRow;

		internal UN(IResultSet results, string schemaTableName)
		{
			this.results = results;
			tableName = schemaTableName;
			// Without a result set there are no columns and Read always returns false.
			columns = results == null ? new ColumnInfo[0] : results.GetMetadata();
		}

		/// <summary>Sets the handler told when a procedure's output values are ready.</summary>
		internal void L(EventHandler handler) { outputFetched = handler; }

		/// <summary>Reads ahead one row so HasRows is known, and hands procedure results to the output handler.</summary>
		internal void b()
		{
			buffered = true;
			hasRow = results != null && results.Next();
			// anyRow keeps the read-ahead's answer, so X still reports rows after reading past the
			// end; b must run before the first Read for this.
			anyRow = hasRow;
			// The handler runs after the first row is fetched.
			if (results is ISPResultSet && outputFetched != null)
				outputFetched(results, EventArgs.Empty);
		}

		protected int E() { return 0; }
		protected int c() { return columns.Length; }
		protected bool X() { return anyRow; }
		protected bool D() { return closed; }
		/// <summary>
		/// -1 when there is no result set.
		/// </summary>
		protected int w() { return results == null ? -1 : results.GetRowsAffected(); }
		protected TimeSpan E(int ordinal) { object v = GetValue(ordinal); return v is TimeSpan ? (TimeSpan)v : TimeSpan.Parse(Convert.ToString(v, CultureInfo.InvariantCulture)); }

		public override bool Read()
		{
			if (closed || results == null)
				return false;
			if (buffered)
			{
				// The first Read returns the row b already fetched instead of advancing past it.
				buffered = false;
				return hasRow;
			}
			hasRow = results.Next();
			return hasRow;
		}

		/// <summary>
		/// A reader holds exactly one result set.
		/// </summary>
		public override bool NextResult() { return false; }

		public override void Close()
		{
			// Repeated Close calls do nothing, so the Closed event is raised at most once.
			if (closed)
				return;
			closed = true;
			if (results != null)
				results.Close();
			if (k != null)
				k(this, EventArgs.Empty);
		}

		public override object GetValue(int ordinal)
		{
			object value = results.GetValue(ordinal);
			// Null becomes DBNull, so IsDBNull holds for both.
			return value ?? DBNull.Value;
		}

		public override int GetValues(object[] values)
		{
			// Copies no more than both lengths allow: a 3-slot array on 5 columns gets 3 values.
			int count = Math.Min(values.Length, columns.Length);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public override string GetName(int ordinal) { return columns[ordinal].GetColumnAlias(); }

		public override int GetOrdinal(string name)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				// Matches the alias, not the base column name, ignoring case; the first match
				// wins.
				if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			throw new IndexOutOfRangeException("No column named " + name + ".");
		}

		public override bool IsDBNull(int ordinal) { return GetValue(ordinal) == DBNull.Value; }

		public override Type GetFieldType(int ordinal)
		{
			// Types not listed, such as Binary or Guid, report string.
			switch ((DbType)columns[ordinal].GetDataType())
			{
				case DbType.Int32: return typeof(int);
				case DbType.Int64: return typeof(long);
				case DbType.Double: return typeof(double);
				case DbType.Decimal: return typeof(decimal);
				case DbType.DateTime: return typeof(DateTime);
				case DbType.Boolean: return typeof(bool);
				default: return typeof(string);
			}
		}

		/// <summary>
		/// Falls back to the field type's name, such as "Int32".
		/// </summary>
		public override string GetDataTypeName(int ordinal) { return columns[ordinal].GetDataTypeName() ?? GetFieldType(ordinal).Name; }

		public override DataTable GetSchemaTable()
		{
			DataTable table = new DataTable(tableName);
			table.Columns.Add("ColumnName", typeof(string));
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("ColumnSize", typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("AllowDBNull", typeof(bool));
			table.Columns.Add("IsReadOnly", typeof(bool));
			table.Columns.Add("IsKey", typeof(bool));
			table.Columns.Add("BaseTableName", typeof(string));
			table.Columns.Add("BaseColumnName", typeof(string));
			for (int i = 0; i < columns.Length; i++)
				table.Rows.Add(GetName(i), i, columns[i].GetColumnSize(), GetFieldType(i), columns[i].GetIsNullable(), columns[i].GetIsReadonly(), columns[i].GetIsKey(), columns[i].GetTableName(), columns[i].GetColumnName());
			return table;
		}

		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override Guid GetGuid(int ordinal) { object v = GetValue(ordinal); return v is Guid ? (Guid)v : new Guid(Convert.ToString(v)); }
		public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture); }
		public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			object v = GetValue(ordinal);
			// Values other than byte[] are read as the UTF-8 bytes of their text.
			byte[] data = v as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
			// A null buffer asks for the total length.
			if (buffer == null)
				return data.Length;
			// Clamped to what remains: 10 bytes read from offset 8 with length 5 copy 2.
			int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			Array.Copy(data, dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			string text = GetString(ordinal);
			if (buffer == null)
				return text.Length;
			// Same clamping as GetBytes: 10 characters read from offset 8 with length 5 copy 2.
			int count = (int)Math.Max(0, Math.Min(length, text.Length - dataOffset));
			text.CopyTo((int)dataOffset, buffer, bufferOffset, count);
			return count;
		}
	}
}
