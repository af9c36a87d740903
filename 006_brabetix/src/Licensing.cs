using System;
using System.ComponentModel;

namespace brabetix
{
    // Licence classes of the provider. No key is made or accepted here: every check refuses (the connection skips
    // the check under Mono, as its own code says).

    /// <summary>The licence object the licence provider hands out; it carries no key.</summary>
    internal sealed class HzC : License
    {
        private readonly byte[] key;
        public HzC(byte[] key) { this.key = key; }
        /// <summary>
        /// The key passed in is kept but never given out; LicenseKey is always null.
        /// </summary>
        public override string LicenseKey { get { return null; } }
        public override void Dispose() { }
    }

    /// <summary>The licence client of the machine: there is none.</summary>
    internal static class HzH
    {
        /// <summary>
        /// Always false: no machine licence is ever reported.
        /// </summary>
        public static bool g() { return false; }
        /// <summary>
        /// These throw rather than return, so a caller sees a LicenseException, never a key.
        /// </summary>
        public static string J(int product, Type type, ref int daysLeft) { throw new LicenseException(type, null, "No licence is installed."); }
        public static void i(int product, Type type, string key, ref int daysLeft) { throw new LicenseException(type, null, "No licence is installed."); }
    }

    /// <summary>The licence keys: none is valid and none is found.</summary>
    internal static class HzO
    {
        public static string d(int product, Type type, ref int daysLeft) { throw new LicenseException(type, null, "No licence is installed."); }
        /// <summary>
        /// Every key is refused, whatever its value.
        /// </summary>
        public static void v(int product, Type type, string key, ref int daysLeft) { throw new LicenseException(type, null, "The runtime licence key is not valid."); }
    }

    /// <summary>Licence context of runtime use: it holds no saved keys.</summary>
    internal sealed class Htt : LicenseContext
    {
        public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
        /// <summary>
        /// No type ever has a saved key.
        /// </summary>
        public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly) { return null; }
    }
}
