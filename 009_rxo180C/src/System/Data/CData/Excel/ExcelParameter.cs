using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.Excel {
  /// <summary>
  /// A parameter of an ExcelCommand; its name is used with or without the leading '@'.
  /// </summary>
  public class ExcelParameter : DbParameter, ICloneable {
    private string name = "";
    private string sourceColumn = "";
    private object value;
    /// <summary>
    /// DbType.Object is the default, and ResetDbType restores it.
    /// </summary>
    private DbType dbType = DbType.Object;

    public ExcelParameter() { }

    public ExcelParameter(string name, DbType dbType) {
      this.name = name;
      this.dbType = dbType;
    }

    public ExcelParameter(string name, object value) {
      this.name = name;
      this.value = value;
    }

    /// <summary>The name handed to the SQL layer.</summary>
    internal string Ai() { return name; }

    public override DbType DbType { get { return dbType; } set { dbType = value; } }
    public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
    public override bool IsNullable { get; set; }
    /// <summary>
    /// Assigning null stores an empty name.
    /// </summary>
    public override string ParameterName { get { return name; } set { name = value ?? ""; } }
    public override int Size { get; set; }
    public override string SourceColumn { get { return sourceColumn; } set { sourceColumn = value ?? ""; } }
    public override bool SourceColumnNullMapping { get; set; }
    public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
    public override object Value { get { return value; } set { this.value = value; } }
    public override void ResetDbType() { dbType = DbType.Object; }

    public object Clone() {
      // MemberwiseClone is shallow, so the clone shares the same Value object.
      return MemberwiseClone();
    }
  }

  /// <summary>
  /// The parameters of an ExcelCommand, looked up by name without regard to case.
  /// </summary>
  public class ExcelParameterCollection : DbParameterCollection {
    private readonly System.Collections.Generic.List<ExcelParameter> items = new System.Collections.Generic.List<ExcelParameter>();
    private readonly object syncRoot = new object();

    public ExcelParameter Add(ExcelParameter parameter) { items.Add(parameter); return parameter; }
    public ExcelParameter Add(string name, object value) { return Add(new ExcelParameter(name, value)); }
    public new ExcelParameter this[int index] { get { return items[index]; } set { items[index] = value; } }
    /// <summary>
    /// An unknown name makes IndexOf return -1, and the list indexer then throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public new ExcelParameter this[string name] { get { return items[IndexOf(name)]; } set { items[IndexOf(name)] = value; } }

    /// <summary>
    /// Anything other than an ExcelParameter fails the cast; the return value is the index of the
    /// new item.
    /// </summary>
    public override int Add(object value) { items.Add((ExcelParameter)value); return items.Count - 1; }
    public override void AddRange(Array values) { foreach (object v in values) Add(v); }
    public override void Clear() { items.Clear(); }
    public override bool Contains(object value) { return items.Contains(value as ExcelParameter); }
    public override bool Contains(string value) { return IndexOf(value) >= 0; }
    public override void CopyTo(Array array, int index) { ((System.Collections.ICollection)items).CopyTo(array, index); }
    public override int Count { get { return items.Count; } }
    public override System.Collections.IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    public override int IndexOf(object value) { return items.IndexOf(value as ExcelParameter); }
    public override int IndexOf(string parameterName) {
      // All leading '@' are stripped on both sides and case is ignored, so "@Id" finds "id". With
      // duplicate names the first one wins.
      string wanted = (parameterName ?? "").TrimStart('@');
      for (int i = 0; i < items.Count; i++) {
        if (string.Equals(items[i].ParameterName.TrimStart('@'), wanted, StringComparison.OrdinalIgnoreCase)) return i;
      }
      return -1;
    }
    public override void Insert(int index, object value) { items.Insert(index, (ExcelParameter)value); }
    public override bool IsFixedSize { get { return false; } }
    public override bool IsReadOnly { get { return false; } }
    public override bool IsSynchronized { get { return false; } }
    public override void Remove(object value) { items.Remove(value as ExcelParameter); }
    public override void RemoveAt(int index) { items.RemoveAt(index); }
    /// <summary>
    /// An unknown name throws ArgumentOutOfRangeException.
    /// </summary>
    public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
    /// <summary>
    /// SyncRoot is only a lock object; the list itself is not synchronized.
    /// </summary>
    public override object SyncRoot { get { return syncRoot; } }
    protected override DbParameter GetParameter(int index) { return items[index]; }
    protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
    protected override void SetParameter(int index, DbParameter value) { items[index] = (ExcelParameter)value; }
    protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (ExcelParameter)value; }
  }
}
