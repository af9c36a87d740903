// STAND-IN: the licence runtime is not part of this project. Every check here REFUSES: no key is
// generated, validated or saved.
using System;
using System.ComponentModel;

namespace com.cdata.util.licensing {
  internal static class LicenseValidator {
    private static Exception Refuse(Type type) {
      return new LicenseException(type, null, "No valid licence: the licence runtime is not part of this build.");
    }

    /// <summary>
    /// Always throws LicenseException whatever the key; daysLeft is never changed.
    /// </summary>
    internal static void ValidateKey(int product, Type type, string key, ref int daysLeft) {
      throw Refuse(type);
    }

    internal static string GenerateKey(int product, Type type, ref int daysLeft) {
      throw Refuse(type);
    }

    /// <summary>
    /// Returns 1 for every product and key.
    /// </summary>
    internal static int CheckKey(int product, string key) {
      return 1;
    }
  }

  internal static class TrialLicense {
    internal static bool IsActive() {
      // Always false.
      return false;
    }

    /// <summary>
    /// Always throws, so no key passes.
    /// </summary>
    internal static void Validate(int product, Type type, string key, ref int daysLeft) {
      throw new LicenseException(type, null, "No trial licence.");
    }

    internal static string GetKey(int product, Type type, ref int daysLeft) {
      // Always null.
      return null;
    }
  }

  /// <summary>Licence context that finds no saved key.</summary>
  internal sealed class RuntimeLicenseContext : LicenseContext {
    public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly) {
      return null;
    }
  }

  /// <summary>A licence object that carries no key.</summary>
  internal sealed class CDataLicense : License {
    private readonly byte[] key;

    internal CDataLicense(byte[] key) {
      this.key = null;
    }

    /// <summary>
    /// LicenseKey is always null, whatever was passed to the constructor.
    /// </summary>
    public override string LicenseKey {
      get { return null; }
    }

    public override void Dispose() {
    }
  }
}
