/*
 * Checks for a product license and reports on it. The license comes from a registry-style text
 * file if one is found, or else from the local-machine registry. The static constructor builds a
 * shared LicenseInfo from the node id and a license name looked up once. After that, activation
 * calls run a checksum over caller-supplied bytes and fall back to the full lookup when it fails.
 * The lookup chain runs EvaluateLicense, then ReadVersionedLicense, then ReadLicenseEntry; it
 * either throws a coded license exception or returns a result string. IsCallerAuthorized and
 * DescribeLicenseStatus are separate entry points: one is a stack-based caller allowlist and the
 * other a readable status line.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using Microsoft.Win32;

namespace App.Markup {

internal sealed class LicenseManager : LicenseNative {

/// <summary>
/// Starts as an empty string. ActivateLicenseBytes fills it with the first license name it
/// resolves, and it is never overwritten after that; GetCachedLicenseKey reads it.
/// </summary>
private static string cachedLicenseKey;
/// <summary>
/// Flat table of pairs: each even index holds a caller id whose suffix after the last underscore is
/// a version, and the next index holds a type name, or a type-name prefix when it ends in '*'.
/// </summary>
private static string[] authorizedCallers;
/// <summary>
/// Created once by the static constructor and handed out unchanged by GetLicense.
/// </summary>
private static LicenseInfo license;

private static void WriteProductKey(byte[] buffer, int transform) {
int index = 0;
buffer[index++] = 75;
buffer[index++] = 69;
buffer[index++] = 89;
buffer[index++] = 80;
buffer[index++] = 76;
buffer[index++] = 65;
buffer[index++] = 67;
buffer[index++] = 69;
buffer[index++] = 72;
buffer[index++] = 79;
buffer[index++] = 76;
buffer[index++] = 68;
buffer[index++] = 69;
buffer[index++] = 82;
buffer[index++] = 48;
buffer[index++] = 49;
// A non-zero transform passes the filled buffer through LicenseNative.u with two fixed bytes;
// LoadProductKey always asks for this.
if (transform != 0)
LicenseNative.u(buffer, (byte)82, (byte)65);
}

private static void LoadProductKey(byte[] buffer) {
WriteProductKey(buffer, 1);
}

private static void WriteChecksumKey(byte[] buffer, int transform) {
int index = 0;
buffer[index++] = 75;
buffer[index++] = 69;
buffer[index++] = 89;
buffer[index++] = 80;
buffer[index++] = 76;
buffer[index++] = 65;
buffer[index++] = 67;
buffer[index++] = 69;
buffer[index++] = 72;
buffer[index++] = 79;
buffer[index++] = 76;
buffer[index++] = 68;
buffer[index++] = 69;
buffer[index++] = 82;
buffer[index++] = 48;
buffer[index++] = 50;
// Same pattern as WriteProductKey; the two tables differ only in their final byte.
if (transform != 0)
LicenseNative.u(buffer, (byte)82, (byte)65);
}

private static void LoadChecksumKey(byte[] buffer) {
WriteChecksumKey(buffer, 1);
}

/// <summary>
/// The order of steps matters: cachedLicenseKey must be non-null and authorizedCallers filled
/// before GetCachedLicenseKey runs below. Failures while reading the node id or the license name
/// are replaced with fixed placeholder strings, so construction of the type never throws for them.
/// </summary>
static LicenseManager() {
cachedLicenseKey = "";
authorizedCallers = new string[] {
"DataSync_Source_v1.0", "MelmeTro.SyncOps.*",
"DataSync_Destination_v1.0", "MelmeTro.SyncOps.*",
"APOSSystems_00000000000000000000000000000000_v1.0", "APOSRROLAPVIEW_Admin.CDATA"
};
string nodeId;
try {
nodeId = LicenseNative.y();
} catch (Exception) {
nodeId = "UnknownNodeId";
}
string serialNumber;
try {
// This runs the full license lookup at version 14. When no valid license exists, that lookup
// throws and the serial becomes "UnknownSerialNumber".
serialNumber = GetCachedLicenseKey();
} catch (Exception) {
serialNumber = "UnknownSerialNumber";
}
license = new LicenseInfo(nodeId, serialNumber, "RXREA");
if (IsSerialBlocked(serialNumber))
license.k(false);
}

public LicenseManager() {
}

internal static LicenseInfo GetLicense() {
return license;
}

/// <summary>
/// callerNames is a comma-separated list, split by TextHelper2.e. It returns true as soon as any
/// listed id matches a table entry and any frame on the current stack belongs to that entry's type,
/// or to a type under its prefix; otherwise it returns false. A null split result also yields
/// false.
/// </summary>
internal static bool IsCallerAuthorized(string callerNames) {
string[] names = TextHelper2.e(callerNames, true, ",", true);
if (names != null) {
foreach (string name in names) {
for (int i = 0; i < authorizedCallers.Length; i += 2) {
string callerId = authorizedCallers[i];
if (name.Equals(callerId)) {
string version = "v1.";
int separator = callerId.LastIndexOf("_");
// The version is the lowercased text after the last underscore, so "DataSync_Source_v1.0" gives
// "v1.0"; an id without an underscore keeps the default "v1.".
if (separator > -1)
version = callerId.Substring(separator + 1).ToLower();
bool matchPrefix = false;
string typeName = authorizedCallers[i + 1];
// A trailing '*' turns the type name into a prefix, so "MelmeTro.SyncOps.*" accepts any type whose
// full name starts with "MelmeTro.SyncOps.". An empty type name would throw here.
if (typeName[typeName.Length - 1] == '*') {
typeName = typeName.Substring(0, typeName.Length - 1);
matchPrefix = true;
}
// Only entries whose version starts with "v1." are checked against the stack; an entry with any
// other suffix never authorizes.
if (version.StartsWith("v1.")) {
StackFrame[] frames = new StackTrace(false).GetFrames();
foreach (StackFrame frame in frames) {
if (matchPrefix) {
// Frames are matched on ReflectedType, the type the method was obtained through, not necessarily
// the one that declares it.
if (frame.GetMethod().ReflectedType.FullName.StartsWith(typeName))
return true;
} else if (frame.GetMethod().ReflectedType.FullName.Equals(typeName))
return true;
}
}
}
}
}
}
return false;
}

internal static void ActivateWithName(int version, Type type, string name, ref int code) {
// The name gets a trailing NUL before LicenseNative.u turns it into bytes; a null name is passed
// on as null bytes, which ends up as status 18.
ActivateLicenseBytes(version, type, name != null ? LicenseNative.u(name + "\0") : null, ref code);
}

internal static int ComputeNameHash(int version, string name) {
int result = ComputeChecksum(version, name != null ? LicenseNative.u(name + "\0") : null);
return result;
}

/// <summary>
/// Returns 18 for null data; otherwise it returns 0 on success or the first non-zero code. The
/// check passes the data to LicenseNative.r with the 17-byte checksum key (16 written bytes plus a
/// trailing zero) and the version, then to LicenseNative.a with 'E' only if the first step returned
/// 0.
/// </summary>
internal static int ComputeChecksum(int version, byte[] data) {
if (data == null)
return 18;
byte[] key = new byte[17];
LoadChecksumKey(key);
int result = LicenseNative.r(data, key, version);
if (result == 0)
result = LicenseNative.a(data, 'E');
return result;
}

/// <summary>
/// A checksum result of 0 ends the call with no registry or file access. Any other result runs the
/// full license lookup, which throws when no valid license is found; code receives the days-left
/// value from that lookup.
/// </summary>
internal static void ActivateLicenseBytes(int version, Type type, byte[] data, ref int code) {
int status = 18;
if (data != null) {
status = ComputeChecksum(version, data);
}
if (status == 0) {
return;
}
string licenseName = null;
ResolveLicenseStateWithCode(version, type, ref status, ref licenseName, true, ref code);
// Only the first successful fallback lookup sets the cache, so later activations with other
// versions cannot change the cached name.
if (cachedLicenseKey == "") {
cachedLicenseKey = licenseName;
}
}

/// <summary>
/// On a cache miss this does a fresh version-14 lookup and does not store its result. It returns
/// the raw license name from the ref argument rather than the encoded string the lookup returns.
/// </summary>
internal static string GetCachedLicenseKey() {
string key = cachedLicenseKey;
if (key == null || key.Length == 0) {
string licenseName = null;
int status = -1;
int code = -1;
ResolveLicenseStateWithCode(14, null, ref status, ref licenseName, true, ref code);
key = licenseName;
}
return key;
}

/// <summary>
/// It first looks for the license file in a ".cdata" folder under the home directory, then beside
/// the executing assembly, and returns null if neither exists. The home directory comes from HOME,
/// or HOMEDRIVE plus HOMEPATH when HOME is unset or empty.
/// </summary>
private static string FindLicenseFile() {
string home = Environment.GetEnvironmentVariable("HOME");
if (string.IsNullOrEmpty(home)) {
home = Environment.ExpandEnvironmentVariables("%HOMEDRIVE%%HOMEPATH%");
}
string directory = Path.Combine(home, ".cdata");
if (File.Exists(Path.Combine(directory, "System.Data.CData.Excel.lic"))) {
return Path.Combine(directory, "System.Data.CData.Excel.lic");
}
string codeBase = Assembly.GetExecutingAssembly().CodeBase;
string location = Uri.UnescapeDataString(new Uri(codeBase).LocalPath);
directory = Path.GetDirectoryName(location);
if (File.Exists(Path.Combine(directory, "System.Data.CData.Excel.lic"))) {
return Path.Combine(directory, "System.Data.CData.Excel.lic");
}
return null;
}

/// <summary>
/// Return codes: 6 when the key or its default value is missing, 7 when the decoded data starts
/// with zero, 10 when the type byte at index 5 is rejected by LicenseNative.N, 8 when the node
/// entry is missing or fails verification. Otherwise the final code comes from LicenseNative.hY.
/// licenseName and licenseData are set once the default value is read, even when a later step
/// fails.
/// </summary>
private static int ReadLicenseEntry(string keyPath, byte[] productKey, ref string licenseName, ref byte[] licenseData) {
byte[] signature = null;
Hashtable entries = null;
byte[] nodeId = new byte[20];
nodeId[0] = 42;
nodeId[1] = 0;
int result = 0;
TextReader reader = null;
string licenseFile = FindLicenseFile();
if (licenseFile != null) {
reader = File.OpenText(licenseFile);
}

if (reader != null) {
entries = new Hashtable();
try {
// The file uses registry-export layout: a "[HKEY_LOCAL_MACHINE\path]" header followed by
// "name"="value" lines, ending at a blank line or end of file. Quotes are trimmed from both sides,
// and "@" names the default value.
keyPath = "[HKEY_LOCAL_MACHINE\\" + keyPath + "]";
string line;
while ((line = reader.ReadLine()) != null) {
if (line.Equals(keyPath)) {
break;
}
}
if (line == null) {
return 6;
}
char[] quotes = new char[] { '"' };

while ((line = reader.ReadLine()) != null) {
if (line.Length == 0) {
break;
}
int separator = line.IndexOf("=");
string name = line.Substring(0, separator);
string value = line.Substring(separator + 1);
entries.Add(name.Trim(quotes), value.Trim(quotes));
}
} finally {
reader.Close();
}
if (!entries.ContainsKey("@")) {
return 6;
}
licenseName = (string)entries["@"];
licenseData = ByteEncoder.r(licenseName + "\0");
} else {
try {
object value = Registry.LocalMachine.OpenSubKey(keyPath).GetValue("");
if (value == null) {
return 6;
}
licenseName = (string)value;
licenseData = ByteEncoder.r((string)value + "\0");
} catch (SecurityException ex) {
// Only a permission failure on the registry surfaces as an exception; every other registry error
// is reported as code 6.
throw LicenseExceptionFactory.i("LicenseException", "Error reading registry: {0}", new object[] { ex.Message });
} catch (Exception) {
return 6;
}
}
LicenseNative.J(licenseData, 0);
if (licenseData[0] == 0) {
return 7;
}
if (!LicenseNative.N(licenseData[5])) {
return 10;
}
// The type byte decides whether the signature is looked up under the fixed marker node id or under
// the machine's own node id from LicenseNative.y; the marker path verifies with a null node id.
if (LicenseNative.x(licenseData[5])) {
nodeId[0] = 42;
nodeId[1] = 0;
} else {
nodeId = ByteEncoder.r(LicenseNative.y());
}
try {
string nodeKey = LicenseNative.N(nodeId, 0, 8);
// A node key that begins with '*' is reduced to the single-character entry name "*".
if (nodeKey[0] == '*') {
nodeKey = "*";
}
object value;
if (entries != null) {
value = entries[nodeKey];
} else {
value = Registry.LocalMachine.OpenSubKey(keyPath).GetValue(nodeKey);
}
if (value == null) {
return 8;
}
signature = ByteEncoder.r((string)value + "\0");
} catch (Exception) {
return 8;
}
if (nodeId[0] == 42) {
result = LicenseNative.r(licenseData, (byte[])null, signature, productKey);
} else {
result = LicenseNative.r(licenseData, nodeId, signature, productKey);
}
if (result == 0) {
result = LicenseNative.m(licenseData, 'E');
}
if (result != 0) {
return 8;
}
return LicenseNative.hY(licenseData);
}

/// <summary>
/// It first reads the base key. If the license type is versioned (LicenseNative.q), the two ASCII
/// digits at bytes 6 and 7 must equal the requested version; bytes '1','4' give 10*1+4 = 14. If
/// they differ, the subkey named after the version is tried instead. The result is 0 on a match, 11
/// on a mismatch and 10 when the subkey's license is not versioned.
/// </summary>
private static int ReadVersionedLicense(string keyPath, byte[] productKey, int version, ref string licenseName, ref byte[] licenseData) {
int result = ReadLicenseEntry(keyPath, productKey, ref licenseName, ref licenseData);
if (result != 0) {
return result;
}
if (licenseData == null) {
return result;
}
if (!LicenseNative.q(licenseData[5])) {
return result;
}
if (version == 10 * (licenseData[6] - 48) + licenseData[7] - 48) {
return 0;
}
int previous = result;
keyPath = keyPath + "\\" + version;
result = ReadLicenseEntry(keyPath, productKey, ref licenseName, ref licenseData);
if (result != 0) {
// previous is always 0 here, so a subkey that reports 5 makes the base license count as valid.
if (result == 5)
return previous;
return result;
}
if (!LicenseNative.q(licenseData[5]))
return 10;
if (version == 10 * (licenseData[6] - 48) + licenseData[7] - 48)
return 0;
return 11;
}

internal static string GetLicenseStatus(int version, Type type, ref int status) {
string licenseName = null;
return ResolveLicenseState(version, type, ref status, ref licenseName, true);
}

internal static string ResolveLicenseState(int version, Type type, ref int status, ref string licenseName, bool encodeKey) {
int daysLeft = -1;
return ResolveLicenseStateWithCode(version, type, ref status, ref licenseName, true, ref daysLeft);
}

internal static string ResolveLicenseStateWithCode(int version, Type type, ref int status, ref string licenseName, bool encodeKey, ref int daysLeft) {
bool isTrial = false;
bool isBeta = false;
return EvaluateLicense(version, type, ref status, ref licenseName, true, ref daysLeft, ref isTrial, ref isBeta);
}

/// <summary>
/// status and isTrial are set before any exception is thrown, so callers that catch the exception
/// can still read them; daysLeft stays -1 on failure. encodeKey false returns the name or a trial
/// banner. encodeKey true returns null for trials, on WinCE, or when LicenseNative.O rejects the
/// type, and otherwise returns an encoded form of the name.
/// </summary>
internal static string EvaluateLicense(int version, Type type, ref int status, ref string licenseName, bool encodeKey, ref int daysLeft, ref bool isTrial, ref bool isBeta) {
string message = "";
byte[] productKey = new byte[16];
LoadProductKey(productKey);
daysLeft = -1;
byte[] licenseData = null;
status = ReadVersionedLicense("SOFTWARE\\CData\\RT\\RXREA", productKey, version, ref licenseName, ref licenseData);
isTrial = licenseData != null && licenseData.Length > 5 && LicenseNative.k(licenseData[5]);
if (status != 0) {
try {
// These assemble a namespace prefix pair and an interface name at run time.
string operationInterface = string.Format("{0}{1}{1}{2}us.{0}{1}{2}Operation", 'R', 'S', 'B');
string portNamespace = string.Format("{0}{1}{1}{2}us.{3}ortO{4}s.", 'R', 'S', 'B', 'P', 'p');
string appNamespace = string.Format("{0}{1}{1}{2}us.A{3}{3}O{3}s.", 'R', 'S', 'B', 'p');
StackFrame[] frames = new StackTrace(false).GetFrames();
for (int i = 0; frames != null && i < frames.Length; i++) {
Type caller = frames[i].GetMethod().DeclaringType;
// The first frame whose declaring type is under either prefix and implements the interface ends
// the walk. Null is returned only if that interface's assembly has the same public key as this
// assembly; any exception in the walk is ignored and the normal failure follows.
if (caller.FullName.StartsWith(appNamespace) || caller.FullName.StartsWith(portNamespace)) {
Type contract = caller.GetInterface(operationInterface);
if (contract == null)
continue;
if (KeyComparer.u(contract.Assembly.GetName().GetPublicKey(), typeof(LicenseManager).Assembly.GetName().GetPublicKey()))
return null;
break;
}
}
} catch {
}
}
if (status != 0) {
// The code letter is 'A' offset by the status, so 6 gives 'G', 8 gives 'I' and 9 gives 'J'. It
// appears both in the exception type suffix and in the message.
char code = (char)('A' + status);
string nodeId = LicenseNative.y();
string productName = "CData ADO.NET Provider for Excel 2019";
string website = "www.cdata.com";
string email = "support@cdata.com";
switch (status) {
case 8:
message = "This system contains a license for {0} that has been installed but not activated.  You must run setup in order to activate the license on this system [code: {3} nodeid: {4}].";
break;
case 9:
message = "This system contains a trial license for {0} that has expired.  Please visit {1} or email {2} for information on purchasing a license or extending your trial [code: {3} nodeid: {4}].";
break;
default:
message = "Could not find a valid license for using {0} on this system.  To obtain a trial license, please visit {1} or email {2} [code: {3} nodeid: {4}].";
break;
}
throw LicenseExceptionFactory.i("LicenseException:" + code, message, new object[] { productName, website, email, code, nodeId });
}
daysLeft = LicenseNative.hp(licenseData);
string result;
if (!encodeKey) {
if (LicenseNative.k(licenseData[5]))
result = "EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
else
result = licenseName;
} else if (Environment.OSVersion.Platform == PlatformID.WinCE) {
result = null;
} else if (LicenseNative.k(licenseData[5])) {
result = null;
} else if (!LicenseNative.O(licenseData[5])) {
result = null;
} else {
byte[] checksumKey = new byte[16];
LoadChecksumKey(checksumKey);
byte[] encoded = new byte[129];
// The name is padded with spaces and NUL-terminated before encoding with the checksum key; only
// the first 128 of the 129 output bytes are converted to the returned string.
string padded = licenseName + "                                           \0";
LicenseNative.a(encoded, ByteEncoder.r(padded), checksumKey);
result = LicenseNative.N(encoded, 0, 128);
}
return result;
}

/// <summary>
/// This runs the lookup with version 0 and encodeKey false, swallowing its exception. A failed
/// lookup still leaves status and isTrial set, so an expired trial (status 9) reports "EXPIRED"
/// because daysLeft stays -1, and other failures report "No License".
/// </summary>
internal static string DescribeLicenseStatus() {
string licenseName = null;
bool isTrial = false;
bool isBeta = false;
int status = -1;
int daysLeft = -1;
try {
EvaluateLicense(0, null, ref status, ref licenseName, false, ref daysLeft, ref isTrial, ref isBeta);
} catch (Exception) {
}
if (isBeta) {
if (daysLeft > 0)
return "Limited Beta Version - EXPIRING BETA [" + daysLeft + " DAYS LEFT]";
return "Limited Beta Version - EXPIRED";
}
if (isTrial) {
if (daysLeft > 0)
return "Limited Trial Version - EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
return "Limited Trial Version - EXPIRED";
}
if (status == 0) {
string productName = LookupProductName(licenseName);
if (productName != null)
return productName;
return "Unknown License";
}
return "No License";
}

/// <summary>
/// The five-character product code normally starts at index 5, so "ABCDESPSTD..." yields "SPSTD".
/// When characters 6 and 7 are 'S'/'Z' then 'U', it starts at index 11 instead. Names of 10
/// characters or fewer, and codes missing from the table, give null.
/// </summary>
internal static string LookupProductName(string licenseName) {
int offset = 5;
int length = 5;
if (licenseName == null || licenseName.Length <= offset + length) {
return null;
}
string[] products = new string[] {
"ANXRF", "ROYALTY-FREE LICENSE - SINGLE DEVELOPER WORKSTATION",
"AYSTD", "SINGLE DEVELOPER SUBSCRIPTION - INTERNAL DISTRIBUTION",
"APSTD", "SINGLE DEVELOPER - INTERNAL DISTRIBUTION",
"AYPRO", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY FREE",
"AYENT", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
"SPENT", "SINGLE MACHINE - ENTERPRISE EDITION",
"SPPRO", "SINGLE MACHINE - PROFESSIONAL EDITION",
"SPSTD", "SINGLE MACHINE - STANDARD EDITION",
"SU001", "1 USER LICENSE",
"SU005", "5 USER LICENSE",
"SU010", "10 USER LICENSE",
"SU025", "25 USER LICENSE",
"SU050", "50 USER LICENSE",
"SU100", "100 USER LICENSE",
"SU999", "UNLIMITED USER LICENSE",
"SYSTR", "SINGLE MACHINE SUBSCRIPTION - STARTER EDITION",
"SYBAS", "SINGLE MACHINE SUBSCRIPTION - BASIC EDITION",
"SYENT", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION",
"SYFRE", "FREE SINGLE MACHINE LICENSE",
"SYPRO", "SINGLE MACHINE SUBSCRIPTION - PROFESSIONAL EDITION",
"SYSRV", "SINGLE SERVER SUBSCRIPTION",
"S1SRV", "SINGLE SERVER LICENSE",
"SYSTD", "SINGLE MACHINE SUBSCRIPTION - STANDARD EDITION",
"UESUB", "ENTERPRISE SUBSCRIPTION - SINGLE USER",
"UPSUB", "PROFESSIONAL SUBSCRIPTION - SINGLE USER",
"VNXRF", "ROYALTY-FREE LICENSE - PERPETUAL RUNTIME",
"DNXRF", "ROYALTY-FREE LICENSE - SINGLE DEVELOPER WORKSTATION",
"SYE01", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
"SYE02", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
"SYE05", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
"AYE01", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
"AYE02", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
"AYE05", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
"M1SRV", "CLOUD LICENSE",
"MYAPT", "FREE 1 PORT SUBSCRIPTION",
"MYENT", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
"MYPRO", "CLOUD SUBSCRIPTION - PROFESSIONAL EDITION",
"MYPRT", "FREE 1 AS2 PORT SUBSCRIPTION",
"SC001", "1 CONNECTION LICENSE",
"SC002", "2 CONNECTION LICENSE",
"SC005", "5 CONNECTION LICENSE",
"SC010", "10 CONNECTION LICENSE",
"SC025", "25 CONNECTION LICENSE",
"SC050", "50 CONNECTION LICENSE",
"SC100", "100 CONNECTION LICENSE",
"SC999", "UNLIMITED CONNECTION LICENSE",
"SFREE", "FREE SINGLE MACHINE LICENSE",
"SH001", "1 HOST LICENSE",
"SH002", "2 HOST LICENSE",
"SH005", "5 HOST LICENSE",
"SH010", "10 HOST LICENSE",
"SH025", "25 HOST LICENSE",
"SH050", "50 HOST LICENSE",
"SH100", "100 HOST LICENSE",
"SH999", "UNLIMITED HOST LICENSE",
"SM005", "5 MACHINE LICENSE",
"SM010", "10 MACHINE LICENSE",
"SM050", "50 MACHINE LICENSE",
"SM100", "100 MACHINE LICENSE",
"SM250", "250 MACHINE LICENSE",
"SM500", "500 MACHINE LICENSE",
"SM999", "1000 MACHINE LICENSE",
"SN001", "SINGLE SERVER LICENSE - 1 CONNECTION",
"SN005", "SINGLE SERVER LICENSE - 5 CONNECTIONS",
"SN025", "SINGLE SERVER LICENSE - 25 CONNECTIONS",
"SN050", "SINGLE SERVER LICENSE - 50 CONNECTIONS",
"SN100", "SINGLE SERVER LICENSE - 100 CONNECTIONS",
"SN999", "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
"SP001", "1 PORT LICENSE",
"SP002", "2 PORT LICENSE",
"SP005", "5 PORT LICENSE",
"SP010", "10 PORT LICENSE",
"SP025", "25 PORT LICENSE",
"SP050", "50 PORT LICENSE",
"SP100", "100 PORT LICENSE",
"SP999", "UNLIMITED PORT LICENSE",
"SY001", "1 CONNECTION SUBSCRIPTION",
"SY002", "2 CONNECTION SUBSCRIPTION",
"SY005", "5 CONNECTION SUBSCRIPTION",
"SY010", "10 CONNECTION SUBSCRIPTION",
"SY025", "25 CONNECTION SUBSCRIPTION",
"SY050", "50 CONNECTION SUBSCRIPTION",
"SY100", "100 CONNECTION SUBSCRIPTION",
"SY999", "UNLIMITED CONNECTION SUBSCRIPTION",
"MYFRE", "FREE SINGLE SERVER SUBSCRIPTION (CORE EDITION)",
"SY1SV", "SINGLE SERVER SUBSCRIPTION (CORE+ EDITION)",
"AY1SV", "SINGLE SERVER CLOUD SUBSCRIPTION (CORE+ EDITION)",
"SC1SV", "SINGLE SERVER LICENSE (CORE+ EDITION)",
"AC1SV", "SINGLE SERVER CLOUD LICENSE (CORE+ EDITION)",
"ST001", "1 CONNECTION LICENSE (MFT EDITION)",
"ST010", "10 CONNECTION LICENSE (MFT EDITION)",
"ST999", "UNLIMITED CONNECTION LICENSE (MFT EDITION)",
"AT001", "1 CONNECTION CLOUD LICENSE (MFT EDITION)",
"AT010", "10 CONNECTION CLOUD LICENSE (MFT EDITION)",
"AT999", "UNLIMITED CONNECTION CLOUD LICENSE (MFT EDITION)",
"SE001", "1 CONNECTION LICENSE (EDI EDITION)",
"SE010", "10 CONNECTION LICENSE (EDI EDITION)",
"SE999", "UNLIMITED CONNECTION LICENSE (EDI EDITION)",
"AE001", "1 CONNECTION CLOUD LICENSE (EDI EDITION)",
"AE010", "10 CONNECTION CLOUD LICENSE (EDI EDITION)",
"AE999", "UNLIMITED CONNECTION CLOUD LICENSE (EDI EDITION)",
"SA001", "1 CONNECTION LICENSE (COMPLETE EDITION)",
"SA010", "10 CONNECTION LICENSE (COMPLETE EDITION)",
"SA999", "UNLIMITED CONNECTION LICENSE (COMPLETE EDITION)",
"AA001", "1 CONNECTION CLOUD LICENSE (COMPLETE EDITION)",
"AA010", "10 CONNECTION CLOUD LICENSE (COMPLETE EDITION)",
"AA999", "UNLIMITED CONNECTION CLOUD LICENSE (COMPLETE EDITION)",
"A1110", "PREMIUM SUPPORT - SINGLE DEVELOPER",
"A1SUB", "SUBSCRIPTION LICENSE - SINGLE DEVELOPER",
"A1TPR", "SINGLE TRADING PARTNER ROYALTY-FREE LICENSE",
"AENTP", "ENTERPRISE LICENSE",
"AINDI", "INDIE LICENSE",
"ARFSG", "SINGLE GATEWAY - ROYALTY-FREE",
"ASITE", "SITE LICENSE",
"ASRRF", "ROYALTY-FREE LICENSE - SERVER DEPLOYMENT",
"AY001", "1 CONNECTION CLOUD SUBSCRIPTION",
"AY002", "2 CONNECTION CLOUD SUBSCRIPTION",
"AY005", "5 CONNECTION CLOUD SUBSCRIPTION",
"AY010", "10 CONNECTION CLOUD SUBSCRIPTION",
"AY025", "25 CONNECTION CLOUD SUBSCRIPTION",
"AY050", "50 CONNECTION CLOUD SUBSCRIPTION",
"AY100", "100 CONNECTION CLOUD SUBSCRIPTION",
"AY999", "UNLIMITED CONNECTION CLOUD SUBSCRIPTION",
"B1CPU", "SINGLE CPU SERVER LICENSE (*)",
"B2CPU", "TWO CPU SERVER LICENSE (*)",
"B4CPU", "FOUR CPU SERVER LICENSE (*)",
"B8CPU", "EIGHT CPU SERVER LICENSE (*)",
"BXCPU", "SINGLE SERVER LICENSE (UNLIMITED CPUs) (*)",
"C0000", "SINGLE COMPONENT LICENSE",
"P1CPU", "SINGLE CPU SERVER LICENSE",
"P1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
"P1MAC", "SINGLE WORKSTATION LICENSE",
"P1TPR", "SINGLE TRADING PARTNER LICENSE",
"P2CPU", "TWO CPU SERVER LICENSE",
"P2STD", "BIZTALK STANDARD LICENSE",
"P4CPU", "FOUR CPU SERVER LICENSE",
"P8CPU", "EIGHT CPU SERVER LICENSE",
"PSTRT", "STARTER PACK LICENSE",
"S1CPU", "SINGLE CPU LICENSE",
"S1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
"S1DSK", "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE",
"S1MAC", "SINGLE MACHINE LICENSE",
"S1MER", "SINGLE MERCHANT LICENSE",
"S1PER", "PERSONAL LICENSE",
"S1SRG", "SINGLE GATEWAY - SINGLE SERVER",
"S1SUB", "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
"S2SRV", "2 SERVER LICENSE",
"SR001", "1 USER LICENSE WITH REMOTE ACCESS",
"SR005", "5 USER LICENSE WITH REMOTE ACCESS",
"SR010", "10 USER LICENSE WITH REMOTE ACCESS",
"SR025", "25 USER LICENSE WITH REMOTE ACCESS",
"SR050", "50 USER LICENSE WITH REMOTE ACCESS",
"SR100", "100 USER LICENSE WITH REMOTE ACCESS",
"SR999", "UNLIMITED USER LICENSE WITH REMOTE ACCESS",
"E1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
"E1SRV", "SINGLE SERVER LICENSE",
"T0000", "SINGLE ADAPTER LICENSE",
"Y0000", "ONE YEAR SUBSCRIPTION"
};
if (licenseName.Length > 6 && (licenseName[6] == 'S' || licenseName[6] == 'Z') && licenseName[7] == 'U') {
offset = 11;
}
string code = licenseName.Substring(offset, length);
for (int i = 0; i < products.Length; i += 2) {
// The table is scanned in pairs, so the first code that TextHelper2.bP accepts decides the
// description.
if (TextHelper2.bP(products[i], code)) {
return products[i + 1];
}
}
return null;
}

private static bool IsSerialBlocked(string serialNumber) {
bool blocked = false;
return blocked;
}
}

}
