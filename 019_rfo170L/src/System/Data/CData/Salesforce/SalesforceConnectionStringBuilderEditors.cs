using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace System.Data.CData.Salesforce {
    /// <summary>
    /// Type converter used for editing connection string properties in visual designers.
    /// </summary>
    public class SalesforceConnectionStringBuilderConverter : TypeConverter {

        /// <summary>
        /// Every conversion direction is accepted, so the designer always offers text editing for
        /// these properties.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            return true;
        }

        /// <summary>
        /// Paired with ConvertFrom below, which turns any non-string into null instead of failing.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
            return true;
        }

        /// <summary>
        /// A value that is not a string converts to null rather than throwing.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            return (value as string);
        }

        /// <summary>
        /// CanConvertFrom accepts every source type, but anything other than a string comes back as
        /// null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return (value as string);
        }

        /// <summary>
        /// Standard values are always claimed as supported, so the grid shows a drop-down even when
        /// the property has no CandidateValueAttribute.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        /// <summary>
        /// The list comes from the CandidateValueAttribute on the property being edited. For
        /// example "None,Basic,Digest" yields three entries. Blanks around the commas are kept as
        /// part of each value.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            // This assumes the context and its PropertyDescriptor are non-null, which holds when a
            // property grid calls it.
            CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
            if (attr != null) {
                string val = attr.Value;
                // A doubled comma gives an empty entry in the list, and a null Value throws here.
                return new TypeConverter.StandardValuesCollection(val.Split(','));
            } else {
                // Without the attribute, the base converter's standard values are used.
                return base.GetStandardValues(context);
            }
        }
    }

    /// <summary>
    /// Orders connection string properties into a fixed grouping for the designer, unless the grid
    /// is sorted alphabetically.
    /// </summary>
    public class SalesforceConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        /// <summary>
        /// Returning true lets the grid expand the builder into child properties, which
        /// GetProperties below then orders.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
            // The editor service is only a Control when it is hosted inside a PropertyGrid. Any
            // other host falls through to the fixed order.
            Control control = context.GetService(typeof(IWindowsFormsEditorService)) as Control;
            // The editor service is only a Control inside a PropertyGrid, so any other host skips
            // this test and gets the fixed order.
            if (control != null && control.Parent is PropertyGrid && ((PropertyGrid)control.Parent).PropertySort == PropertySort.Alphabetical) {
                // Alphabetical sorting in the grid takes priority over the fixed order.
                return pdc; 
            }
            // Names in this list come first, in this order. Properties not named here follow in
            // their default order, so a new property must be added here to be placed within its
            // group.
            return pdc.Sort(new string[] {"User", "Password", "SecurityToken", "LoginURL", "UseSandbox", "APIVersion", "AllOrNone", "UseBulkAPI", "OAuthAccessToken", "OAuthServerUrl", "OAuthClientId", "OAuthClientSecret", "OAuthRefreshToken", "InitiateOAuth", "CallbackURL", "OAuthSettingsLocation", "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheQueryResult", "Offline", "FirewallType", "FirewallServer", "FirewallUser", "FirewallPassword", "FirewallPort", "Logfile", "MaxLogFileSize", "Verbosity", "Other", "PoolIdleTimeout", "PoolMaxSize", "PoolWaitTime", "PseudoColumns", "Readonly", "RTK", "Timeout", "UseConnectionPooling", "Location", "Tables", "Views" });
        }
    }
}

namespace System.Data.CData.Salesforce {
    /// <summary>The values a connection property may take (shown by the converter).</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class CandidateValueAttribute : Attribute {
        private String _value;
        public String Value { get { return _value; } }
        /// <summary>
        /// The candidates stay one comma-separated string until the converter splits them for the
        /// drop-down.
        /// </summary>
        public CandidateValueAttribute(String value) { _value = value; }
    }

    /// <summary>Marks a property the designer shows.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class MyBrowsableAttribute : Attribute {
        public MyBrowsableAttribute() {}
    }
}

namespace System.Data.CData.Salesforce.UI {
    /// <summary>Picks a folder for a path property in the designer.</summary>
    public class FolderSelector : UITypeEditor {
        /// <summary>
        /// Modal makes the grid show an ellipsis button that opens the dialog in EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // The dialog is disposed on every way out, including when ShowDialog throws.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog()) {
                dialog.SelectedPath = value as string;
                // Cancelling returns the value passed in, so closing the dialog never clears the
                // property.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
            }
        }
    }

    /// <summary>Picks a file for a path property in the designer.</summary>
    public class FileSelector : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                dialog.FileName = value as string;
                // Turned off so a path to a file that does not exist yet can be chosen; with it
                // on, the dialog would refuse such a name.
                dialog.CheckFileExists = false;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }
}
