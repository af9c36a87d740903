namespace rxo180C {
  /// <summary>Base of the workbook part writers (styles, comments, charts): element start/end hooks.</summary>
  internal partial class Cxp {
    /// <summary>
    /// Both hooks do nothing here; a writer overrides only the events it needs.
    /// </summary>
    protected internal virtual void cR(string namespaceUri, string name, string qualifiedName, bool isEmpty) { }
    protected internal virtual void cs(string namespaceUri, string name, string qualifiedName, bool isEmpty) { }
  }

  /// <summary>Base of the formula engine's cell tables: read one cell, write a block of cells.</summary>
  internal partial class CMk {
    /// <summary>
    /// By default no cell has a value and a block write reports false.
    /// </summary>
    public virtual object ge(int row, int column) { return null; }
    public virtual bool Oe(int[] rows, int[] columns, object[] values) { return false; }
  }
}
