using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Data.CData.XML;
using dvo170p;

namespace System.Data.CData.XML {
  //
  // Summary
  //
  // Reads a forward-only stream of rows from a data source.
  public class XMLDataReader : UN {
    /// <summary>
    /// Created only inside the assembly, from a result set and the name used for its schema table.
    /// </summary>
    internal XMLDataReader(global::EvdeFen.Sql.IResultSet results, string schemaTableName)
      : base(results, schemaTableName) { }
    /// <summary>
    /// The finalizer closes the reader, so a reader that is never closed still releases its results
    /// when collected.
    /// </summary>
    ~XMLDataReader() {
      Close();
    }
    /// <summary>
    /// Subscribers are added to the base delegate k, which fires when the reader closes.
    /// </summary>
    public event EventHandler Closed {
      add { k += value; }
      remove { k -= value; }
    }
    /// <summary>
    /// Both indexers go through GetValue. A name lookup resolves its ordinal first, so an unknown
    /// name fails in GetOrdinal.
    /// </summary>
    public override Object this[Int32 ordinal] {
      get { return GetValue(ordinal); }
    } // public Object this [ Int32 ]
    public override Object this[String name] {
      get { return this[GetOrdinal(name)]; }
    } // public Object this [ String ]
    public override Int32 Depth {
      get { return E(); }
    } // public Int32 Depth
    public override Int32 FieldCount {
      get { return c(); }
    } // public Int32 FieldCount
    public override Boolean HasRows {
      get { return X(); }
    } // public Boolean HasRows
    public override Boolean IsClosed {
      get { return D(); }
    } // public Boolean IsClosed
    public override Int32 RecordsAffected {
      get { return w(); }
    } // public Int32 RecordsAffected
    public override Int32 VisibleFieldCount {
      get { return base.VisibleFieldCount; }
    } // public override int VisibleFieldCount
    public override Object GetValue(Int32 ordinal) {
      return base.GetValue(ordinal);
    }
    /// <summary>
    /// Each name-based overload resolves the ordinal through GetOrdinal and then uses the ordinal
    /// overload, so both paths return the same conversion.
    /// </summary>
    public Object GetValue(String name) {
      return GetValue(GetOrdinal(name));
    } // public object GetValue ( String name )
    public override Boolean IsDBNull(Int32 ordinal) {
      return base.IsDBNull(ordinal);
    }
    public Boolean IsDBNull(String name) {
      return IsDBNull(GetOrdinal(name));
    } // public bool IsDBNull ( string name )
    public override Type GetFieldType(Int32 ordinal) {
      return base.GetFieldType(ordinal);
    }
    public Type GetFieldType(String name) {
      return GetFieldType(GetOrdinal(name));
    } // public Type GetFieldType( String name )
    public override String GetDataTypeName(Int32 ordinal) {
      return base.GetDataTypeName(ordinal);
    }
    public String GetDataTypeName(String name) {
      return GetDataTypeName(GetOrdinal(name));
    } // public String GetDataTypeName( string name )
    public override Boolean GetBoolean(Int32 ordinal) {
      return base.GetBoolean(ordinal);
    }
    public Boolean GetBoolean(String name) {
      return GetBoolean(GetOrdinal(name));
    } // public Boolean GetBoolean( String name )
    public override Byte GetByte(Int32 ordinal) {
      return base.GetByte(ordinal);
    }
    public Byte GetByte(String name) {
      return GetByte(GetOrdinal(name));
    } // public byte GetByte ( string name )
    /// <summary>
    /// A signed byte is read as Byte and reinterpreted, so 200 becomes -56.
    /// </summary>
    public SByte GetSByte(Int32 ordinal) {
      return (SByte)base.GetByte(ordinal);
    }
    public SByte GetSByte(String name) {
      return (SByte)GetByte(GetOrdinal(name));
    } // public sbyte GetSByte ( string name )
    public override Char GetChar(Int32 ordinal) {
      return base.GetChar(ordinal);
    }
    public Char GetChar(String name) {
      return GetChar(GetOrdinal(name));
    } // public char GetChar ( string name )
    public override DateTime GetDateTime(Int32 ordinal) {
      return base.GetDateTime(ordinal);
    }
    public DateTime GetDateTime(String name) {
      return GetDateTime(GetOrdinal(name));
    } // public DateTime GetDateTime ( string name )
    /// <summary>
    /// TimeSpan has no DbDataReader base method and is read through the base helper E.
    /// </summary>
    public TimeSpan GetTimeSpan(Int32 ordinal) {
      return E(ordinal);
    }
    public TimeSpan GetTimeSpan(String name) {
      return E(GetOrdinal(name));
    } // public TimeSpan GetTimeSpan ( string name )
    public override Decimal GetDecimal(Int32 ordinal) {
      return base.GetDecimal(ordinal);
    }
    public Decimal GetDecimal(String name) {
      return GetDecimal(GetOrdinal(name));
    } // public decimal GetDecimal ( String name )
    public override Double GetDouble(Int32 ordinal) {
      return base.GetDouble(ordinal);
    }
    public Double GetDouble(String name) {
      return GetDouble(GetOrdinal(name));
    } // public double GetDouble ( string name )
    public override Single GetFloat(Int32 ordinal) {
      return base.GetFloat(ordinal);
    }
    public Single GetFloat(String name) {
      return GetFloat(GetOrdinal(name));
    } // public float GetFloat ( string name )
    public override Guid GetGuid(Int32 ordinal) {
      return base.GetGuid(ordinal);
    }
    public Guid GetGuid(String name) {
      return GetGuid(GetOrdinal(name));
    } // public Guid GetGuid ( String name )
    public override Int16 GetInt16(Int32 ordinal) {
      return base.GetInt16(ordinal);
    }
    public Int16 GetInt16(String name) {
      return GetInt16(GetOrdinal(name));
    } // public short GetInt16 ( String name )
    public override Int32 GetInt32(Int32 ordinal) {
      return base.GetInt32(ordinal);
    }
    public Int32 GetInt32(String name) {
      return GetInt32(GetOrdinal(name));
    } // public int GetInt32 ( string name )
    public override Int64 GetInt64(Int32 ordinal) {
      return base.GetInt64(ordinal);
    }
    public Int64 GetInt64(String name) {
      return GetInt64(GetOrdinal(name));
    } // public long GetInt64( String name )
    /// <summary>
    /// Unsigned values are read as the signed type of the same width and reinterpreted. For
    /// example, Int16 -1 becomes 65535. No range check is made, so an unsigned value above the
    /// signed maximum depends on how the base reads it.
    /// </summary>
    public UInt16 GetUInt16(Int32 ordinal) {
      return (UInt16)base.GetInt16(ordinal);
    }
    public UInt16 GetUInt16(String name) {
      return (UInt16)GetInt16(GetOrdinal(name));
    } // public ushort GetUInt16( string name )
    public UInt32 GetUInt32(Int32 ordinal) {
      return (UInt32)base.GetInt32(ordinal);
    }
    public UInt32 GetUInt32(String name) {
      return (UInt32)GetInt32(GetOrdinal(name));
    } // public uint GetUint32( string name )
    /// <summary>
    /// An Int64 value of -1 becomes 18446744073709551615.
    /// </summary>
    public UInt64 GetUInt64(Int32 ordinal) {
      return (UInt64)base.GetInt64(ordinal);
    }
    public UInt64 GetUInt64(String name) {
      return (UInt64)GetInt64(GetOrdinal(name));
    } // public ulong GetUint64( string name )
    public override String GetString(Int32 ordinal) {
      return base.GetString(ordinal);
    }
    public String GetString(String name) {
      return GetString(GetOrdinal(name));
    } // public string GetString ( string name )
    /// <summary>
    /// The offset and length rules follow the base class. Chunked reads advance dataOffset by the
    /// returned count.
    /// </summary>
    public override Int64 GetBytes(Int32 ordinal, Int64 dataOffset, Byte[] buffer, Int32 bufferOffset, Int32 length) {
      return base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    }
    public Int64 GetBytes(String name, Int64 dataOffset, Byte[] buffer, Int32 bufferOffset, Int32 length) {
      return GetBytes(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
    } // public long GetBytes(string name, long dataOffset,byte[] buffer,int bufferOffset,int length )
    public override Int64 GetChars(Int32 ordinal, Int64 dataOffset, Char[] buffer, Int32 bufferOffset, Int32 length) {
      return base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }
    public Int64 GetChars(String name, Int64 dataOffset, Char[] buffer, Int32 bufferOffset, Int32 length) {
      return GetChars(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
    } // public long GetChars(string name, long dataOffset, char[] buffer,  int bufferOffset,  int length)
  }
}
