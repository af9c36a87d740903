using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace JsonOperations
{
	/// <summary>The base of the provider's DbDataReader: reads an IResultSet forward.</summary>
	public abstract class ProviderDataReader : DbDataReader
	{
		private readonly IResultSet results;
		private readonly string schemaTableName;
		private readonly ColumnInfo[] columns;
		private bool isClosed;
		private bool hasRow;
		protected EventHandler closed;

		/// <summary>
		/// Column metadata is read once here; field count, ordinal checks and the schema table all
		/// use this snapshot.
		/// </summary>
		internal ProviderDataReader(IResultSet results, string schemaTableName)
		{
			this.results = results;
			this.schemaTableName = schemaTableName;
			columns = results.GetMetadata();
		}

		protected int GetDepth() { return 0; }
		protected int GetFieldCount() { return columns.Length; }
		/// <summary>
		/// Only a RowResultSet can tell in advance whether it is empty. Any other result set
		/// reports true, even if the first Read then returns false.
		/// </summary>
		protected bool HasData() { return results is RowResultSet ? ((RowResultSet)results).Rows.Count > 0 : true; }
		protected bool IsResultSetClosed() { return isClosed; }
		protected int GetRecordsAffected() { return results.GetRowsAffected(); }

		public override bool Read()
		{
			// After Close, Read returns false without touching the result set and clears hasRow,
			// so the value getters throw from then on.
			hasRow = !isClosed && results.Next();
			return hasRow;
		}

		public override bool NextResult() { return false; }

		public override void Close()
		{
			// Repeated calls do nothing: the result set is closed once and the closed handlers run
			// once.
			if (isClosed)
				return;
			isClosed = true;
			results.Close();
			if (closed != null)
				closed(this, EventArgs.Empty);
		}

		private object Raw(int ordinal)
		{
			if (!hasRow)
				throw new InvalidOperationException("No row is available: call Read first.");
			if (ordinal < 0 || ordinal >= columns.Length)
				throw new IndexOutOfRangeException("No column at ordinal " + ordinal + ".");
			// A null from the result set becomes DBNull.Value, so GetValue, GetValues and IsDBNull
			// agree on what a missing value is.
			return results.GetValue(ordinal) ?? DBNull.Value;
		}

		public override object GetValue(int ordinal) { return Raw(ordinal); }
		public override bool IsDBNull(int ordinal) { return Raw(ordinal) == DBNull.Value; }
		/// <summary>
		/// Unlike Raw, this indexes the array directly, so a bad ordinal throws without the
		/// reader's own message.
		/// </summary>
		public override string GetName(int ordinal) { return columns[ordinal].GetColumnAlias(); }

		public override int GetOrdinal(string name)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				// Names match without regard to case and the first match wins, so two aliases
				// differing only in case resolve to the lower ordinal.
				if (string.Equals(columns[i].GetColumnAlias(), name, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			throw new IndexOutOfRangeException("No column named " + name + ".");
		}

		public override Type GetFieldType(int ordinal) { return TypeNames.ToType(columns[ordinal].GetDataType()); }
		public override string GetDataTypeName(int ordinal) { return columns[ordinal].GetDataTypeName() ?? TypeNames.ToType(columns[ordinal].GetDataType()).Name; }

		public override int GetValues(object[] values)
		{
			// Copies only as many values as both sides hold. For example, a 3-slot array over 5
			// columns gets the first 3 values and returns 3.
			int count = Math.Min(values.Length, columns.Length);
			for (int i = 0; i < count; i++)
				values[i] = Raw(i);
			return count;
		}

		private T As<T>(int ordinal)
		{
			// DBNull does not convert to these types, so a typed getter on a null column throws;
			// check IsDBNull first.
			return (T)Convert.ChangeType(Raw(ordinal), typeof(T), CultureInfo.InvariantCulture);
		}

		public override bool GetBoolean(int ordinal) { return As<bool>(ordinal); }
		public override byte GetByte(int ordinal) { return As<byte>(ordinal); }
		public override char GetChar(int ordinal) { return As<char>(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return As<DateTime>(ordinal); }
		public override decimal GetDecimal(int ordinal) { return As<decimal>(ordinal); }
		public override double GetDouble(int ordinal) { return As<double>(ordinal); }
		public override float GetFloat(int ordinal) { return As<float>(ordinal); }
		/// <summary>
		/// The Guid is parsed from the value's invariant text, so both Guid values and Guid strings
		/// are accepted.
		/// </summary>
		public override Guid GetGuid(int ordinal) { return new Guid(Convert.ToString(Raw(ordinal), CultureInfo.InvariantCulture)); }
		public override short GetInt16(int ordinal) { return As<short>(ordinal); }
		public override int GetInt32(int ordinal) { return As<int>(ordinal); }
		public override long GetInt64(int ordinal) { return As<long>(ordinal); }
		/// <summary>
		/// Unlike the typed getters, a null column gives an empty string here instead of throwing.
		/// </summary>
		public override string GetString(int ordinal) { return Convert.ToString(Raw(ordinal), CultureInfo.InvariantCulture); }
		protected TimeSpan GetTimeSpanInternal(int ordinal) { return TimeSpan.Parse(GetString(ordinal), CultureInfo.InvariantCulture); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			// A value that is not already a byte array is returned as the UTF-8 bytes of its
			// invariant text.
			byte[] data = Raw(ordinal) as byte[] ?? System.Text.Encoding.UTF8.GetBytes(GetString(ordinal));
			return Copy(data, dataOffset, buffer, bufferOffset, length);
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return Copy(GetString(ordinal).ToCharArray(), dataOffset, buffer, bufferOffset, length);
		}

		private static long Copy<T>(T[] data, long dataOffset, T[] buffer, int bufferOffset, int length)
		{
			// A null buffer asks only for the total length, as DbDataReader callers use it to size
			// their buffer.
			if (buffer == null)
				return data.Length;
			// The count is clamped to what is left after dataOffset. For example, 10 items, offset
			// 8 and length 5 copy 2; an offset at or past the end copies 0.
			int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
			Array.Copy(data, dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override IEnumerator GetEnumerator() { return new DbEnumerator(this, false); }

		public override DataTable GetSchemaTable()
		{
			DataTable table = new DataTable(schemaTableName ?? "SchemaTable");
			table.Columns.Add("ColumnName", typeof(string));
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("ColumnSize", typeof(int));
			table.Columns.Add("NumericPrecision", typeof(short));
			table.Columns.Add("NumericScale", typeof(short));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("ProviderType", typeof(int));
			table.Columns.Add("AllowDBNull", typeof(bool));
			table.Columns.Add("IsReadOnly", typeof(bool));
			table.Columns.Add("IsKey", typeof(bool));
			table.Columns.Add("IsUnique", typeof(bool));
			table.Columns.Add("IsLong", typeof(bool));
			table.Columns.Add("IsAutoIncrement", typeof(bool));
			table.Columns.Add("BaseTableName", typeof(string));
			table.Columns.Add("BaseColumnName", typeof(string));
			table.Columns.Add("DataTypeName", typeof(string));
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo c = columns[i];
				// IsUnique and IsLong are always reported false; the other flags come from the
				// column metadata.
				table.Rows.Add(GetName(i), i, c.GetColumnSize(), (short)c.GetPrecision(), (short)c.GetScale(), GetFieldType(i), c.GetDataType(),
					c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), false, false, c.GetIsAutoIncrement(), c.GetTableName(), c.GetColumnName(), GetDataTypeName(i));
			}
			return table;
		}
	}

	/// <summary>The base of the provider's DbDataAdapter.</summary>
	public abstract class ProviderDataAdapter : DbDataAdapter
	{
		/// <summary>
		/// Starts at 1, one row per batch, until SetBatchSize changes it.
		/// </summary>
		private int batchSize = 1;

		protected abstract ProviderBase GetConnection();
		protected int GetBatchSize() { return batchSize; }
		protected void SetBatchSize(int value) { batchSize = value; }
	}
}
