using System.ComponentModel;
using System.Windows.Forms;

namespace System.Data.CData.Excel {
  /// <summary>
  /// Accepts any type in both directions and passes strings through unchanged; anything that is not
  /// a string converts to null.
  /// </summary>
  public class ExcelConnectionStringBuilderConverter : TypeConverter {
    /// <summary>
    /// Claiming every type lets the grid route any value through this converter.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) { return (true); }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) { return (true); }
    public override object ConvertTo(ITypeDescriptorContext context, Globalization.CultureInfo culture, object value, Type destType) { return value as string; }
    public override object ConvertFrom(ITypeDescriptorContext context, Globalization.CultureInfo culture, object value) { return value as string; }
    /// <summary>
    /// The values are offered but not exclusive, so the grid still accepts typed text.
    /// </summary>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
    
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      // Throws if the editor is used without a property context, since context and its
      // PropertyDescriptor are dereferenced unchecked.
      CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (attr != null) {
        string value = attr.Value;
        // The split keeps surrounding spaces, so "A, B" offers "A" and " B" as separate choices.
        return new StandardValuesCollection(value.Split(new char[] { ',' }));
      }
      // Without the attribute the base TypeConverter returns null, so no list is offered.
      return base.GetStandardValues(context);
    }
  }
}
