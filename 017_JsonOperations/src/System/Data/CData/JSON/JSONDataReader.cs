using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel.Design;
using System.Data.CData.JSON;
using System.Text;
using EvdeFen.Sql;
using JsonOperations;
namespace System.Data.CData.JSON {
  /// <summary>
  /// A DbDataReader which can be used to read-only access the data in an underlying data source in a forward-only direction.
  /// </summary>
  public class JSONDataReader : ProviderDataReader {
    /// <summary>
    /// Takes the result set and schema table name as they are and passes both straight to the base
    /// reader; nothing is checked here.
    /// </summary>
    internal JSONDataReader(IResultSet results, String schemaTableName) 
      : base(results, schemaTableName) {
    }

    /// <summary>
    /// Closes the reader when it is collected without having been closed, so the result set does
    /// not stay open until process exit.
    /// </summary>
    ~JSONDataReader(){
      Close();
    }

    /// <summary>
    /// Occurs when the reader is closed.
    /// </summary>
    public event EventHandler Closed { 
      // Stores handlers in the closed field; when and how that field is raised is up to the base
      // reader.
      add{ 
        closed += value; 
      }
      remove {
        closed -= value;
      }
    }

    /// <summary>
    /// Gets the field_name column value.
    /// </summary>
    /// <value>The field_name column value</value>
    public override object this[int ordinal] {
      // Same value as GetValue, so indexer and GetValue can never disagree.
      get {
        return GetValue(ordinal);
      }
    }

    /// <summary>
    /// Gets the field_name column value.
    /// </summary>
    /// <value>The field_name column value</value>
    public override object this[String name] {
      get {
        // An unknown name fails in GetOrdinal before any value is read.
        return this[GetOrdinal(name)];
      }
    }

    /// <summary>
    /// Gets a value indicating the depth of nesting for the current row of this DbDataReader.
    /// </summary>
    /// <value>
    /// The level of nesting.
    /// </value>
    public override int Depth {
      get { 
        return GetDepth();
      }
    }

    /// <summary>
    /// When overridden in a derived class, gets the number of columns in the current row.
    /// </summary>
    /// <value>
    /// The number of columns in the result set
    /// </value>
    public override int FieldCount {
      get {
        return GetFieldCount();
      }
    }

    /// <summary>
    /// When overridden in a derived class, gets a value that indicates whether the DbDataReader contains one or more rows.
    /// </summary>
    /// <value>
    /// <b>true</b> if the DbDataReader contains one or more rows; otherwise <b>false</b>.
    /// </value>
    public override bool HasRows {
      get {
        return HasData();
      }
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the data reader is closed.
    /// </summary>
    /// <value>
    /// <b>true</b> if the DbDataReader is closed; otherwise <b>false</b>.
    /// </value>
    public override bool IsClosed {
      get {
        return IsResultSetClosed();
      }
    }

    /// <summary>
    /// Gets the number of rows changed, inserted, or deleted by execution of the SQL statement.
    /// </summary>
    /// <value>
    /// The records affected.
    /// </value>
    public override int RecordsAffected {
      get { 
        return GetRecordsAffected();
      }
    }

    /// <summary>
    /// Returns the base value unchanged; overridden only so it shows on this type.
    /// </summary>
    public override int VisibleFieldCount {
      get {
        return base.VisibleFieldCount;
      }
    }

    /// <summary>
    /// Gets the value of the specified column as an instance of <see cref="System.Object"/>
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override Object GetValue(int ordinal) {
      return base.GetValue(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as an instance of <see cref="System.Object"/>
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public Object GetValue(String name) {
      // Every name-based getter below follows this pattern: resolve the ordinal once, then call
      // the ordinal overload, so conversion rules live in one place.
      return GetValue(GetOrdinal(name));
    }

    /// <summary>
    /// Gets a value that indicates whether the column contains non-existent or missing values.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>true if the specified column is equivalent to DBNull; otherwise false.</returns>
    public override bool IsDBNull(int ordinal) {
      return base.IsDBNull(ordinal);
    }

    /// <summary>
    /// Gets a value that indicates whether the column contains non-existent or missing values.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns><b>true</b> if the specified column is equivalent to DBNull; otherwise <b>false</b>.</returns>
    public bool IsDBNull(String name) {
      return IsDBNull(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the <see cref="Type"/> that is the data type of the object.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The <see cref="Type"/> that is the data type of the object.</returns>
    public override Type GetFieldType(int ordinal) {
      return base.GetFieldType(ordinal);
    }

    /// <summary>
    /// Gets the <see cref="Type"/> that is the data type of the object.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The <see cref="Type"/> that is the data type of the object.</returns>
    public Type GetFieldType(String name) {
      return GetFieldType(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the data type information for the specified column.
    /// </summary>
    /// <param name="ordinal">The column index within the result set.</param>
    /// <returns>A string representing the data type of the specified object.</returns>
    public override string GetDataTypeName(int ordinal) {
      return base.GetDataTypeName(ordinal);
    }

    /// <summary>
    /// Gets the data type information for the specified column.
    /// </summary>
    /// <param name="name">The name to retrieve the data type for.</param>
    /// <returns>A string representing the data type of the specified object.</returns>
    public string GetDataTypeName(String name) {
      return GetDataTypeName(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a Boolean.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override bool GetBoolean(int ordinal) {
      return base.GetBoolean(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a Boolean.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public bool GetBoolean(String name) {
      return GetBoolean(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 8-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override byte GetByte(int ordinal) {
      return base.GetByte(ordinal);
    }

    /// <summary>
    /// Gets the 8-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public byte GetByte(String name) {
      return GetByte(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 8-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public SByte GetSByte(int ordinal) {
      // Unchecked narrowing cast from the byte read by the base reader: 200 comes back as -56
      // rather than throwing.
      return (SByte)base.GetByte(ordinal);
    }

    /// <summary>
    /// Gets the 8-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public SByte GetSByte(String name) {
      // Same reinterpretation as the ordinal overload; a byte above 127 becomes negative.
      return (SByte)GetByte(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a single character.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override char GetChar(int ordinal) {
      return base.GetChar(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a single character.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public char GetChar(String name) {
      return GetChar(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a DateTime object.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override DateTime GetDateTime(int ordinal) {
      return base.GetDateTime(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a DateTime object.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public DateTime GetDateTime(String name) {
      return GetDateTime(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a TimeSpan object.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public new TimeSpan GetTimeSpan(int ordinal) {
      // Hides rather than overrides the base method, so a caller holding a DbDataReader reference
      // does not reach this code.
      return GetTimeSpanInternal(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a TimeSpan object.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public TimeSpan GetTimeSpan(String name) {
      return GetTimeSpanInternal(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a decimal.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override decimal GetDecimal(int ordinal) {
      return base.GetDecimal(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a decimal.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public decimal GetDecimal(String name) {
      return GetDecimal(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a double.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override double GetDouble(int ordinal) {
      return base.GetDouble(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a double.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public double GetDouble(String name) {
      return GetDouble(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a single-precision floating point number.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override float GetFloat(int ordinal) {
      return base.GetFloat(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a single-precision floating point number.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public float GetFloat(String name) {
      return GetFloat(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the GUID value of the specified field.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override Guid GetGuid(int ordinal) {
      return base.GetGuid(ordinal);
    }

    /// <summary>
    /// Gets the GUID value of the specified field.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public Guid GetGuid(String name) {
      return GetGuid(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 16-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override Int16 GetInt16(int ordinal) {
      return base.GetInt16(ordinal);
    }

    /// <summary>
    /// Gets the 16-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public Int16 GetInt16(String name) {
      return GetInt16(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 32-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override Int32 GetInt32(int ordinal) {
      return base.GetInt32(ordinal);
    }

    /// <summary>
    /// Gets the 32-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public Int32 GetInt32(String name) {
      return GetInt32(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 64-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override Int64 GetInt64(int ordinal) {
      return base.GetInt64(ordinal);
    }

    /// <summary>
    /// Gets the 64-bit signed integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public Int64 GetInt64(String name) {
      return GetInt64(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 16-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public ushort GetUInt16(int ordinal) {
      // Converts the stored value itself, so 65535 is read as is; a value outside 0..65535 throws.
      return Convert.ToUInt16(GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gets the 16-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public ushort GetUInt16(String name) {
      return GetUInt16(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 32-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public uint GetUInt32(int ordinal) {
      // Converts the stored value itself, so 4294967295 is read as is; a value outside the UInt32
      // range throws.
      return Convert.ToUInt32(GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gets the 32-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public uint GetUInt32(String name) {
      return GetUInt32(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the 64-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public ulong GetUInt64(int ordinal) {
      // Converts the stored value itself, so values above Int64.MaxValue are read as is; a value
      // outside the UInt64 range throws.
      return Convert.ToUInt64(GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gets the 64-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public ulong GetUInt64(String name) {
      return GetUInt64(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the value of the specified column as a String.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column.</returns>
    public override String GetString(int ordinal) {
      return base.GetString(ordinal);
    }

    /// <summary>
    /// Gets the value of the specified column as a String.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the specified column.</returns>
    public String GetString(String name) {
      return GetString(GetOrdinal(name));
    }

    /// <summary>
    /// Reads a stream of bytes from the specified column offset into the buffer as an array, starting at 
    /// the given buffer offset.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <param name="dataOffset">The index within the binary data field at which the reading is to start.</param>
    /// <param name="buffer">The buffer into which to read the data.</param>
    /// <param name="bufferOffset">The index within the destination buffer at which to begin writing the data.</param>
    /// <param name="length">The number of bytes to write.</param>
    /// <returns>The actual number of bytes read.</returns>
    public override long GetBytes(int ordinal, long dataOffset, Byte[] buffer, int bufferOffset, int length) {
      // Offsets, buffer bounds and the count returned are all decided by the base reader.
      return base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    /// <summary>
    /// Reads a stream of bytes from the specified column offset into the buffer as an array, starting at 
    /// the given buffer offset.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <param name="dataOffset">The index within the binary data field at which the reading is to start.</param>
    /// <param name="buffer">The buffer into which to read the data.</param>
    /// <param name="bufferOffset">The index within the destination buffer at which to begin writing the data.</param>
    /// <param name="length">The number of bytes to write.</param>
    /// <returns>The actual number of bytes read.</returns>
    public long GetBytes(String name, long dataOffset, Byte[] buffer, int bufferOffset, int length) {
      return GetBytes(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
    }

    /// <summary>
    /// Character counterpart of GetBytes; all offset handling is in the base reader.
    /// </summary>
    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
      return base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    /// <summary>
    /// Name-based overload; the name is resolved to an ordinal first, like the other getters.
    /// </summary>
    public long GetChars(string name, long dataOffset, char[] buffer, int bufferOffset, int length) {
      return GetChars(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
    }
  }
}
