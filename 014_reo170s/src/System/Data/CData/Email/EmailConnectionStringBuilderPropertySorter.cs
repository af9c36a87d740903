/*
 * Expandable converter that sets the order in which a connection-string builder's properties
 * appear in a property grid. When the grid hosting the editor is set to alphabetical sorting, the
 * properties are returned as the type descriptor gives them. Otherwise they are placed in a fixed
 * order that starts with connection settings, then caching, firewall, logging and general options,
 * and ends with proxy and schema settings.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace System.Data.CData.Email {
  public class EmailConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
      // The editor service counts only if the host supplies it as a Control whose parent is a
      // PropertyGrid; any other host falls through to the fixed order.
      Control parent = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as Control;
      if (parent != null && parent.Parent is PropertyGrid && ((PropertyGrid)parent.Parent).PropertySort == PropertySort.Alphabetical) {
        return props;
      } else {
        // Names listed here come first, in this order; PropertyDescriptorCollection.Sort places
        // any property not in the list after them in its default, usually alphabetical, order.
        return props.Sort(new string[] { 
          "Protocol",
          "User",
          "Password",
          "Server",
          "Port",
          "SMTPServer",
          "SMTPPort",
          "AutoCache",
          "CacheConnection",
          "CacheLocation",
          "CacheMetadata",
          "CacheProvider",
          "CacheQueryResult",
          "Offline",
          "FirewallType",
          "FirewallServer",
          "FirewallUser",
          "FirewallPassword",
          "FirewallPort",
          "Logfile",
          "MaxLogFileSize",
          "Verbosity",
          "EmailService",
          "IncludeMessage",
          "IsHTML",
          "KeepAlive",
          "ListMailboxes",
          "MaxItems",
          "Other",
          "PoolIdleTimeout",
          "PoolMaxSize",
          "PoolWaitTime",
          "PseudoColumns",
          "Readonly",
          "RTK",
          "SSLServerCert",
          "SupportEnhancedSQL",
          "Timeout",
          "UIDMode",
          "UseConnectionPooling",
          "ProxyAutoDetect",
          "ProxyServer",
          "ProxyAuthScheme",
          "ProxyUser",
          "ProxyPassword",
          "ProxyPort",
          "ProxySSLType",
          "ProxyExceptions",
          "Location",
          "Tables",
          "Views"
        } );
      }
    }
  }
}
