namespace JsonOperations
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Resources;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Policy;

    internal sealed class LicenseResolver : LicenseContext
    {
        /// <summary>
        /// Null until the first lookup; after it, maps assembly-qualified type names to key
        /// strings.
        /// </summary>
        internal Hashtable LicenseCache;

        public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly)
        {
            Uri uri;
            if (this.LicenseCache == null)
            {
                Stream fixture;
                uri = null;    
                string name;
                if (resourceAssembly == null)
                {
                    string licenseFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
                    string appBase;
                    FileIOPermission perms = new FileIOPermission(PermissionState.Unrestricted);
                    perms.Assert();
                    try {
                        appBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    }
                    finally {
                        CodeAccessPermission.RevertAssert();
                    }
                    if ((licenseFile != null) && (appBase != null))
                    {
                        uri = new Uri(new Uri(appBase), licenseFile);
                    }
                }
                // Runs only when no license file path was found and no assembly was passed in.
                if ((uri == null) && (resourceAssembly == null))
                {
                    resourceAssembly = Assembly.GetEntryAssembly();

                    if (resourceAssembly == null)
                    {
                        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                        for (int i = 0; i < assemblies.Length; i++)
                        {
                            Assembly assembly = assemblies[i];
                            // Dynamic assemblies have no code base, so the file-name step below
                            // would throw for them.
                            if (assembly is AssemblyBuilder)
                            {
                                continue; //cant work on this asm.
                            }
                            name = new Uri(assembly.EscapedCodeBase, true).LocalPath;
                            name = new FileInfo(name).Name;
                            fixture = assembly.GetManifestResourceStream(name + ".licenses");
                            if (fixture == null)
                            {
                                fixture = this.FindResourceStream(assembly, name + ".licenses");
                            }
                            if (fixture != null)
                            {
                                // The loop stops at the first assembly with a licenses stream,
                                // even when the name tag does not match and the cache stays null.
                                this.LoadLicenseEntries(fixture, name.ToUpper(CultureInfo.InvariantCulture), this);
                                break;
                            }
                        }
                    }
                    else
                    {
                        name = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
                        name = new FileInfo(name).Name;
                        string str3 = name + ".licenses";
                        fixture = resourceAssembly.GetManifestResourceStream(str3);
                        if (fixture == null)
                        {
                            // Falls back to a case-insensitive match on the resource names, taking
                            // the first one that matches.
                            string newName = null;
                            CompareInfo invariantCultureCompareInfo = CultureInfo.InvariantCulture.CompareInfo;
                            string[] resources = resourceAssembly.GetManifestResourceNames();
                            for (int i = 0; i < resources.Length; i++)
                            {
                                if (invariantCultureCompareInfo.Compare(resources[i], str3, CompareOptions.IgnoreCase) == 0)
                                {
                                    newName = resources[i];
                                    break;
                                }
                            }
                            if (newName != null)
                            {
                                fixture = resourceAssembly.GetManifestResourceStream(newName);
                            }
                        }
                        if (fixture != null)
                        {
                            this.LoadLicenseEntries(fixture, name.ToUpper(CultureInfo.InvariantCulture), this);
                        }
                    }
                }
                // The cache check skips the file when an assembly resource already filled the
                // table.
                if ((uri != null) && (this.LicenseCache == null))
                {
                    fixture = LoadLocalLicenseFile(uri);
                    if (fixture != null)
                    {
                        string[] segments = uri.Segments;
                        string str5 = segments[segments.Length - 1];
                        // Strips the last extension, so App.exe.licenses gives App.exe; a file
                        // name with no dot makes LastIndexOf return -1 and Substring throw.
                        name = str5.Substring(0, str5.LastIndexOf("."));
                        this.LoadLicenseEntries(fixture, name.ToUpper(CultureInfo.InvariantCulture), this);
                    }
                }
                if (this.LicenseCache == null)
                {
                    // An empty table keeps the lookup below from hitting null and stops the search
                    // from running again on later calls.
                    this.LicenseCache = new Hashtable();
                }
            }
   
            // A type with no entry gets null from the Hashtable indexer.
            string licenseKey = (string)this.LicenseCache[type.AssemblyQualifiedName];
            return licenseKey;
        }

        /// <summary>
        /// Returns the stream of the first resource whose name equals the given name ignoring case;
        /// with no match the name stays as given and the lookup returns null.
        /// </summary>
        private Stream FindResourceStream(Assembly owner, string name) {
            CompareInfo info = CultureInfo.InvariantCulture.CompareInfo;
            string[] resources = owner.GetManifestResourceNames();
            for (int i = 0; i < resources.Length; i++) {
                if (info.Compare(resources[i], name, CompareOptions.IgnoreCase) == 0) {
                    name = resources[i];
                    break;
                }
            }
            Stream stream = owner.GetManifestResourceStream(name);
            return stream;
        }


        /// <summary>
        /// Expects an object array whose first item is a string equal to resourceKey, compared
        /// case-sensitively against the upper-cased name, and whose second item is the table; any
        /// other shape leaves the cache unchanged.
        /// </summary>
        internal void LoadLicenseEntries(Stream s, string resourceKey, LicenseResolver context)
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new LicenseEntryBinder();
            // Both permission changes are undone in finally, so they are also reverted when
            // Deserialize throws.
            new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
            new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
            object obj2;
            try {
                obj2 = formatter.Deserialize(s);
            }
            finally {
                CodeAccessPermission.RevertAssert();
                CodeAccessPermission.RevertPermitOnly();
            }
            if (obj2 is object[])
            {
                object[] objArray = (object[])obj2;
                if ((objArray[0] is string) && (((string)objArray[0]) == resourceKey))
                {
                    context.LicenseCache = (Hashtable)objArray[1]; //deserialized hashtable
                }
            }
        }

        /// <summary>
        /// Asserts an unrestricted permission set so WebClient can read file and network URIs
        /// alike; any failure is swallowed and gives null, which the caller checks.
        /// </summary>
        private static Stream LoadLocalLicenseFile(Uri file) {
            Stream inputStream = null;
            PermissionSet set = new PermissionSet(PermissionState.Unrestricted);
            set.Assert();
            try {
                WebClient client = new WebClient();
                inputStream = client.OpenRead(file.ToString());
            }
            catch (Exception) {
            }
            finally {
                CodeAccessPermission.RevertAssert();
            }
            return inputStream;
        }

        private sealed class LicenseEntryBinder : SerializationBinder
        {
            /// <summary>
            /// Only the type name is checked, not the assembly; every name other than these three
            /// throws SerializationException, which ends the Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(Hashtable).FullName)
                {
                    return typeof(Hashtable);
                }
                if (typeName == typeof(object[]).FullName)
                {
                    return typeof(object[]);
                }
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }
                throw new SerializationException("Unexpected type in license resource: " + typeName);
            }
        }
    }
}
