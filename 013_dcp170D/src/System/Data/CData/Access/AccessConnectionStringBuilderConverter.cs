/*
 * Supplies a permissive TypeConverter for designer properties. String values pass through
 * unchanged, and a drop-down of standard values comes from a CandidateValueAttribute on the edited
 * property when one is present.
 */
namespace System.Data.CData.Access {
  using System;
  using System.ComponentModel;
  using System.Globalization;
  
  public class AccessConnectionStringBuilderConverter : TypeConverter {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
      
      
      bool ret = true;
      return ret;
    }
    
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      
      
      bool ret = true;
      return ret;
    }
    
    /// <summary>
    /// Ignores destType and culture; any value that is not a string converts to null.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
      
      
      object ret = (value as System.String);
      return ret;
    }
    
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
      
      
      object ret = (value as System.String);
      return ret;
    }
    
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      
      
      bool ret = true;
      return ret;
    }
    
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      
      
      
      // The attribute's Value is split on commas without trimming, so "A,B,C" yields three entries
      // and "A, B" yields "A" and " B".
      CandidateValueAttribute candidateValueAtt = ((CandidateValueAttribute)(context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)]));
      
      StandardValuesCollection svc;
      if ((candidateValueAtt != null)) {
        
        string candidates = candidateValueAtt.Value;
        svc = new StandardValuesCollection(candidates.Split(','));
      } else {
        
        // Without the attribute, the base TypeConverter's standard values are used.
        svc = base.GetStandardValues(context);
      }
      
      return svc;
    }
  }
}
