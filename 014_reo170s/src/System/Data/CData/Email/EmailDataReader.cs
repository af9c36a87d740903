/*
 * Forward reader over a query result set that exposes rows through the IDataReader accessors. Each
 * ordinal accessor defers to the CommonDataReader base, and each name overload first resolves the
 * column with GetOrdinal and then calls the ordinal form, so a name goes through the same
 * conversion as its position. Unsigned and signed-byte readers reuse the signed reader of the same
 * width and reinterpret the bits. A finalizer closes the reader if the caller never did.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.CData;

namespace System.Data.CData.Email {
  public class EmailDataReader : CommonDataReader {
    #region "Constructors"
    
    /// <summary>
    /// Internal, so readers are built only from within this assembly, from a result set and the
    /// name used for the schema table.
    /// </summary>
    internal EmailDataReader(global::EvdeFen.Sql.IResultSet results, string schemaTableName) : base(results, schemaTableName) {
    }

    /// <summary>
    /// Closes an abandoned reader when it is collected; this Close can run on the finalizer thread
    /// and after the caller has already closed the reader.
    /// </summary>
    ~EmailDataReader() {
      Close();
    }
    
    #endregion

    #region "EventHandlers"
    
    /// <summary>
    /// Subscriptions go straight into the inherited closedHandler delegate field; nothing is stored
    /// in this class.
    /// </summary>
    public event EventHandler Closed {
      add {
        closedHandler += value;
      }
      remove {
        closedHandler -= value;
      }
    }
    
    #endregion
    
    #region "IDataReader Members"
    
    /// <summary>
    /// Returns exactly what GetValue returns for the position, so both stay consistent if GetValue
    /// changes.
    /// </summary>
    public override object this[int ordinal] {
      get {
        object o = GetValue(ordinal);
        return o;
      }
    }

    public override object this[string name] {
      get {
        // Resolves the ordinal first; any failure for an unknown name comes from GetOrdinal before
        // a value is read.
        object o = this[GetOrdinal(name)];
        return o;
      }
    }
        
    /// <summary>
    /// Depth, FieldCount, HasRows, IsClosed and RecordsAffected each read the matching Get method
    /// of the base and return it unchanged.
    /// </summary>
    public override int Depth {
      get {
        int depth = GetDepth();
        return depth;
      }
    }

    public override int FieldCount {
      get {
        int count = GetFieldCount();
        return count;
      }
    }

    public override bool HasRows {
      get {
        bool hasRows = GetHasRows();
        return hasRows;
      }
    }

    public override bool IsClosed {
      get {
        bool isClosed = GetIsClosed();
        return isClosed;
      }
    }

    public override int RecordsAffected {
      get {
        int recordsAffected = GetRecordsAffected();
        return recordsAffected;
      }
    }
    
    public override int VisibleFieldCount {
      get { return base.VisibleFieldCount; }
    }

    public override object GetValue(int ordinal) {
      return base.GetValue(ordinal);
    }

    /// <summary>
    /// Every name overload below follows one pattern: look up the ordinal, then call the virtual
    /// ordinal overload, so an override of the ordinal form also applies to lookups by name.
    /// </summary>
    public object GetValue(string name) {
      object o = GetValue(GetOrdinal(name));
      return o;
    }

    public override bool IsDBNull(int ordinal) {
      bool isDBNull = base.IsDBNull(ordinal);
      return isDBNull;
    }

    public bool IsDBNull(string name) {
      bool isDBNull = IsDBNull(GetOrdinal(name));
      return isDBNull;
    }

    public override Type GetFieldType(int ordinal) {
      Type type = base.GetFieldType(ordinal);
      return type;
    }

    public Type GetFieldType(string name) {
      Type type = GetFieldType(GetOrdinal(name));
      return type;
    }

    public override string GetDataTypeName(int ordinal) {
      string name = base.GetDataTypeName(ordinal);
      return name;
    }

    public string GetDataTypeName(string name) {
      string dataTypeName = GetDataTypeName(GetOrdinal(name));
      return dataTypeName;
    }

    public override bool GetBoolean(int ordinal) {
      bool value = base.GetBoolean(ordinal);
      return value;
    }

    public bool GetBoolean(string name) {
      bool value = GetBoolean(GetOrdinal(name));
      return value;
    }

    public override byte GetByte(int ordinal) {
      byte value = base.GetByte(ordinal);
      return value;
    }

    public byte GetByte(string name) {
      byte value = GetByte(GetOrdinal(name));
      return value;
    }

    /// <summary>
    /// Reads the column as a byte and reinterprets it in the default unchecked context: a stored
    /// 200 comes back as -56.
    /// </summary>
    public sbyte GetSByte(int ordinal) {
      sbyte value = (sbyte)base.GetByte(ordinal);
      return value;
    }

    public sbyte GetSByte(string name) {
      sbyte value = (sbyte)GetByte(GetOrdinal(name));
      return value;
    }

    public override char GetChar(int ordinal) {
      char value = base.GetChar(ordinal);
      return value;
    }

    public char GetChar(string name) {
      char value = GetChar(GetOrdinal(name));
      return value;
    }

    public override DateTime GetDateTime(int ordinal) {
      DateTime value = base.GetDateTime(ordinal);
      return value;
    }

    public DateTime GetDateTime(string name) {
      DateTime value = GetDateTime(GetOrdinal(name));
      return value;
    }
    
    /// <summary>
    /// IDataReader has no TimeSpan member, so both overloads go straight to the base ReadTimeSpan
    /// instead of through GetValue.
    /// </summary>
    public TimeSpan GetTimeSpan(int ordinal) {
      TimeSpan value = ReadTimeSpan(ordinal);
      return value;
    }

    public TimeSpan GetTimeSpan(string name) {
      TimeSpan value = ReadTimeSpan(GetOrdinal(name));
      return value;
    }

    public override decimal GetDecimal(int ordinal) {
      decimal value = base.GetDecimal(ordinal);
      return value;
    }

    public decimal GetDecimal(string name) {
      decimal value = GetDecimal(GetOrdinal(name));
      return value;
    }

    public override double GetDouble(int ordinal) {
      double value = base.GetDouble(ordinal);
      return value;
    }

    public double GetDouble(string name) {
      double value = GetDouble(GetOrdinal(name));
      return value;
    }

    public override float GetFloat(int ordinal) {
      float value = base.GetFloat(ordinal);
      return value;
    }

    public float GetFloat(string name) {
      float value = GetFloat(GetOrdinal(name));
      return value;
    }

    public override Guid GetGuid(int ordinal) {
      Guid value = base.GetGuid(ordinal);
      return value;
    }

    public Guid GetGuid(string name) {
      Guid value = GetGuid(GetOrdinal(name));
      return value;
    }

    public override short GetInt16(int ordinal) {
      short value = base.GetInt16(ordinal);
      return value;
    }

    public short GetInt16(string name) {
      short value = GetInt16(GetOrdinal(name));
      return value;
    }

    public override int GetInt32(int ordinal) {
      int value = base.GetInt32(ordinal);
      return value;
    }

    public int GetInt32(string name) {
      int value = GetInt32(GetOrdinal(name));
      return value;
    }

    public override long GetInt64(int ordinal) {
      long value = base.GetInt64(ordinal);
      return value;
    }

    public long GetInt64(string name) {
      long value = GetInt64(GetOrdinal(name));
      return value;
    }

    /// <summary>
    /// Unsigned readers cast the signed value of the same width, keeping bits instead of checking
    /// range: an Int16 of -1 reads as 65535, and an Int32 of -1 as 4294967295.
    /// </summary>
    public ushort GetUInt16(int ordinal) {
      ushort value = (ushort) base.GetInt16(ordinal);
      return value;
    }

    public ushort GetUInt16(string name) {
      ushort value = (ushort) GetInt16(GetOrdinal(name));
      return value;
    }

    public uint GetUInt32(int ordinal) {
      uint value = (uint) base.GetInt32(ordinal);
      return value;
    }

    public uint GetUInt32(string name) {
      uint value = (uint) GetInt32(GetOrdinal(name));
      return value;
    }

    /// <summary>
    /// Likewise a negative Int64 maps above 9223372036854775807; -1 becomes 18446744073709551615.
    /// </summary>
    public ulong GetUInt64(int ordinal) {
      ulong value = (ulong) base.GetInt64(ordinal);
      return value;
    }

    public ulong GetUInt64(string name) {
      ulong value = (ulong) GetInt64(GetOrdinal(name));
      return value;
    }

    public override string GetString(int ordinal) {
      string value = base.GetString(ordinal);
      return value;
    }

    public string GetString(string name) {
      string value = GetString(GetOrdinal(name));
      return value;
    }

    /// <summary>
    /// The count returned is whatever the base reports for the copy into buffer starting at
    /// bufferOffset.
    /// </summary>
    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
      long count = base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
      return count;
    }

    public long GetBytes(string name, long dataOffset, byte[] buffer, int bufferOffset, int length) {
      long count = GetBytes(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
      return count;
    }

    /// <summary>
    /// Character reads mirror GetBytes, with the same offsets and count semantics taken from the
    /// base.
    /// </summary>
    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
      long count = base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
      return count;
    }

    public long GetChars(string name, long dataOffset, char[] buffer, int bufferOffset, int length) {
      long count = GetChars(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
      return count;
    }
    
    #endregion
  }
}
