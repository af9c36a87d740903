/*
 * License context that finds the license keys saved for the running application and returns the
 * key recorded for a requested type. On the first lookup it tries the license file named in the
 * application domain's setup, or, without one, a ".licenses" manifest resource in the entry
 * assembly or else the first loaded assembly that has one, and caches the resulting table. Each
 * stream is deserialized through a binder that admits only a few core-library types, and its table
 * is taken only when the first entry equals the expected file name in upper case.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using System.Reflection.Emit;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Runtime.Serialization;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;

namespace System.Data.CData {
  internal sealed class ProviderLicenseContext : LicenseContext {
    internal Hashtable savedLicenseKeys;
  
    public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) {
      Uri licenseUri;
      string licenseFile, applicationBase;
      FileIOPermission permission;
      // The search runs once: savedLicenseKeys stays non-null afterwards, even as an empty table
      // when nothing was found, so later lookups never retry.
      if (savedLicenseKeys == null) {
        licenseUri = null;
        if (resourceAssembly == null) {
          licenseFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
          // Full file access is asserted only around reading ApplicationBase and reverted in
          // finally, so the assert does not outlive that read.
          permission = new FileIOPermission(PermissionState.Unrestricted);
          permission.Assert();
          try {
            applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
          } finally {
            CodeAccessPermission.RevertAssert();
          }
          if (licenseFile != null && applicationBase != null) {
            // A relative license file name is combined with the application base, while an
            // absolute one replaces it.
            licenseUri = new Uri(new Uri(applicationBase), licenseFile);
          }
        }
        if (licenseUri == null && resourceAssembly == null) {
          resourceAssembly = Assembly.GetEntryAssembly();
          if (resourceAssembly == null) {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly asm in assemblies) {
              // Dynamic assemblies are skipped because they have no code base file to take a name
              // from.
              if (asm is AssemblyBuilder) { continue; }
              // The resource is named after the assembly's file: "App.exe" is looked up as
              // "App.exe.licenses" and the expected name becomes "APP.EXE".
              string fileName = new Uri(asm.EscapedCodeBase, true).LocalPath;
              fileName = new FileInfo(fileName).Name;
              Stream stream = asm.GetManifestResourceStream(fileName + ".licenses");
              // Falls back to a case-insensitive name match; the scan stops at the first assembly
              // whose resource is found, whether or not its keys are accepted.
              if (stream == null) { stream = FindManifestResource(asm, fileName + ".licenses"); }
              if (stream != null) {
                LoadLicenses(stream, fileName.ToUpper(CultureInfo.InvariantCulture), this);
                break;
              }
            }
          }
          else {
            string fileName = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
            fileName = new FileInfo(fileName).Name;
            string resourceName = fileName + ".licenses";
            Stream stream = resourceAssembly.GetManifestResourceStream(resourceName);
            // Same case-insensitive fallback as FindManifestResource, written inline.
            if (stream == null) {
              string matchingName = null;
              CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
              string[] resourceNames = resourceAssembly.GetManifestResourceNames();
              foreach (string name in resourceNames) {
                if (compareInfo.Compare(name, resourceName, CompareOptions.IgnoreCase) == 0) {
                  matchingName = name;
                  break;
                }
              }
              if (matchingName != null) {
                stream = resourceAssembly.GetManifestResourceStream(matchingName);
              }
            }
            if (stream != null) {
              LoadLicenses(stream, fileName.ToUpper(CultureInfo.InvariantCulture), this);
            }
          }
        }
        if (licenseUri != null && savedLicenseKeys == null) {
          Stream stream = OpenLicenseStream(licenseUri);
          if (stream != null) {
            // The expected name is the last path segment without its extension: "app.licenses"
            // becomes "APP".
            string[] segments = licenseUri.Segments;
            string lastSegment = segments[segments.Length - 1];
            string baseName = lastSegment.Substring(0, lastSegment.LastIndexOf("."));
            LoadLicenses(stream, baseName.ToUpper(CultureInfo.InvariantCulture), this);
          }
        }
        if (savedLicenseKeys == null) {
          savedLicenseKeys = new Hashtable();
        }
      }
      // Keys are looked up by assembly-qualified type name; a type with no saved key yields null.
      string key = (string)savedLicenseKeys[type.AssemblyQualifiedName];
      return key;
    }

    /// <summary>
    /// Uses the first resource whose name matches ignoring case under the invariant culture; with
    /// no match the original name is tried again, so the result can be null.
    /// </summary>
    private Stream FindManifestResource(Assembly assembly, string resourceName) {
      CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
      string[] resourceNames = assembly.GetManifestResourceNames();
      foreach (string name in resourceNames) {
        if (compareInfo.Compare(name, resourceName, CompareOptions.IgnoreCase) == 0) {
          resourceName = name;
          break;
        }
      }
      Stream stream = assembly.GetManifestResourceStream(resourceName);
      return stream;
    }
  
    internal void LoadLicenses(Stream stream, string expectedName, ProviderLicenseContext context) {
      IFormatter formatter = new BinaryFormatter();
      formatter.Binder = new LicenseFileBinder();
      // PermitOnly and Assert both cover only the serialization permission during Deserialize, and
      // both are reverted in finally even when it throws.
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
      object result;
      try {
        result = formatter.Deserialize(stream);
      } finally {
        CodeAccessPermission.RevertAssert();
        CodeAccessPermission.RevertPermitOnly();
      }
      // The payload must be an array whose first entry is the expected upper-case name and whose
      // second is a Hashtable of keys; any other shape leaves the table unset.
      if (result is object[]) {
        object[] entries = (object[])result;

        if (entries[0] is string && (string)entries[0] == expectedName) {
          context.savedLicenseKeys = (Hashtable) entries[1];
        }
      }
    }

    /// <summary>
    /// Opens the URI through WebClient, which handles file URIs as well as web ones; any failure is
    /// swallowed and yields null.
    /// </summary>
    private static Stream OpenLicenseStream(Uri uri) {    
      Stream stream=null;
      PermissionSet permissions=new PermissionSet(PermissionState.Unrestricted);
      permissions.Assert();
      try {
        stream=new WebClient().OpenRead(uri.ToString());
      } catch(Exception) {
      } finally {
        CodeAccessPermission.RevertAssert();
      }
      return(stream);
    }

    private sealed class LicenseFileBinder : SerializationBinder {
      /// <summary>
      /// Admits only core-library types: string, object arrays, anything in System.Collections or
      /// System.Globalization, and comparer types. Any other or unresolvable type throws
      /// SerializationException, which propagates out of LoadLicenses and the key lookup.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName) {
        Type type = Type.GetType(typeName + ", " + assemblyName, false);
        if (type != null && type.Assembly == typeof(object).Assembly &&
            (type == typeof(string) || type == typeof(object[]) ||
             type.Namespace == "System.Collections" || type.Namespace == "System.Globalization" ||
             typeof(IComparer).IsAssignableFrom(type) || typeof(IEqualityComparer).IsAssignableFrom(type))) {
          return type;
        }
        throw new SerializationException("Unexpected type in license data: " + typeName);
      }
    }
  }
}
