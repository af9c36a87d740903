/*
 * Looks up a security token service address for Dynamics CRM sign-in, and also defines a plain
 * holder of form state. FormAuthProvider goes from the organization service WSDL to the WSDL it
 * imports, takes the issuer metadata address from that document's policy, and gets an auth URL and
 * an STS URL from the endpoints parsed out of the metadata. GetOnlineSTSUrl passes the user name
 * to GetUserRealm.srf; a federated realm yields an auth URL and a token URL, and any other outcome
 * leaves the RST2.srf address as the auth URL. Both classes store their results on itrans under
 * HJO.J and HJO.p with WU and then call CX.
 */
using System;
using System.Text;
using System.Collections;
using System.Resources;
using System.Data.CData.JSON;
                namespace System.Data.CData.DynamicsCRM.Core {
using System.Data.CData.DynamicsCRM.Services;
using brabetix;

internal class FormAuthProvider : HHO, CJ {
  /// <summary>
  /// Builds the operation descriptor: HJC.R goes right after the opening rsb:info tag, and stsurl
  /// is the only declared output.
  /// </summary>
  public string T() {
    StringBuilder resultSb = new StringBuilder();
    resultSb.Append("<rsb:info>");
    resultSb.Append(HJC.R);
    resultSb.Append("<input name='url'/>");
    resultSb.Append("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
    resultSb.Append("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
    resultSb.Append("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
    resultSb.Append("<output name='stsurl'/>");
    resultSb.Append("</rsb:info>");
    string result = resultSb.ToString();
    return result;
  }
  /// <summary>
  /// Both 'url' and the HJO.A value must be non-empty, and either failure raises the same message,
  /// but only the HJO.A value is used to build addresses. For example, an HJO.A value X gives
  /// X/XRMServices/2011/Organization.svc, and the import location found there is passed to
  /// SetSTSUrl.
  /// </summary>
  public void a(CvN itrans) {
    i(itrans);
    CIx fac = s;
    string url = itrans.CC("url");
    if (RO.wX(url)) {
      throw HRQ.A("CoreException", "The URL attribute is null or empty.");
    }
    string crmurl = itrans.CC(HJO.A);
    if (RO.wX(crmurl)) {
      throw HRQ.A("CoreException", "The URL attribute is null or empty.");
    }
    string orgurl = crmurl + "/XRMServices/2011/Organization.svc";
    string importurl = GetImportWsdlUrl(orgurl, fac);
    SetSTSUrl(importurl, fac, itrans);
  }

  /// <summary>
  /// Appends ?wsdl to the organization address, loads the returned text into Hta and selects
  /// /definitions/import. It returns the value of the first attribute whose name equals location
  /// exactly. Any failure in that block is rewrapped as CoreException with CKN.K(e). If no
  /// attribute matches, location stays empty and a separate error quotes the WSDL text.
  /// </summary>
  private string GetImportWsdlUrl(string orgurl, CIx fac) {
    string wsdl = "";
    string location = "";
    try {
      wsdl = HLL.G(fac, orgurl + "?wsdl");
      Hta xp = new Hta();
      xp.Lw(wsdl);
      xp.K("/definitions/import");
      int numOfAttrs = xp.Q();
      for (int i = 0; i < numOfAttrs; i++) {
        if (xp.y(i).Equals("location")) {
          location = xp.s(i);
          break;
        }
      }
    } catch (Exception e) {
      throw HRQ.A("CoreException", CKN.K(e));
    }
    if (RO.wX(location)) {
      throw HRQ.A("CoreException", "A valid import wsdl could not be obtained from {0}", wsdl);
    }
    return location;
  }

  /// <summary>
  /// Reads the issuer metadata address from the imported WSDL's policy path and passes the text
  /// returned for it to RSBHttpCore.ParseMexEndpoints. The first key/value pair of the filled table
  /// becomes the HJO.J and HJO.p values. A false result from the parser raises CoreException.
  /// </summary>
  private void SetSTSUrl(string importurl, CIx fac, CvN itrans) {
    string wsdl = HLL.G(fac, importurl);
    string issuerPath = "/definitions/Policy/ExactlyOne/All/EndorsingSupportingTokens/Policy/IssuedToken/Issuer/Metadata/Metadata/MetadataSection/MetadataReference/Address";
    Hta collector = new Hta();
    collector.Lw(wsdl);
    collector.K(issuerPath);
    string mexUrl = collector.M();
    Hashtable endpoints = new Hashtable();
    string mexResp = HLL.G(fac, mexUrl);
    if (RSBHttpCore.ParseMexEndpoints(mexResp, endpoints)) {
      string authurl = "";
      string stsurl = "";
      // Hashtable enumeration order is not defined, so when several endpoints are parsed, the pair
      // used is whichever comes first. If the table is empty, both values stay empty strings and
      // are still written.
      IEnumerator keys = endpoints.Keys.GetEnumerator();
      if (keys.MoveNext()) {
        authurl = (string)keys.Current;
        stsurl = (string)endpoints[authurl];
      }
      itrans.WU(HJO.J, authurl);
      itrans.WU(HJO.p, stsurl);
      itrans.CX();
    } else {
      throw HRQ.A("CoreException", "The STSUrl could not be obtained.");
    }
  }

  public FormAuthProvider() {

  }
}

internal class GetOnlineSTSUrl : HHO, CJ {
  public string T() {
    StringBuilder resultSb = new StringBuilder();
    resultSb.Append("<rsb:info>");
    resultSb.Append(HJC.R);
    resultSb.Append("<input name='getOnlineSTS' />");
    resultSb.Append("<input name='url' />");
    resultSb.Append("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
    resultSb.Append("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
    resultSb.Append("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
    resultSb.Append("<output name='stsurl' />");
    resultSb.Append("</rsb:info>");
    string result = resultSb.ToString();
    return result;
  }

  /// <summary>
  /// When the value starts with a double quote, drops the first and last characters by position
  /// without checking the last one, then turns each doubled backslash into a single one. For
  /// example, the quoted text "Managed" becomes Managed.
  /// </summary>
  private string StripQuotes(string value) {
    if (value.StartsWith("\"")) {
      value = value.Substring(1, value.Length - 2);
    }
    return value.Replace("\\\\", "\\");
  }

  /// <summary>
  /// Passes the escaped user name to the common userrealm address (a null user becomes an empty
  /// string) and reads /json/NameSpaceType from the JSON reply. The result is always true, so its
  /// caller only learns whether it threw.
  /// </summary>
  private bool CheckManagedRealm(CIx fac, CvN itrans) {
    string user = fac.Cn(HJO.x);
    StringBuilder urlSb = new StringBuilder();
    urlSb.Append("https://login.microsoftonline.com/common/userrealm?api-version=2.1&checkForMicrosoftAccount=true&");
    urlSb.Append("user=").Append(Uri.EscapeDataString(user ?? ""));
    string resp = HLL.G(fac, urlSb.ToString());
    JsonPathReader json = new JsonPathReader();
    json.SetBuildDom(true);
    json.SetInput(resp);
    json.Parse();
    json.SetPath("/json/NameSpaceType");
    string nameSpaceType = StripQuotes(json.GetText());
    return true;
  }

  /// <summary>
  /// Returns true only for a reply with a passing Success attribute, a Federated NameSpaceType and
  /// a true IsFederatedNS; in that case HJO.J and HJO.p are set. A non-federated reply returns
  /// false. Exceptions inside the try, including the JI thrown for a failed Success check, go to
  /// CheckManagedRealm. If that call does not throw, the method also returns false, and the caller
  /// falls back to RST2.srf.
  /// </summary>
  private bool GetUserRealmInfo(CIx fac, CvN itrans) {
    string user = fac.Cn(HJO.x);
    if (RO.wX(user)) {
      throw HRQ.A("CoreException", "The user attribute is null or empty");
    }
    string reqbody = "login=" + Uri.EscapeDataString(user) + "&xml=1";
    string contentType = "application/x-www-form-urlencoded";
    string authurl = itrans.CC(HJO.J);
    // This call sits outside the try, so a failure here does not go to CheckManagedRealm and
    // reaches the caller unchanged.
    string resp = HLL.F(fac, null, "https://login.microsoftonline.com/GetUserRealm.srf", reqbody, contentType, null, fac.Cn(HJO.Lt), RO.x(fac.Cn(HJO.LY), 0));
    try {
      Hta xp = new Hta();
      xp.Lw(resp);
      bool success = false;
      xp.K("/RealmInfo");
      int numOfAttrs = xp.Q();
      for (int i = 0; i < numOfAttrs; i++) {
        if (RO.sQ(xp.y(i), "Success")) {
          if (RO.K(xp.s(i), false)) {
            success = true;
            break;
          }
        }
      }
      if (!success) {
        throw new JI("CoreException", "Invalid UserRealmInfo");
      }
      xp.K("/RealmInfo/NameSpaceType");
      string nameSpaceType = xp.M();
      if (RO.sQ(nameSpaceType, "Federated")) {
        xp.K("/RealmInfo/IsFederatedNS");
        bool isfed = RO.K(xp.M(), false);
        if (isfed && RO.sQ(nameSpaceType, "Federated")) {
          xp.K("/RealmInfo/STSAuthURL");
          string federationAuthUrl = xp.M();
          xp.K("/RealmInfo/MEXURL");
          string mexUrl = xp.M();
          // A non-empty HJO.J value already present overrides STSAuthURL. For example, a preset A
          // and a reply B leave A as the stored auth URL and as the input to
          // GetFederationTokenUrl.
          if (!RO.wX(authurl) && !federationAuthUrl.Equals(authurl)) {
            federationAuthUrl = authurl;
          }
          string federationServiceUrl = HLL.G(fac, mexUrl);
          string stsUrl = RSBHttpCore.GetFederationTokenUrl(federationAuthUrl, federationServiceUrl);
          itrans.WU(HJO.J, federationAuthUrl);
          itrans.WU(HJO.p, stsUrl);
          itrans.CX();
          return true;
        }
      }
    } catch (Exception) {
      try {
        CheckManagedRealm(fac, itrans);
      } catch (Exception) {
        throw new JI("CoreException", RO.so("The user '{0}' is invalid. Could retrieve user realm info from '{1}'.", new string[] { user, "https://login.microsoftonline.com/GetUserRealm.srf" }));
      }
    }
    return false;
  }

  /// <summary>
  /// When GetUserRealmInfo returns false, only HJO.J is set, to the RST2.srf address, and HJO.p is
  /// not written here.
  /// </summary>
  public void a(CvN itrans) {
    i(itrans);
    CIx fac = s;
    bool handled = GetUserRealmInfo(fac, itrans);
    if (!handled) {
      itrans.WU(HJO.J, "https://login.microsoftonline.com/RST2.srf");
      itrans.CX();
    }
  }

  public GetOnlineSTSUrl() {
  }
}

/// <summary>
/// Clear resets every string field except name to empty and replaces both builders with new
/// instances instead of emptying the old ones.
/// </summary>
internal class FormAuthData {
  public void Clear() {
    status = "";
    results = "";
    error = "";
    resultrow = "";
    message = "";
    args = "";
    resultsb = new StringBuilder();
    argsb = new StringBuilder();
  }
  public string results = "";
  public string args = "";
  public string resultrow = "";
  public string error = "";
  public string name = "";
  public string status = "";
  public string message = "";
  public StringBuilder resultsb = new StringBuilder();
  public StringBuilder argsb = new StringBuilder();

  public FormAuthData() {
  }
}
}
