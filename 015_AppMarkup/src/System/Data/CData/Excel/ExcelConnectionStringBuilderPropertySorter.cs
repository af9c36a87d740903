using System.ComponentModel;
using System.Windows.Forms;

namespace System.Data.CData.Excel {
  public class ExcelConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    /// <summary>
    /// Lets the grid expand the object into its own properties.
    /// </summary>
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }
    /// <summary>
    /// Properties come back in the fixed connection-setting order below unless the hosting
    /// PropertyGrid is set to alphabetical sort.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      // The grid's attribute filter passes through, so only properties matching it are listed.
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
      // The editor service is only a Control when hosted inside a grid; otherwise parent is null
      // and the fixed order applies.
      Control parent = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as Control;
      // Only alphabetical mode skips the fixed order; categorized mode still gets it.
      if (parent != null && parent.Parent is PropertyGrid && ((PropertyGrid)parent.Parent).PropertySort == PropertySort.Alphabetical) {
        return props;
      } else {
        // Names absent from this list follow the listed ones in the collection's default order, so
        // a new setting must be added here to get a chosen position.
        return props.Sort(new string[] { 
          "AllowFormula",
          "AutoCache",
          "BufferChanges",
          "CacheConnection",
          "CacheLocation",
          "CacheMetadata",
          "CacheQueryResult",
          "CacheProvider",
          "CacheTolerance",
          "ConnectionLifeTime",
          "DefineTables",
          "EmptyValueMode",
          "ExcelFile",
          "HasCrossSheetReferences",
          "Header",
          "IgnoreCalcError",
          "Location",
          "Logfile",
          "MaxLogFileSize",
          "MaxRows",
          "NullValueMode",
          "Offline",
          "Orientation",
          "Other",
          "PoolIdleTimeout",
          "PoolMaxSize",
          "PoolMinSize",
          "PoolWaitTime",
          "PseudoColumns",
          "Readonly",
          "Recalculate",
          "RowScanDepth",
          "RTK",
          "ShowEmptyRows",
          "SupportEnhancedSQL",
          "Tables",
          "TypeDetectionScheme",
          "UseConnectionPooling",
          "Verbosity",
          "Views"
        } );
      }
    }
  }
}
