using System;

namespace System.Data.CData.XML {
  /// <summary>
  /// Attribute that specifies potential values for a connection string property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    /// <summary>
    /// Holds the comma-separated list exactly as given. It is split by the converter, not here.
    /// </summary>
    private String _value;

    public String Value {
      get { return _value; }
    }
    /// <summary>
    /// Pass a comma-separated list of values, for example "true,false". The value is stored
    /// unvalidated, and a null value will fail when the converter splits it.
    /// </summary>
    public CandidateValueAttribute(String value) {
      _value = value;
    }
  }
}
