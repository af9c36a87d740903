/*
 * Converter that sets the order in which connection-string properties appear in a property grid.
 * GetProperties gets the value's properties filtered by the given attributes. It returns them as
 * they are when the hosting grid is set to alphabetical order, and otherwise sorted by a fixed
 * list of names.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Reflection;
using System.Windows.Forms;

namespace System.Data.CData.JSON {
  public class JSONConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
      // The editor service is checked as a Control whose parent is a PropertyGrid; a null result
      // or any other host skips the alphabetical check. The context must not be null.
      Control current = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as Control;
      if (current != null 
       && current.Parent is PropertyGrid 
       && ((PropertyGrid)current.Parent).PropertySort == PropertySort.Alphabetical) {
        return pdc;
      }
      // Properties named in the array come first in array order, the rest follow alphabetically,
      // and names with no matching property are ignored.
      return pdc.Sort(new string[] {"OAuthVersion", "CallbackURL", "InitiateOAuth", "OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthAccessTokenURL", "OAuthAuthorizationURL", "OAuthClientId", "OAuthClientSecret", "OAuthGrantType", "OAuthParams", "OAuthRefreshToken", "OAuthRefreshTokenURL", "OAuthRequestTokenURL", "OAuthSettingsLocation", "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheQueryResult", "Offline", "AuthScheme", "GenerateSchemaFiles", "JSONPath", "Password", "URI", "User", "FirewallType", "FirewallServer", "FirewallUser", "FirewallPassword", "FirewallPort", "Logfile", "MaxLogFileSize", "Verbosity", "CustomHeaders", "CustomUrlParams", "Other", "PoolIdleTimeout", "PoolMaxSize", "PoolWaitTime", "PseudoColumns", "Readonly", "RowScanDepth", "RTK", "SSLServerCert", "SupportEnhancedSQL", "Timeout", "UseConnectionPooling", "ProxyAutoDetect", "ProxyServer", "ProxyAuthScheme", "ProxyUser", "ProxyPassword", "ProxyPort", "ProxySSLType", "ProxyExceptions", "Location", "Tables", "Views" });
    }
  }
}
