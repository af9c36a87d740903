namespace System.Data.CData.Excel {
  /// <summary>
  /// Value is a comma-separated list that the converter splits into choices.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited=false, AllowMultiple=false)]
  public sealed class CandidateValueAttribute : Attribute {
    private string _value;
    public string Value { get { return _value; } }

    public CandidateValueAttribute(string value) {
      _value = value;
    }
  }
}
