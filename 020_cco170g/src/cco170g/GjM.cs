/*
 * Talks to the CRM's v10 REST API and turns its JSON replies into output rows. Every request goes
 * through h, which attaches a token from the authtoken input or from v(request), sends the call by
 * HTTP method, and on failure drops the cached token and retries once before passing the reply to
 * M, which always throws. v(request) gets tokens with a password grant and keeps them either in
 * the static tokenCache or in OAuthSettings.txt, each entry stored as "token|stamp". x hands a
 * reply to a parser with this object attached; T, U and V then track depth and a lower-cased path,
 * write fields to the request with WZ, and park any error in pendingError for x to rethrow.
 */
using System;
using EvdeFen.Internal.Services;
using EvdeFen.Internal.System;

namespace cco170g
{
    class GjM : w , B
{
/// <summary>
/// The request that x stores here; U writes each field to it with WZ and ends rows with OI.
/// </summary>
private lIV output;
/// <summary>
/// Error caught inside T or U while parsing; x rethrows the last one stored after the parse
/// returns.
/// </summary>
private AE pendingError;
/// <summary>
/// Text of the current scalar: V passes unquoted text in with YI, U reads it with ToString and
/// clears it with q(0) after each named node.
/// </summary>
protected internal lpr j = new lpr();
/// <summary>
/// Set from the singleValuedResponse input; switches T and U to reading the top-level object as one
/// row instead of a records array.
/// </summary>
private bool singleValued = false;
/// <summary>
/// Last next_offset seen; a value of -1 is not stored. U writes it as rows@next.
/// </summary>
private string nextOffset = "";
/// <summary>
/// Lower-case names of the open named nodes, each followed by "/", starting from "/";
/// "/json/records/" marks the records array.
/// </summary>
private string currentPath = "/";
/// <summary>
/// Once both this and offsetDone are true, T, U and V return at once, so the rest of the reply is
/// skipped.
/// </summary>
private bool recordsDone = false;
private bool offsetDone = false;
private bool inRecords = false;
private bool hasRows = false;
/// <summary>
/// Field being read; a name is taken only while this is empty, so nested names inside the field do
/// not replace it.
/// </summary>
private string currentField = "";
private bool inRow = false;
/// <summary>
/// Members of a nested object gathered as "name": "value" pairs; when it holds any, U writes the
/// field as "{...}" instead of the scalar.
/// </summary>
private lpr nestedValue = new lpr();
/// <summary>
/// Starts at -1 so the root node is depth 0, top-level members 1, record objects 2 and record
/// fields 3.
/// </summary>
private int depth = -1;
private int counter = 0;
/// <summary>
/// Lower-cased names from the dateFields input; in these fields the value 0000-12-31 is written as
/// null.
/// </summary>
private llA<string> dateFields = new llA<string>();
/// <summary>
/// Shared by all instances and keyed by user + password + clientId + clientSecret; each access here
/// runs under tokenLock.
/// </summary>
private static lMz tokenCache = new lMz();
private static Object tokenLock = new Object();


public static String J = "<ns prefix='sc' name='http://www.melmetro.com/ns?AdWordsOps/v1/' />";

public static String L = "<input name=user            desc='The Sugar CRM User.' required='true' /><input name=password        desc='The password for the Sugar CRM User.' required='true' /><input name=clientid        desc='The consumer key if using OAuth Authentication.' /><input name=clientsecret    desc='The consumer secret if using OAuth Authentication.' />";

public static String W= "<input name=module          desc='The module (table) to get data for.' />";

public static String o= "";

/// <summary>
/// Full input list: the credential inputs of L, then o, then timeout (default 60, 0 meaning none),
/// firewall, proxy, logfile and sslcert inputs; the subclasses' a() embed it.
/// </summary>
public static String F = L + o + "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";



public static String Q = "v10";
/// <summary>
/// The {0} placeholder receives the request's url input through Ao.py, giving the base that every
/// endpoint path is appended to.
/// </summary>
public static String bqh = "{0}/rest/" + Q;

public static String H = "MelmeTro";
public GjM( ){ }

/// <summary>
/// Starts h at attempt 0, which allows exactly one retry.
/// </summary>
public String v(lIV request, String url, String body, String method) {
{
String response = this.h(request, url, body, method, 0);
return response;
}
}

/// <summary>
/// Returns Fg's result. On an AE error at attempt 0 it drops the cached token and calls itself with
/// attempt 1; at attempt 1 the failure reaches M, which always throws. A 404 status with
/// singleValuedResponse true returns "" instead.
/// </summary>
public String h(lIV request, String url, String body, String method, int attempt) {
{
lt http = new lt(request.OW());
http.B(null);
String token = request.OW("authtoken") == null ? this.v(request) : request.OW("authtoken");
String response;
if (Ao.fC(token)) {
{
throw new AE("Sugar CRM Error", "Failed to retrieve an access token from Sugar CRM.");
}
}
http.l("oauth-token", token);
http.M("application/json");
response = "";
try {
{
// Upper-casing lets "get" or "Post" match; any other method throws.
method = method.ToUpper();
if (method.Equals("GET")) {
{
http.l(url);
}
} else {
if (method.Equals("POST")) {
{
http.S(body);
this.y(request, "Request: " + body, 3);
http.f(url);
}
} else {
if (method.Equals("PUT")) {
{
http.S(body);
this.y(request, "Request: " + body, 3);
http.v(url);
}
} else {
if (method.Equals("DELETE")) {
{
http.S(body);
this.y(request, "Request: " + body, 3);
http.y(url);
}
} else {
throw new AE("Sugar CRM Error", "Invalid HTTP method: [" + method + "].");
}
}
}
}
response = http.Fg();
}
}
catch (AE error) {
String status = "500 - Unknown";
try {
response = http.Fg();
status = http.FJ();
if (status.Contains("404 Not Found") && Ao.yp(request.OW("singleValuedResponse"), false)) {
{
return "";
}
}
this.y(request, "Error Response: " + response, 3);
if (attempt == 0) {
{
this.y(request, "Retrying request.", 3);
String user = request.OW("user");
String password = request.OW("password");
String clientId = request.OW("clientid") == null ? "sugar" : request.OW("clientid");
String clientSecret = request.OW("clientsecret");
// Clears only the in-memory entry; the key is built as in v(request), including the "sugar"
// default for clientid, so both must stay in step.
this.RemoveCachedToken(user + password + clientId + clientSecret);
return this.h(request, url, body, method, attempt + 1);
}
}
}
catch (AE retryError) {
// Reading the failed reply itself failed; both messages are joined into one error.
throw new AE("Sugar CRM Error", error.Message + " " + retryError.Message);
}
// When Fd() is set and not application/json, a version hint is thrown instead of M's raw dump.
if (http.Fd() != null && !http.Fd().Equals("application/json")) {
{
throw new AE("Sugar CRM Error", "Invalid JSON response. Please check that your SugarCRM version is 7.0 or later.");
}
}
// M never returns normally, so a failed retry ends here with an exception.
this.M(response, status);
}
finally {
// Runs after a successful call too, so the same Fd() check can fail a request that did not throw;
// FR runs only when FZ() is false.
if (http.Fd() != null && !http.Fd().Equals("application/json")) {
{
throw new AE("Sugar CRM Error", "Invalid JSON response. Please check that your SugarCRM version is 7.0 or later.");
}
}
if (!http.FZ()) {
{
http.FR();
}
}
}
return response;
}
}

/// <summary>
/// Always throws. If parser.u rejects the reply, status and raw body are reported; if /json/error/
/// and /json/error_message/ both exist, their values form the message, with a separate hint when
/// the body mentions an invalid access token; otherwise status and body are reported.
/// </summary>
public void M(String response, String status) {
{
f parser = new f();
parser.K(true);
try {
parser.u(response);
}
catch (Exception) {
throw new AE("SugarCRMException", "Server error: [" + status + " " + response + "]");
}
if (parser.Y("/json/error/") && parser.Y("/json/error_message/")) {
{
parser.l("/json/error/");
String error = parser.h();
parser.l("/json/error_message/");
String message = parser.h();
if (response.ToLower().Contains("the access token provided is invalid")) {
{
throw new AE("SugarCRMException", "Invalid token error: Please try setting the AuthSettings property to avoid this error. Message details: " + error + ": " + message);
}
}
throw new AE("SugarCRMException", "Server error: " + error + ": " + message);
}
}
throw new AE("SugarCRMException", "Server error: [" + status + " " + response + "]");
}
}

/// <summary>
/// Settings are read from the request before parsing: singleValuedResponse and the comma-separated
/// dateFields. Every AE is rewrapped under a core error code.
/// </summary>
public void x(String response, lIV request) {
{
if (response == null) {
{
throw new AE("Sugar CRM Error", "There was a problem getting the response from Sugar CRM.  The response is null.");
}
}
try {
this.output = request;
this.singleValued = Ao.yp(this.output.OW("singleValuedResponse"), false);
// Lower-cased because U compares them with the lower-cased node name.
String[] fields = Ao.B(this.output.OW("dateFields"), true, ",");
if (fields != null) {
{
foreach (String field in fields) {
this.dateFields.Add(field.ToLower());
}
}
}
f parser = new f();
parser.K(false);
parser.B(this);
parser.u(response);
if (this.pendingError != null) {
{
throw this.pendingError;
}
}
}
catch (AE error) {
throw new AE("SugarCRMCoreException", error.Message);
}
}
}

/// <summary>
/// Returns a token, reusing one when GetCachedToken finds a current entry. Otherwise it posts a
/// password grant to the oauth2/token path and reads /json/access_token; the new token goes to
/// OAuthSettings.txt under oauthsettingslocation, or to tokenCache.
/// </summary>
public String v(lIV request) {
lHs settings = request.OP();
Ao.Yo(request.OW(), settings, false);
settings.Qd("password", null);
settings.Qd("user", null);
lt http = new lt(settings);
String token = "";
String user = request.OW("user");
String password = request.OW("password");
String clientId = request.OW("clientid") == null ? "sugar" : request.OW("clientid");
String clientSecret = request.OW("clientsecret");
String url = request.OW("url");
String settingsLocation = request.OW("oauthsettingslocation");
String logFile = request.OW("logfile");
if (Ao.fC(user) || Ao.fC(password) || Ao.fC(clientId)) {
{
throw new AE("SugarCRMCoreException", "User and Password must be set to connect to Sugar CRM.");
}
}
if (Ao.fC(url)) {
{
throw new AE("SugarCRMCoreException", "The URL must be set for all requests to Sugar CRM");
}
}
// Lookup and fetch run under tokenLock, so concurrent callers with the same credentials wait and
// then find the token the first one cached in memory.
lock (tokenLock) {
{
token = this.GetCachedToken(user + password + clientId + clientSecret, settingsLocation, logFile);
if (!Ao.fC(token)) {
{
return token;
}
}
// Each value passes through Ao.yj before being placed in the quoted template.
String template = "\"grant_type\":\"password\",\r\n\"client_id\":\"{0}\",\r\n\"client_secret\":\"{1}\",\r\n\"username\":\"{2}\",\r\n\"password\":\"{3}\",\r\n\"platform\":\"base\"\r\n";
http.S("{\r\n" + Ao.py(template, Ao.yj(clientId, false), Ao.yj(Ao.ym(clientSecret, ""), false), Ao.yj(user, false), Ao.yj(password, false)) + "}");
http.M("application/json");
http.D(true);
try {
http.f(Ao.py(GjM.bqh + "/oauth2/token", url));
String response = http.Fg();
lr reader = new lr(request);
lMz map = new lMz();
// Only access_token is mapped, so the first row holds just the token.
map.N("/json/access_token", "access_token");
llA<String> xpaths = new llA<String>();
reader.b(map, xpaths, true);
reader.K(response);
lHs row = reader.N().He(0);
token = row.OT("access_token");
}
catch (AE error) {
String response = "";
String status = "500 - Unknown";
try {
response = http.Fg();
status = http.FJ();
this.y(request, "Error Response: " + response, 3);
}
catch (AE readError) {
throw new AE("Sugar CRM Error", error.Message + " " + readError.Message);
}
// A 404 gets a version hint; any other failure goes to M, which always throws.
if (status != null && status.Contains("404")) {
{
throw new AE("SugarCRMCoreException", "Failed to authenticate with Sugar CRM: 404 Not Found - Please check that your SugarCRM version is 7.0 or later.");
}
}
this.M("Failed to authenticate with Sugar CRM. " + response, status);
}
finally {
if (!http.FZ()) {
{
http.FR();
}
}
}
// Same "token|stamp" layout as the in-memory cache, which GetCachedToken splits on "|".
if (!Ao.fC(settingsLocation)) {
{
Ao.s(request, token + "|" + Ap.D(), Ao.r(settingsLocation, "OAuthSettings.txt"), false);
}
} else {
{
this.CacheToken(user + password + clientId + clientSecret, token);
}
}
}
}
return token;
}

/// <summary>
/// With a settings location it waits for a handle from Ao.D, reads the file and passes the handle
/// to Ao.K in finally; otherwise it reads tokenCache. An entry where now.v(stamp, 2) exceeds 54.0
/// yields null. Any exception is logged when logFile is set and yields null, so the caller fetches
/// a new token.
/// </summary>
private String GetCachedToken(String key, String settingsLocation, String logFile) {
String token = null;
Ap now = Ap.D();

    try
    {
        if (!Ao.fC(settingsLocation))
        {
        {
        Object waitHandle = new Object();
        String path = "";
        String lockHandle = "";
        try {
            path = Ao.r(settingsLocation, "OAuthSettings.txt");
            lockHandle = Ao.D(null, path);
            long start = lMk.l();
            // A .lock value below start - 60000 goes to Ao.K before waiting.
            long timeout = 60000;
            if (Ao.o(path + ".lock") < start - timeout) {
            Ao.K(path + ".lock");
            } 
            // Waits in steps of 50 until Ao.D gives a non-empty handle; after each 60000 span a
            // newer .lock restarts the span, otherwise Ao.K is applied to it.
            while (lockHandle.Equals("")) {
                {
                Ao.o(waitHandle, 50, true);
                
                if (lMk.l() > start + timeout) {
                {
                if (Ao.o(path + ".lock") > start) {
                {
                start = lMk.l();
                }
                } else {
                {
                Ao.K(path + ".lock");
                }
                }
                }
                }
                lockHandle = Ao.D(null, path);
                }
            }
            String content = Ao.A(Ao.r(settingsLocation, "OAuthSettings.txt"));
            String[] parts = Ao.B(content,false,"|");
            // parts[0] is the token and parts[1] its stamp; an entry without "|" fails on parts[1]
            // and the outer catch turns that into null.
            if (now.v(Ap.D(parts[1]), 2) > 54.0) {
            token = null;
            } else {
            token = parts[0];
            }
        }
        catch (AE) {
            // An AE while reading, such as a missing file, is logged and leaves token null.
            if (logFile != null) {
            Gs.l(logFile).G(3, "The path '" + Ao.r(settingsLocation, "OAuthSettings.txt") + "' does not exist.");
            }
        }
        finally {
            Ao.K(lockHandle);
        }
        }
        }
        else if (tokenCache.ContainsKey(key))
        {
        String[] parts = Ao.B(tokenCache.j(key).ToString(),false,"|");
        if (now.v(Ap.D(parts[1]), 2) > 54.0) {
        // Nests lock(tokenLock) inside the caller's lock; C# monitors are reentrant, so the same
        // thread does not block.
        this.RemoveCachedToken(key);
        token = null;
        } else {
        token = parts[0];
        }
        }
    }
    catch (Exception error)
    {
        if (logFile != null) {
            Gs.l(logFile).G(3, "Exception getting shared access token: " +  Ao.CK(error));
        }
    }
    
return token;
}

    private void CacheToken(String key, String token)
    {
        lock (tokenLock) {
            tokenCache.N(key, token + "|" + Ap.D());
        }
    }

    private void RemoveCachedToken(String key)
    {
        lock (tokenLock) {
            tokenCache.y(key);
        }
    }

    /// <summary>
    /// Writes only when the request has a logfile input.
    /// </summary>
    public void y(lIV request, String message, int level)
    {
        String logFile = request.OW("logfile");
        if (!Ao.fC(logFile))
        {
            Gs.l(logFile).G(level, message);
        }
    }

/// <summary>
/// Entering appends the lower-cased name and "/", turning "/json/" into "/json/records/"; leaving
/// cuts at the last "records/", giving "/json/" back. The empty name of an array element is
/// ignored; an unmatched name throws.
/// </summary>
private void UpdatePath(String name, bool leaving) {
{
if (Ao.fC(name)) {
{
return;
}
}
if (leaving) {
{
int index = this.currentPath.LastIndexOf(name.ToLower() + "/");
if (index < 0) {
{
throw new AE("SugarCRMError", "Updating XPath failed.");
}
}
this.currentPath = lpH.D(this.currentPath, 0, index);
}
} else {
{
this.currentPath = this.currentPath + name.ToLower() + "/";
}
}
}
}

/// <summary>
/// In single-valued mode the first depth-1 name becomes currentField. Otherwise reaching
/// /json/records/ at depth 1 sets inRecords, and inside it the next name taken while currentField
/// is empty becomes the field, such as "id" at depth 3.
/// </summary>
public void T(String name) {
{
this.depth++;
if (this.singleValued) {
{
if (this.depth == 1 && this.currentField.Equals("")) {
{
this.currentField = name;
}
}
}
} else {
if (this.recordsDone && this.offsetDone) {
{
return;
}
}
try {
{
this.UpdatePath(name, false);
if (this.depth == 1 && this.currentPath.Equals("/json/records/")) {
{
this.inRecords = true;
}
} else {
if (this.inRecords && this.currentField.Equals("")) {
{
this.currentField = name;
}
}
}
}
}
catch (AE error) {
// Parked rather than thrown; x rethrows it after parsing.
this.pendingError = error;
}
}
}
}

/// <summary>
/// Single-valued: closing "json" ends the row with OI, a depth-1 member is written under
/// currentField, deeper members go to nestedValue. Records mode: a matching depth-3 field is
/// written, deeper members go to nestedValue, an unnamed depth-2 record ends the row, and depth-1
/// next_offset and records set their done flags.
/// </summary>
public void U(String name) {
try {
if (this.singleValued) {
{
if (name.Equals("json")) {
{
this.output.OI();
return;
}
}
if (this.depth == 1) {
{
String value = this.j.ToString();
if (this.nestedValue.j() > 0) {
{
this.output.WZ(this.currentField, "{" + this.nestedValue.ToString() + "}");
}
} else {
// Both the text null and 0000-12-31 in a listed date field are written as null.
if (value.Equals("null") || (this.dateFields.Contains(name.ToLower()) && value.Equals("0000-12-31"))) {
{
this.output.WZ(this.currentField, null);
}
} else {
{
this.output.WZ(this.currentField, value);
}
}
}
this.currentField = "";
this.nestedValue.q(0);
}
} else {
{
if (this.j.j() > 0) {
{
if (this.nestedValue.j() > 0) {
{
this.nestedValue.YI(",");
}
}
// Name and value pass through Ao.yj before quoting; pairs after the first get a comma.
this.nestedValue.YI("\"" + Ao.yj(name,false) + "\": \"" + Ao.yj(this.j.ToString(),false) + "\"");
}
}
}
}
}
} else {
if (this.recordsDone && this.offsetDone) {
{
return;
}
}
// For {"records":[{"id":"5"}],"next_offset":-1}: closing "id" writes id = 5, the unnamed record
// ends the row, and next_offset leaves nextOffset empty.
if (this.depth == 3 && this.currentField.ToLower().Equals(name.ToLower())) {
{
String value = this.j.ToString();
this.hasRows = true;
if (this.nestedValue.j() > 0) {
{
this.output.WZ(this.currentField, "{" + this.nestedValue.ToString() + "}");
}
} else {
if (value.Equals("null") || (this.dateFields.Contains(name.ToLower()) && value.Equals("0000-12-31"))) {
{
this.output.WZ(this.currentField, null);
}
} else {
{
this.output.WZ(this.currentField, value);
}
}
}
this.currentField = "";
this.nestedValue.q(0);
}
} else {
if (this.depth > 3 && this.j.j() > 0) {
{
if (this.nestedValue.j() > 0) {
{
this.nestedValue.YI(",");
}
}
this.nestedValue.YI("\"" + Ao.yj(name,false) + "\": \"" + Ao.yj(this.j.ToString(),false) + "\"");
}
} else {
if (this.depth == 2 && name.Equals("")) {
{
if (!Ao.fC(this.nextOffset)) {
{
this.output.WZ("rows@next", this.nextOffset);
}
}
// hasRows keeps a record with no written field from being emitted.
if (this.hasRows) {
{
this.output.OI();
}
}
this.inRow = false;
}
} else {
if (this.depth == 1 && this.currentPath.Equals("/json/next_offset/")) {
{
if (!this.j.ToString().Equals("-1")) {
{
this.nextOffset = this.j.ToString();
}
}
this.offsetDone = true;
}
} else {
if (this.depth == 1 && this.currentPath.Equals("/json/records/")) {
{
this.recordsDone = true;
this.inRecords = false;
}
}
}
}
}
}
// Runs for each node in records mode, keeping the path paired with T.
this.UpdatePath(name, true);
}
// j survives unnamed nodes and is cleared after every named one.
if (!name.Equals("")) {
{
this.j.q(0);
}
}
}
catch (AE error) {
this.pendingError = error;
}
this.depth--;
}

/// <summary>
/// Text from Ao.fn, when not null, is unquoted and passed to j.YI.
/// </summary>
public void V(String value) {
if (this.recordsDone && this.offsetDone) {
{
return;
}
}
String text = Ao.fn(value);
if (text != null) {
{
this.j.YI(this.Unquote(text));
}
}
}

/// <summary>
/// Strips one pair of enclosing double quotes, so "abc" in quotes becomes abc.
/// </summary>
private String Unquote(String value) {
if (value.StartsWith("\"") && value.EndsWith("\"")) {
{
return lpH.D(value, 1, value.Length - 1);
}
}
return value;
}

public void V(int a, String b) {}

public void k(String a) {}

public void s(String a) {}
}
}
