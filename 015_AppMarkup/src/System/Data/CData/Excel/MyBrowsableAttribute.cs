using System;

namespace System.Data.CData.Excel {
  /// <summary>
  /// Once per property and not inherited; NamedInt is 0 unless set.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    private int namedInt;

    public MyBrowsableAttribute() {
    }

    public int NamedInt {
      get { return namedInt; }
      set { namedInt = value ; }
    }
  }
}
