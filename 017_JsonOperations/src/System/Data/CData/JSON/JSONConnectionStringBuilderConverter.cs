/*
 * Type converter that treats every value as a string and offers a drop-down list of standard
 * values. Conversions use "as string", so a value that is not a string becomes null.
 * GetStandardValues takes its list from the property's CandidateValueAttribute.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Globalization;

namespace System.Data.CData.JSON {
  public class JSONConnectionStringBuilderConverter : TypeConverter {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
      return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType) {
      return value as string;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
      return value as string;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      // Needs a context with a property descriptor. The text is split on commas without trimming,
      // e.g. "a,b, c" gives "a", "b" and " c". A property without the attribute gets the base
      // result.
      CandidateValueAttribute attributes = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      if (attributes != null) {
        string candidatevalues = attributes.Value;
        return new System.ComponentModel.TypeConverter.StandardValuesCollection(candidatevalues.Split(','));
      }
      return base.GetStandardValues(context);
    }
  }
}
