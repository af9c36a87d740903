/*
 * Supplies a license context that returns a saved key for a type by its assembly-qualified name.
 * The first lookup fills J from the application's license file, from a ".licenses" resource of the
 * entry assembly, or, when there is no entry assembly, from the first loaded non-dynamic assembly
 * that has such a resource. LoadKeyFromHash accepts data only when its embedded name matches the
 * expected one. Later calls reuse the table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;

namespace dvo170p 
{
  internal sealed class YEd : LicenseContext { 
    /// <summary>
    /// Holds keys by assembly-qualified type name. Null means not yet loaded, and after the first
    /// lookup it is never null.
    /// </summary>
    internal Hashtable J;

    public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) {
      Uri licUri = null;

      if (J == null) {
        if (resourceAssembly == null) {
          // lookup the application privately distributed license file
          string appLicFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
          FileIOPermission perm = new FileIOPermission(PermissionState.Unrestricted);
          // The file I/O assert covers only the read of the application base, and finally reverts
          // it even if that read throws.
          perm.Assert();
          string appBasePath;
          try {
            appBasePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
          }
          finally {
            CodeAccessPermission.RevertAssert();
          }
          // The license file is resolved against the application base: base C:\app\ and file
          // app.lic give C:\app\app.lic.
          if (appLicFile != null && appBasePath != null) {
            licUri = new Uri(new Uri(appBasePath), appLicFile);
          }
        }

        // Resources are searched only when no license file path was built and no resource assembly
        // was passed in.
        if (licUri == null && resourceAssembly == null) {
          // first try to find a app.exe.licenses use Assembly.GetEntryAssembly so we can find the app.exe for our hosted assembly
          resourceAssembly = Assembly.GetEntryAssembly();
          if (resourceAssembly == null) {
            foreach(Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) { 
              // avoid dynamic assemblies
              if (asm is System.Reflection.Emit.AssemblyBuilder)
                continue;
              // The resource name is the assembly's file name plus ".licenses", for example
              // MyApp.exe.licenses. The data must carry that file name in upper case, here
              // MYAPP.EXE.
              string name = new Uri(asm.EscapedCodeBase, true).LocalPath;
              name = new FileInfo(name).Name;
              Stream stream = asm.GetManifestResourceStream(name + ".licenses");
              if (stream == null) {
                stream = FindLicenseResourceStream(asm, name + ".licenses");
              }
              if (stream != null) {
                LoadKeyFromHash(stream, name.ToUpper(CultureInfo.InvariantCulture), this);
                // The search stops at the first assembly that has the resource, even if
                // LoadKeyFromHash rejects its data.
                break;
              }
            }
          }
          else {
            string resourceAsmName = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
            resourceAsmName = new FileInfo(resourceAsmName).Name;
            string resourceName = resourceAsmName + ".licenses"; 
            Stream resourceStream = resourceAssembly.GetManifestResourceStream(resourceName);
            if (resourceStream == null) {
              string actualName = null;
              CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
              foreach(string s in resourceAssembly.GetManifestResourceNames()) {
                if (compareInfo.Compare(s, resourceName, CompareOptions.IgnoreCase) == 0) {
                  actualName = s;
                  break;
                }
              }
              if (actualName != null) {
                resourceStream = resourceAssembly.GetManifestResourceStream(actualName);
              }
            }
            if (resourceStream != null) {
              LoadKeyFromHash(resourceStream, resourceAsmName.ToUpper(CultureInfo.InvariantCulture), this);
            }
          }
        }
        // The license file is read only when no resource supplied keys, and it is opened through
        // WebClient.
        if (licUri != null && J == null) {
          Stream licfileStream = OpenUri(licUri);
          if (licfileStream != null) {
            string[] segments = licUri.Segments;
            string lastSegment = segments[segments.Length - 1];
            // The expected name is the last segment without its final extension, upper-cased, so
            // app.lic gives APP. A segment with no dot makes Substring throw.
            string fileName = lastSegment.Substring(0, lastSegment.LastIndexOf("."));
            LoadKeyFromHash(licfileStream, fileName.ToUpper(CultureInfo.InvariantCulture), this);
          }
        }
        if (J == null) {
          J = new Hashtable();
        }
      }
      string key = (string)J[type.AssemblyQualifiedName];
      return key;
    }

    /// <summary>
    /// When no case-insensitive match exists, the exact name is used, which yields null for a
    /// missing resource.
    /// </summary>
    private Stream FindLicenseResourceStream(Assembly asm, string name) {
      CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
      foreach (string s in asm.GetManifestResourceNames()) {
        if (compareInfo.Compare(s, name, CompareOptions.IgnoreCase) == 0) {
          name = s;
          break;
        }
      }
      return asm.GetManifestResourceStream(name);
    }

    /// <summary>
    /// Only object arrays, strings and Hashtable may be bound. Any other type raises
    /// SerializationException, which LoadKeyFromHash does not catch.
    /// </summary>
    private sealed class LicenseKeyBinder : SerializationBinder {
      public override Type BindToType(string assemblyName, string typeName) {
        Type t = Type.GetType(typeName + ", " + assemblyName, false);
        if (t == typeof(object[]) || t == typeof(string) || t == typeof(Hashtable)) {
          return t;
        }
        throw new SerializationException("Unexpected type in license data: " + typeName);
      }
    }

    internal void LoadKeyFromHash(Stream stream, string expectedName, YEd context) {
      IFormatter formatter = new BinaryFormatter();
      formatter.Binder = new LicenseKeyBinder();
      // Both permission changes are undone in finally, in the reverse order to how they were
      // applied.
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
      object deserialized;
      try {
      deserialized = formatter.Deserialize(stream);
      } finally {
        CodeAccessPermission.RevertAssert();
        CodeAccessPermission.RevertPermitOnly();
      }


      // The data must be an object array whose first item equals the expected name and whose
      // second is the key table. On a mismatch J is left unchanged.
      if (deserialized is object[]) {
        object[] entries = (object[])deserialized;
        if (entries[0] is string && (string)entries[0] == expectedName) {
          context.J = (Hashtable)entries[1];
        }
      }
    }

    /// <summary>
    /// Every exception is swallowed, so any failure returns null and the caller skips the license
    /// file.
    /// </summary>
    private static Stream OpenUri(Uri uri) {
      Stream strm = null;
      PermissionSet urlPerm = new PermissionSet(PermissionState.Unrestricted);
      urlPerm.Assert();           
      try {            
        strm = (new WebClient()).OpenRead(uri.ToString());            
      }            
      catch (Exception) {} // ignore all errors          
      finally {            
        CodeAccessPermission.RevertAssert();          
      }
      return strm;       
    }
  }
}
