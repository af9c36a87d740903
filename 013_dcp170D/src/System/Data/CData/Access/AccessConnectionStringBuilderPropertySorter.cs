/*
 * Orders the connection builder's properties in a designer grid. When the hosting PropertyGrid is
 * in alphabetical mode, the collection is returned as TypeDescriptor produced it; otherwise the
 * listed names come first, in the fixed order.
 */
namespace System.Data.CData.Access {
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Windows.Forms.Design;
  
  public class AccessConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      
      
      return true;
    }
    
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      
      PropertyDescriptorCollection propsCollection = TypeDescriptor.GetProperties(value, attributes);
    
      // The editor service is cast to a Control whose parent reveals the hosting grid; without
      // such a control, the fixed order applies.
      Control c = (context.GetService(typeof(IWindowsFormsEditorService)) as Control);
      if (((c != null) 
            && (c.Parent is PropertyGrid))) {
        
        PropertyGrid grid = ((PropertyGrid)(c.Parent));
        
        // Only alphabetical mode skips the custom order; the categorized view still gets it.
        if ((grid.PropertySort == PropertySort.Alphabetical)) {
          
          return propsCollection;
        }
      }
      PropertyDescriptorCollection sorted = propsCollection.Sort(new string[] {
              "Offline",
              "DataSource",
              "Logfile",
              "MaxLogFileSize",
              "Verbosity",
              "Other",
              "PoolIdleTimeout",
              "PoolMaxSize",
              "PoolWaitTime",
              "RTK",
              "SupportEnhancedSQL",
              "UseConnectionPooling",
              "Location",
              "Tables",
              "Views"});
      
      return sorted;
    }
  }
}
