// Vendor runtime helpers the connection calls (culture, errors, pool, About editor). Written from
// the callers in ExcelConnection; the licensing stand-ins are in Licensing.cs.
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Threading;

namespace com.cdata.util {
  /// <summary>Sets the culture the provider's messages use.</summary>
  internal static class CultureHelper {
    /// <summary>
    /// Messages use the invariant culture until SetDefaultCulture is called.
    /// </summary>
    internal static CultureInfo DefaultCulture = CultureInfo.InvariantCulture;

    internal static void SetDefaultCulture(string name) {
      // An unknown name makes GetCultureInfo throw CultureNotFoundException, leaving
      // DefaultCulture unchanged.
      DefaultCulture = CultureInfo.GetCultureInfo(name);
    }
  }

  /// <summary>A provider error with its message number.</summary>
  public sealed class ProviderException : DbException {
    public ProviderException(string message, Exception inner) : base(message, inner) { }
  }

  /// <summary>Builds the provider's numbered errors and wraps other failures.</summary>
  internal static class ExceptionHelper {
    internal static Exception Create(int code) {
      switch (code) {
        case 200: return new ProviderException("The connection is already open.", null);
        case 201: return new ProviderException("The connection is not open.", null);
        // Codes other than 200 and 201 get the generic text "Error n.".
        default: return new ProviderException("Error " + code + ".", null);
      }
    }

    internal static Exception Wrap(Exception ex) {
      // Argument errors (an unknown schema collection, a bad connection-string keyword) reach the caller as they are.
      if (ex is DbException || ex is ArgumentException) return ex;
      // The message is kept and the original exception is kept as the inner exception.
      return new ProviderException(ex.Message, ex);
    }
  }

  /// <summary>
  /// Pool of open provider connections. Nothing adds to it in this build, so releasing and clearing
  /// close whatever connection is handed in.
  /// </summary>
  internal sealed class ConnectionPool {
    internal static ConnectionPool Default = new ConnectionPool();

    internal void ReleaseConn(object connection) {
      IDisposable disposable = connection as IDisposable;
      if (disposable != null) disposable.Dispose();
    }

    internal void ClearAll() {
    }
  }

  /// <summary>Design-time About box editor.</summary>
  public class AboutOleDbTypeEditor : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    protected object ShowAbout(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // The edited value is returned unchanged, so the property keeps its value.
      System.Windows.Forms.MessageBox.Show("ADO.NET Provider for Excel");
      return value;
    }
  }
}
