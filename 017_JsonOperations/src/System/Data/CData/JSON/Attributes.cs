/*
 * Declares two property-only, single-use, non-inherited attributes: one carries the
 * comma-separated candidate values that the connection-string converter offers, and one holds an
 * integer set through a named argument.
 */
using System;

namespace System.Data.CData.JSON {
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    private string _value;

    public string Value { get { return _value; } }

    public CandidateValueAttribute(string value) {
      _value = value;
    }
  }

  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    private int namedInt;

    public MyBrowsableAttribute() {
    }

    public int NamedInt { get { return namedInt; } set { namedInt = value; } }
  }
}
