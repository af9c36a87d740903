using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.Excel {
  /// <summary>
  /// Reads a forward-only stream of rows from the result set of an ExcelCommand.
  /// </summary>
  public class ExcelDataReader : DbDataReader {
    private global::EvdeFen.Sql.IResultSet results;
    private global::EvdeFen.Sql.ColumnInfo[] columns;
    private string schemaTableName;
    private bool closed;
    private bool hasRead;
    private bool peeked;
    private bool peekedResult;
    private EventHandler closedHandler;
    private EventHandler outputFetched;

    internal ExcelDataReader(global::EvdeFen.Sql.IResultSet results, string schemaTableName) {
      this.results = results;
      this.schemaTableName = schemaTableName;
      // A missing result set, or missing metadata, gives zero columns, so FieldCount is 0.
      this.columns = results == null ? new global::EvdeFen.Sql.ColumnInfo[0] : (results.GetMetadata() ?? new global::EvdeFen.Sql.ColumnInfo[0]);
    }

    public event EventHandler Closed {
      add { closedHandler += value; }
      remove { closedHandler -= value; }
    }

    /// <summary>Registers the handler run when a stored procedure's output values are fetched.</summary>
    internal void w(EventHandler handler) {
      outputFetched += handler;
    }

    /// <summary>Hands the output values of a stored-procedure result to the registered handler.</summary>
    internal void q() {
      // Only a stored-procedure result reaches the handler, and the sender is the result set, not
      // the reader.
      if (outputFetched != null && results is global::EvdeFen.Sql.ISPResultSet) {
        outputFetched(results, EventArgs.Empty);
      }
    }

    public override object this[int ordinal] { get { return GetValue(ordinal); } }
    public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
    public override int Depth { get { return 0; } }
    public override int FieldCount { get { return columns.Length; } }
    public override bool IsClosed { get { return closed; } }
    /// <summary>
    /// With no result set this reports -1.
    /// </summary>
    public override int RecordsAffected { get { return results == null ? -1 : results.GetRowsAffected(); } }

    public override bool HasRows {
      get {
        if (hasRead) return true;
        // HasRows advances the result set by one row. The outcome is cached so that the next Read
        // returns that row instead of skipping it.
        if (!peeked && results != null) { peekedResult = results.Next(); peeked = true; }
        return peekedResult;
      }
    }

    public override bool Read() {
      if (closed || results == null) return false;
      // The row fetched by HasRows is consumed here without moving the result set again.
      if (peeked) { peeked = false; hasRead = true; return peekedResult; }
      hasRead = true;
      return results.Next();
    }

    /// <summary>
    /// A reader holds exactly one result set.
    /// </summary>
    public override bool NextResult() { return false; }

    public override void Close() {
      // Close runs once: the result set is closed and Closed is raised a single time.
      if (closed) return;
      closed = true;
      if (results != null) results.Close();
      if (closedHandler != null) closedHandler(this, EventArgs.Empty);
    }

    public override object GetValue(int ordinal) {
      object value = results.GetValue(ordinal);
      // A null value is reported as DBNull.Value, which is what IsDBNull tests for.
      return value ?? DBNull.Value;
    }

    public override int GetValues(object[] values) {
      // Copies as many values as both the array and the row hold: a 10-slot array over 3 columns
      // fills 3.
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++) values[i] = GetValue(i);
      return count;
    }

    public override bool IsDBNull(int ordinal) { return GetValue(ordinal) == DBNull.Value; }

    public override string GetName(int ordinal) { return columns[ordinal].GetColumnName(); }

    public override int GetOrdinal(string name) {
      for (int i = 0; i < columns.Length; i++) {
        // The first column whose name matches without regard to case wins; no match throws.
        if (string.Equals(columns[i].GetColumnName(), name, StringComparison.OrdinalIgnoreCase)) return i;
      }
      throw new IndexOutOfRangeException(name);
    }

    public override Type GetFieldType(int ordinal) {
      return global::rxo180C.Rl.C(columns[ordinal].GetDataType());
    }

    public override string GetDataTypeName(int ordinal) { return columns[ordinal].GetDataTypeName(); }

    public override DataTable GetSchemaTable() {
      DataTable table = new DataTable("SchemaTable");
      table.Columns.Add("ColumnName", typeof(string));
      table.Columns.Add("ColumnOrdinal", typeof(int));
      table.Columns.Add("ColumnSize", typeof(int));
      table.Columns.Add("NumericPrecision", typeof(short));
      table.Columns.Add("NumericScale", typeof(short));
      table.Columns.Add("DataType", typeof(Type));
      table.Columns.Add("DataTypeName", typeof(string));
      table.Columns.Add("ProviderType", typeof(int));
      table.Columns.Add("AllowDBNull", typeof(bool));
      table.Columns.Add("IsKey", typeof(bool));
      table.Columns.Add("IsUnique", typeof(bool));
      table.Columns.Add("IsReadOnly", typeof(bool));
      table.Columns.Add("IsRowVersion", typeof(bool));
      table.Columns.Add("IsAutoIncrement", typeof(bool));
      table.Columns.Add("IsLong", typeof(bool));
      table.Columns.Add("IsExpression", typeof(bool));
      table.Columns.Add("IsHidden", typeof(bool));
      table.Columns.Add("IsAliased", typeof(bool));
      table.Columns.Add("BaseCatalogName", typeof(string));
      table.Columns.Add("BaseSchemaName", typeof(string));
      table.Columns.Add("BaseTableName", typeof(string));
      table.Columns.Add("BaseColumnName", typeof(string));
      for (int i = 0; i < columns.Length; i++) {
        global::EvdeFen.Sql.ColumnInfo c = columns[i];
        // The column's own table is the base table; a computed column (no table) falls back to the reader's table name.
        string baseTable = string.IsNullOrEmpty(c.GetTableName()) ? schemaTableName : c.GetTableName();
        // The values must follow the order of the columns added above. IsKey fills both IsKey and
        // IsUnique, and ProviderType takes GetDataType().
        table.Rows.Add(c.GetColumnName(), i, c.GetColumnSize(), (short)c.GetPrecision(), (short)c.GetScale(), GetFieldType(i), c.GetDataTypeName(), c.GetDataType(),
          c.GetIsNullable(), c.GetIsKey(), c.GetIsKey(), c.GetIsReadonly(), false, c.GetIsAutoIncrement(), false, false, c.GetIsHidden(), false,
          c.GetCatalogName(), c.GetSchemaName(), baseTable, c.GetColumnName());
      }
      return table;
    }

    public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
    public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
    public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
    public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
    public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
    public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
    public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
    /// <summary>
    /// Anything that is not already a Guid is parsed from its string form.
    /// </summary>
    public override Guid GetGuid(int ordinal) { object v = GetValue(ordinal); return v is Guid ? (Guid)v : new Guid(Convert.ToString(v)); }
    public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
    public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
    public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
    public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal)); }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
      byte[] data = GetValue(ordinal) as byte[];
      if (data == null) return 0;
      // A null buffer asks for the total length, and nothing is copied.
      if (buffer == null) return data.Length;
      // With 10 bytes, dataOffset 8 and length 5, two bytes are copied; an offset past the end
      // copies 0.
      int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
      Array.Copy(data, dataOffset, buffer, bufferOffset, count);
      return count;
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
      // A DBNull value converts to an empty string, so a null reads as length 0.
      string data = GetString(ordinal);
      if (buffer == null) return data.Length;
      int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
      data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
      return count;
    }

    public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
  }
}
