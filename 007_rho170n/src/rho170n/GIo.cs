using System;
using System.Linq;
using System.Collections.Generic;

namespace rho170n {

  /// <summary>
  /// Immutable, encapsulates a byte sequence. This can be used to hold image pixel data, protocol
  /// buffers, and non Unicode-encoded text such as encrypted data.
  /// 
  /// This acts like an immutable array so that you don't need to worry about threading issues.
  /// </summary>
  internal sealed class GIo : System.Collections.Generic.IEnumerable<byte>, System.Collections.IEnumerable, System.IEquatable<GIo> {
    
    private readonly byte[] bytes;
    
    /// <summary>
    /// Gets a ByteString that wraps the specified byte array. The caller should
    /// not mutate the contents of the byte array after calling this method.
    /// </summary>
    internal static GIo n(byte[] bytes) {
      return new GIo(bytes);
    }
    
    /// <summary>
    /// Constructs a new ByteString from the given byte array. The array is
    /// *not* copied, and must not be modified after this constructor is called.
    /// </summary>
    private GIo(byte[] bytes) {
      this.bytes = bytes;
    }
    
    private static readonly GIo empty = new GIo(new byte[0]);
    
    /// <summary>
    /// Gets an empty ByteString.
    /// </summary>
    public static GIo J() {
      return empty;
    }
    
    /// <summary>
    /// Gets the length of this ByteString.
    /// </summary>
    public int X() {
      return bytes.Length;
    }
    
    /// <summary>
    /// Returns a copy of the underlying byte array.
    /// </summary>
    public byte[] R() {
      return (byte[])bytes.Clone();
    }
    
    /// <summary>
    /// Constructs a base-64 representation of this ByteString.
    /// </summary>
    public string L() {
      return System.Convert.ToBase64String(bytes);
    }
    
    /// <summary>
    /// Constructs a new ByteString from the Base64 Encoded String.
    /// </summary>
    public static GIo g(string bytes) {
      return (bytes == "") ? J() : new GIo(System.Convert.FromBase64String(bytes));
    }
    
    /// <summary>
    /// Constructs a ByteString from a copy of the given bytes, so further
    /// modifications to the array do not affect the returned ByteString.
    /// </summary>
    public static GIo u(params byte[] bytes) {
      return new GIo((byte[])bytes.Clone());
    }
    
    /// <summary>
    /// Constructs a new ByteString from the given bytes. The bytes are copied,
    /// so further modifications to the array do not affect the returned ByteString.
    /// </summary>
    public static GIo d(byte[] bytes, int offset, int count) {
      byte[] portion = new byte[count];
      ByteStringHelper.WriteTo(bytes, offset, portion, 0, count);
      return new GIo(portion);
    }
    
    /// <summary>
    /// Decodes the bytes of this ByteString with the given encoding.
    /// </summary>
    public string q(System.Text.Encoding encoding) {
      return encoding.GetString(bytes, 0, bytes.Length);
    }
    
    /// <summary>
    /// Decodes the bytes of this ByteString as UTF-8.
    /// </summary>
    public string v() {
      return this.q(System.Text.Encoding.UTF8);
    }
    
    /// <summary>
    /// Returns an enumerator which iterates over the bytes in this ByteString
    /// </summary>
    public System.Collections.Generic.IEnumerator<byte> GetEnumerator() {
      return ((global::System.Collections.Generic.IEnumerable<byte>) bytes).GetEnumerator();
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    
    /// <summary>
    /// Wraps the bytes in a new GIJ.
    /// </summary>
    public GIJ Y() {
      return new GIJ(this.bytes);
    }
    
    /// <summary>
    /// Checks whether two ByteStrings are equal.
    /// </summary>
    public static bool operator ==(GIo lhs, GIo rhs) {
      if (object.ReferenceEquals(lhs, rhs)) {
        return true;
      }
      if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null)) {
        return false;
      }
      if (lhs.bytes.Length != rhs.bytes.Length) {
        return false;
      }
      
      for (int i = 0; i < lhs.X(); i++) {
        if (rhs.bytes[i] != lhs.bytes[i]) {
          return false;
        }
      }
      return true;
    }
    
    /// <summary>
    /// Checks whether two ByteStrings are not equal.
    /// </summary>
    public static bool operator !=(GIo lhs, GIo rhs) {
      return !(lhs == rhs);
    }
    
    public override bool Equals(object obj) {
      return this == (obj as GIo);
    }
    
    public override int GetHashCode() {
      int ret = 23;
      
      foreach (byte b in bytes) {
        ret = (ret << 8) | b;
      }
      return ret;
    }
    
    public bool Equals(GIo other) {
      return this == other;
    }
    
    internal void I(GIq stream) {
      stream.v(bytes, 0, bytes.Length);
    }
  }
  
}
