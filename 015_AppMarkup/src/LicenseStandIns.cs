// STAND-IN: the licence runtime (LicenseNative, LicenseInfo, LicenseExceptionFactory, ByteEncoder,
// KeyComparer) is not part of this project. These stand-ins always REFUSE: every check reports
// failure, no key is made, no key bytes are transformed and no node id is read.
using System;
using System.ComponentModel;

namespace App.Markup {

  /// <summary>
  /// Stand-in for the native licence routines. Checks return their failure codes and the routines
  /// that would transform key bytes or read the node id throw.
  /// </summary>
  internal class LicenseNative {
    private const string Refused = "No licence: the licence runtime is not part of this build.";

    private static Exception Refuse() {
      // Every refusal is a LicenseException with the one fixed message and no instance.
      return new LicenseException(typeof(LicenseNative), null, Refused);
    }

    internal static void u(byte[] buffer, byte first, byte second) { throw Refuse(); }
    internal static byte[] u(string text) { throw Refuse(); }
    internal static string y() { throw Refuse(); }
    /// <summary>The node id shown in the provider's facts; the stand-in reads none.</summary>
    internal static string GetNodeId() { return ""; }
    internal static int r(byte[] data, byte[] key, int version) { return 1; }
    internal static int r(byte[] data, byte[] nodeId, byte[] signature, byte[] productKey) { return 1; }
    internal static int a(byte[] data, char kind) { return 1; }
    internal static void a(byte[] target, byte[] source, byte[] key) { throw Refuse(); }
    internal static int m(byte[] data, char kind) { return 1; }
    internal static void J(byte[] data, int offset) { throw Refuse(); }
    /// <summary>
    /// The flag tests report false whatever the byte.
    /// </summary>
    internal static bool N(byte flags) { return false; }
    internal static string N(byte[] data, int offset, int count) { throw Refuse(); }
    internal static bool x(byte flags) { return false; }
    internal static bool q(byte flags) { return false; }
    internal static bool k(byte flags) { return false; }
    internal static bool O(byte flags) { return false; }
    /// <summary>
    /// hY returns 8 and hp returns 0 for any input.
    /// </summary>
    internal static int hY(byte[] data) { return 8; }
    internal static int hp(byte[] data) { return 0; }
  }

  /// <summary>Licence facts for ProviderSettings; the stand-in holds them and is never enabled.</summary>
  internal sealed class LicenseInfo {
    public readonly string NodeId;
    public readonly string SerialNumber;
    public readonly string ProductCode;
    private bool enabled;

    public LicenseInfo(string nodeId, string serialNumber, string productCode) {
      NodeId = nodeId;
      SerialNumber = serialNumber;
      ProductCode = productCode;
    }

    /// <summary>
    /// value is ignored and enabled always ends false, so ToString always reports "Not licensed".
    /// </summary>
    public void k(bool value) {
      enabled = false;
    }

    public override string ToString() {
      return "Not licensed";
    }
  }

  /// <summary>Builds the licence exception with its formatted message.</summary>
  internal static class LicenseExceptionFactory {
    internal static Exception i(string code, string format, object[] args) {
      // The code prefixes the formatted text: code "E1", format "bad {0}" and args { 5 } give "E1:
      // bad 5".
      return new LicenseException(typeof(LicenseNative), null, code + ": " + string.Format(format, args));
    }

    internal static string u(string format, object[] args) {
      return Format(format, args);
    }

    internal static string Format(string format, params object[] args) {
      // string.Format is skipped when no args are given, so literal braces pass through: "{x}"
      // stays "{x}".
      return args == null || args.Length == 0 ? format : string.Format(format, args);
    }
  }

  /// <summary>Text to bytes for the licence routines.</summary>
  internal static class ByteEncoder {
    internal static byte[] r(string text) {
      // Encoding.Default follows the platform: the system ANSI code page on .NET Framework and
      // UTF-8 on .NET Core. Bytes for non-ASCII text can therefore differ between machines.
      return System.Text.Encoding.Default.GetBytes(text);
    }
  }

  /// <summary>Public-key comparison for the trusted-caller check; the stand-in trusts no caller.</summary>
  internal static class KeyComparer {
    /// <summary>
    /// Always false for any keys, null included.
    /// </summary>
    internal static bool u(byte[] first, byte[] second) {
      return false;
    }
  }
}
