using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using rho170n;
using DbConnection = System.Data.Common.DbConnection;

namespace System.Data.CData.ApacheHBase
{
	/// <summary>A SQL statement (or, with CommandType.StoredProcedure, a procedure name) run on an ApacheHBaseConnection.</summary>
	public class ApacheHBaseCommand : DbCommand
	{
		private ApacheHBaseConnection connection;
		private readonly ApacheHBaseParameterCollection parameters = new ApacheHBaseParameterCollection();

		public ApacheHBaseCommand() : this(null, null) { }
		public ApacheHBaseCommand(string commandText) : this(commandText, null) { }

		public ApacheHBaseCommand(string commandText, ApacheHBaseConnection connection)
		{
			CommandText = commandText;
			this.connection = connection;
			CommandType = CommandType.Text;
		}

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public new ApacheHBaseConnection Connection { get { return connection; } set { connection = value; } }
		protected override DbConnection DbConnection { get { return connection; } set { connection = (ApacheHBaseConnection)value; } }
		protected override DbTransaction DbTransaction { get; set; }
		public new ApacheHBaseParameterCollection Parameters { get { return parameters; } }
		protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
		protected override DbParameter CreateDbParameter() { return new ApacheHBaseParameter(); }
		public override void Cancel() { }
		public override void Prepare() { }

		/// <summary>Runs the command through the connection's data access chain.</summary>
		private IResultSet Run(CommandBehavior behavior)
		{
			if (connection == null)
				throw new InvalidOperationException("The command has no connection.");
			// Throws when the connection is not open, before any parameter is read.
			connection.Require();
			QueryParameterCollection values = new QueryParameterCollection();
			foreach (ApacheHBaseParameter parameter in parameters)
				values.Add(new QueryParameter(parameter.ParameterName.TrimStart('@', ':', '?'), (int)parameter.DbType, parameter.Value));
			// With StoredProcedure, CommandText is the procedure name and is never parsed as SQL;
			// the root layer of the chain runs it.
			if (CommandType == CommandType.StoredProcedure)
				return connection.Root().Procedure(CommandText, values);
			SqlParser parser = SqlParser.Parse(CommandText);
			// SchemaOnly passes 0 in place of -1; no other behavior flag changes the call.
			return connection.access.ExecuteQuery(new SQLQuery(parser), values, (behavior & CommandBehavior.SchemaOnly) != 0 ? 0 : -1);
		}

		public new ApacheHBaseDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
		/// <summary>
		/// The behavior goes to the reader so that Close can also close the connection under
		/// CloseConnection.
		/// </summary>
		public new ApacheHBaseDataReader ExecuteReader(CommandBehavior behavior) { return new ApacheHBaseDataReader(Run(behavior), behavior, connection); }
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }

		public override int ExecuteNonQuery() { return Run(CommandBehavior.Default).GetRowsAffected(); }

		public override object ExecuteScalar()
		{
			IResultSet result = Run(CommandBehavior.Default);
			// Null when there are no columns or no rows, and Next is not called when there are no
			// columns. A null value comes back as null here, not as the DBNull the reader gives.
			return result.GetColumnCount() > 0 && result.Next() ? result.GetValue(0) : null;
		}
	}

	/// <summary>Reads the rows of an ApacheHBaseCommand.</summary>
	public class ApacheHBaseDataReader : DbDataReader
	{
		private readonly IResultSet results;
		private readonly ColumnInfo[] columns;
		private readonly CommandBehavior behavior;
		private readonly ApacheHBaseConnection connection;
		private bool closed;

		internal ApacheHBaseDataReader(IResultSet results, CommandBehavior behavior, ApacheHBaseConnection connection)
		{
			this.results = results;
			// The metadata is read once here; FieldCount, names and types all come from this copy.
			this.columns = results.GetMetadata();
			this.behavior = behavior;
			this.connection = connection;
		}

		public override int FieldCount { get { return columns.Length; } }
		/// <summary>
		/// Needs the results to be a RowResultSet; any other IResultSet fails the cast.
		/// </summary>
		public override bool HasRows { get { return ((RowResultSet)results).rows.Count > 0; } }
		public override bool IsClosed { get { return closed; } }
		/// <summary>
		/// Only a result with no columns reports rows affected; a row set reports -1.
		/// </summary>
		public override int RecordsAffected { get { return columns.Length == 0 ? results.GetRowsAffected() : -1; } }
		public override int Depth { get { return 0; } }
		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		/// <summary>
		/// After Close, Read returns false without touching the results.
		/// </summary>
		public override bool Read() { return !closed && results.Next(); }
		public override bool NextResult() { return false; }

		public override void Close()
		{
			// Closing twice does nothing; the connection is closed only with
			// CommandBehavior.CloseConnection.
			if (closed)
				return;
			closed = true;
			results.Close();
			if ((behavior & CommandBehavior.CloseConnection) != 0)
				connection.Close();
		}

		/// <summary>
		/// Names are the aliases, so GetOrdinal and the schema's ColumnName use the alias, not the
		/// column name.
		/// </summary>
		public override string GetName(int ordinal) { return columns[ordinal].GetColumnAlias(); }
		public override string GetDataTypeName(int ordinal) { return columns[ordinal].GetDataTypeName(); }

		public override Type GetFieldType(int ordinal)
		{
			// Any other type code, Decimal or Int16 among them, reports string.
			switch ((DbType)columns[ordinal].GetDataType())
			{
				case DbType.Int32: return typeof(int);
				case DbType.Int64: return typeof(long);
				case DbType.Double: return typeof(double);
				case DbType.Boolean: return typeof(bool);
				case DbType.DateTime: return typeof(DateTime);
				default: return typeof(string);
			}
		}

		public override int GetOrdinal(string name)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				if (Ild.A(GetName(i), name))
					return i;
			}
			// The first match wins; no match throws IndexOutOfRangeException, as IDataRecord
			// callers expect.
			throw new IndexOutOfRangeException(name);
		}

		/// <summary>
		/// A null from the results becomes DBNull.Value, which IsDBNull and GetValues rely on.
		/// </summary>
		public override object GetValue(int ordinal) { return results.GetValue(ordinal) ?? DBNull.Value; }

		public override int GetValues(object[] values)
		{
			// Copies as many values as both the array and the row hold: an array of 3 for 5
			// columns gets 3, and 3 is returned.
			int count = Math.Min(values.Length, columns.Length);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public override bool IsDBNull(int ordinal) { return GetValue(ordinal) == DBNull.Value; }
		/// <summary>
		/// The Convert methods use the current culture for strings and throw InvalidCastException
		/// on DBNull; "12" read with GetInt32 gives 12.
		/// </summary>
		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
		public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
		public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
		public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
		public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
		public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
		public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
		/// <summary>
		/// Parses the string form of the value.
		/// </summary>
		public override Guid GetGuid(int ordinal) { return new Guid(GetString(ordinal)); }
		public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
		public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
		public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
		public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

		public override DataTable GetSchemaTable()
		{
			DataTable table = new DataTable("SchemaTable");
			table.Columns.Add("ColumnName");
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("ColumnSize", typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("AllowDBNull", typeof(bool));
			table.Columns.Add("IsKey", typeof(bool));
			table.Columns.Add("BaseTableName");
			table.Columns.Add("BaseColumnName");
			for (int i = 0; i < columns.Length; i++)
				table.Rows.Add(GetName(i), i, columns[i].GetColumnSize(), GetFieldType(i), columns[i].GetIsNullable(), columns[i].GetIsKey(), columns[i].GetTableName(), columns[i].GetColumnName());
			return table;
		}
	}

	/// <summary>Fills DataSets from an ApacheHBaseCommand.</summary>
	public class ApacheHBaseDataAdapter : DbDataAdapter
	{
		public ApacheHBaseDataAdapter() { }
		public ApacheHBaseDataAdapter(ApacheHBaseCommand selectCommand) { SelectCommand = selectCommand; }
		public ApacheHBaseDataAdapter(string selectCommandText, ApacheHBaseConnection connection) { SelectCommand = new ApacheHBaseCommand(selectCommandText, connection); }
		/// <summary>
		/// The connection made here is not opened; Fill opens a closed connection and closes it
		/// again.
		/// </summary>
		public ApacheHBaseDataAdapter(string selectCommandText, string connectionString) : this(selectCommandText, new ApacheHBaseConnection(connectionString)) { }
	}

	/// <summary>A named value of an ApacheHBaseCommand (@name).</summary>
	public class ApacheHBaseParameter : DbParameter
	{
		private object value;

		/// <summary>
		/// New parameters are Input strings; ResetDbType goes back to String.
		/// </summary>
		public ApacheHBaseParameter() { DbType = DbType.String; Direction = ParameterDirection.Input; }
		public ApacheHBaseParameter(string name, object value) : this() { ParameterName = name; Value = value; }

		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; }
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override object Value { get { return value; } set { this.value = value; } }
		public override void ResetDbType() { DbType = DbType.String; }
	}

	/// <summary>The parameters of an ApacheHBaseCommand.</summary>
	public sealed class ApacheHBaseParameterCollection : DbParameterCollection
	{
		private readonly List<ApacheHBaseParameter> items = new List<ApacheHBaseParameter>();

		public ApacheHBaseParameter Add(string name, object value) { return Add(new ApacheHBaseParameter(name, value)); }
		public ApacheHBaseParameter Add(ApacheHBaseParameter parameter)
		{
			items.Add(parameter);
			return parameter;
		}
		public override int Add(object value)
		{
			items.Add((ApacheHBaseParameter)value);
			// Anything but an ApacheHBaseParameter fails the cast; the index returned is the new
			// last position.
			return items.Count - 1;
		}
		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}
		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains(value as ApacheHBaseParameter); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		public override int Count { get { return items.Count; } }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override int IndexOf(object value) { return items.IndexOf(value as ApacheHBaseParameter); }
		public override int IndexOf(string parameterName) { return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)); }
		public override void Insert(int index, object value) { items.Insert(index, (ApacheHBaseParameter)value); }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override void Remove(object value) { items.Remove(value as ApacheHBaseParameter); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		/// <summary>
		/// An unknown name gives index -1, so this and the name-based get and set throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
		public override object SyncRoot { get { return items; } }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { items[index] = (ApacheHBaseParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (ApacheHBaseParameter)value; }
	}
}
