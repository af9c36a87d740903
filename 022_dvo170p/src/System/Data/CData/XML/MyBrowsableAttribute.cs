/*
 * Marks a property with one settable integer, NamedInt; it applies only to properties, at most
 * once, and is not inherited.
 */
using System.Data.Common;

namespace System.Data.CData.XML {
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute: Attribute {
    private int namedInt;
    
    public MyBrowsableAttribute() {}
    public int NamedInt {
      get { return namedInt; }
      set { namedInt = value; }
    }
  }
}
