using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using DbConnection = System.Data.Common.DbConnection;
using ProviderCore;

namespace System.Data.CData.Access
{
	/// <summary>A SQL statement run on an AccessConnection; results are read into memory.</summary>
	public class AccessCommand : DbCommand
	{
		private AccessConnection connection;
		private string commandText;
		private readonly AccessParameterCollection parameters = new AccessParameterCollection();

		public AccessCommand() : this("", null) { }

		public AccessCommand(string commandText) : this(commandText, null) { }

		public AccessCommand(string commandText, AccessConnection connection)
		{
			this.commandText = commandText;
			this.connection = connection;
		}

		public override string CommandText { get { return commandText; } set { commandText = value; } }
		public override int CommandTimeout { get; set; }
		/// <summary>
		/// The getter always reports Text. Setting any other type throws NotSupportedException, so
		/// text is the only mode.
		/// </summary>
		public override CommandType CommandType { get { return CommandType.Text; } set { if (value != CommandType.Text) throw new NotSupportedException("Only text commands are supported."); } }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }

		public new AccessConnection Connection { get { return connection; } set { connection = value; } }
		protected override DbConnection DbConnection { get { return connection; } set { connection = (AccessConnection)value; } }

		public new AccessParameterCollection Parameters { get { return parameters; } }
		protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

		protected override DbTransaction DbTransaction { get; set; }

		public override void Cancel() { }
		public override void Prepare() { }

		protected override DbParameter CreateDbParameter() { return new AccessParameter(); }

		/// <summary>Runs the statement on the open connection.</summary>
		private IResultSet Run()
		{
			// Every execution path needs an open connection; otherwise it fails with message code
			// 201.
			if (connection == null || connection.State != ConnectionState.Open)
				throw ExceptionHandler.CreateException(201);
			connection.CheckLicense();
			QueryParameterCollection values = new QueryParameterCollection();
			foreach (AccessParameter parameter in parameters)
				values.Add(new QueryParameter(parameter.ParameterName, (int)parameter.DbType, parameter.Value is DBNull ? null : parameter.Value));
			try
			{
				return connection.GetConnection().Execute(commandText, values, -1);
			}
			catch (Exception ex)
			{
				// Any failure of the execute call reaches the caller only after
				// ExceptionHandler.ProcessException.
				throw ExceptionHandler.ProcessException(ex);
			}
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			IResultSet result = Run();
			DataTable table = new DataTable("Result");
			try
			{
				// Columns are named by alias. DataTable rejects a second column of the same name
				// with DuplicateNameException, so a result with repeated aliases fails here.
				foreach (ColumnInfo column in result.GetMetadata())
					table.Columns.Add(column.GetColumnAlias(), TypeOf(column.GetDataType()));
				// One buffer serves every row. Rows.Add copies the values into a new row, so
				// refilling the buffer leaves earlier rows unchanged.
				object[] row = new object[table.Columns.Count];
				while (result.Next())
				{
					// DataTable keeps missing values as DBNull.Value, so a null from the result is
					// converted.
					for (int i = 0; i < row.Length; i++) row[i] = result.GetValue(i) ?? DBNull.Value;
					table.Rows.Add(row);
				}
			}
			finally
			{
				// The result is closed even when adding a column or reading a row fails.
				result.Close();
			}
			// The whole result is in memory by now, so the reader holds nothing open.
			return table.CreateDataReader();
		}

		/// <summary>The rows a statement changed; -1 for a SELECT.</summary>
		public override int ExecuteNonQuery()
		{
			IResultSet result = Run();
			result.Close();
			// Text whose first non-blank characters are SELECT, in any case, gives -1 whatever the
			// result reports.
			return CommandTextIsSelect() ? -1 : result.GetRowsAffected();
		}

		public override object ExecuteScalar()
		{
			// The full result is read even though only the first value is used. No rows or no
			// columns give null, and a NULL first value gives DBNull.Value.
			using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
				return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
		}

		private bool CommandTextIsSelect()
		{
			return commandText.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The .NET type of a data type code (System.Data.DbType numbers).</summary>
		private static Type TypeOf(int dataType)
		{
			// Codes with no entry here, such as 0 or 5, give object columns. For example, 11
			// (Int32) gives int.
			switch (dataType)
			{
				case 1: return typeof(byte[]);
				case 2: return typeof(byte);
				case 3: return typeof(bool);
				case 6: return typeof(DateTime);
				case 7: return typeof(decimal);
				case 8: return typeof(double);
				case 10: return typeof(short);
				case 11: return typeof(int);
				case 12: return typeof(long);
				case 15: return typeof(float);
				case 16: return typeof(string);
				default: return typeof(object);
			}
		}
	}

	/// <summary>A named parameter of an AccessCommand (@name in the SQL).</summary>
	public sealed class AccessParameter : DbParameter
	{
		public AccessParameter() { }

		public AccessParameter(string name, object value)
		{
			ParameterName = name;
			Value = value;
		}

		public override DbType DbType { get; set; }
		/// <summary>
		/// Parameters are input only; the setter discards the value.
		/// </summary>
		public override ParameterDirection Direction { get { return ParameterDirection.Input; } set { } }
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override object Value { get; set; }
		public override void ResetDbType() { DbType = DbType.String; }
	}

	/// <summary>The parameters of an AccessCommand.</summary>
	public sealed class AccessParameterCollection : DbParameterCollection
	{
		private readonly System.Collections.Generic.List<AccessParameter> items = new System.Collections.Generic.List<AccessParameter>();

		public AccessParameter Add(string name, object value)
		{
			AccessParameter parameter = new AccessParameter(name, value);
			items.Add(parameter);
			return parameter;
		}

		public override int Add(object value)
		{
			// Anything but an AccessParameter throws InvalidCastException. The return is the new
			// index, e.g. 0 for the first parameter.
			items.Add((AccessParameter)value);
			return items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values) Add(value);
		}

		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains(value as AccessParameter); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((System.Collections.ICollection)items).CopyTo(array, index); }
		public override int Count { get { return items.Count; } }
		public override System.Collections.IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override int IndexOf(object value) { return items.IndexOf(value as AccessParameter); }
		/// <summary>
		/// Names compare case-insensitively and the first match wins; an unknown name gives -1.
		/// </summary>
		public override int IndexOf(string parameterName) { return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)); }
		public override void Insert(int index, object value) { items.Insert(index, (AccessParameter)value); }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override void Remove(object value) { items.Remove(value as AccessParameter); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		/// <summary>
		/// With an unknown name the index is -1, and List throws ArgumentOutOfRangeException. The
		/// same holds for the name-based get and set below.
		/// </summary>
		public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
		public override object SyncRoot { get { return items; } }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { items[index] = (AccessParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (AccessParameter)value; }
	}
}
