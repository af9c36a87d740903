/*
 * Serves as the LicenseProvider that LicenseManager consults for XMLConnection. A null context
 * yields no license. At runtime, a saved key becomes a license and is copied into the instance's
 * RuntimeLicense. Otherwise a key is looked up through the license client or local keys, saved
 * into the context when found, and a license with no data is returned.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using ProviderCore;

namespace System.Data.CData.XML
{
  internal sealed class XMLConnectionExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      int daysLeft = 0;
      ProviderLicense lic = null;

      if (null == context)
      {
        return null;
      }

      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        string str = context.GetSavedLicenseKey(type, null);

        if (str != null)
        {
          // A zero character is appended before encoding, so the license bytes end with a null
          // terminator.
          lic = new ProviderLicense(Encoding.Default.GetBytes(str + "\0"));
          ((XMLConnection)instance).RuntimeLicense = str;
        }

        if (lic != null)
        {
          return lic;
        }
      }

      if (lic == null)
      {
        string key = null;
        try
        {
          if (LicenseClient.IsClient())
          {
            key = LicenseClient.GetKey(1, type, ref daysLeft);
          }
          else
          {
            key = LicenseKeys.GetKey(1, type, ref daysLeft);
          }
        }
        catch (Exception ex) { }

        if (key != null)
        {
          context.SetSavedLicenseKey(type, key);
        }
      }

      return new ProviderLicense(null);
    }
  }
}
