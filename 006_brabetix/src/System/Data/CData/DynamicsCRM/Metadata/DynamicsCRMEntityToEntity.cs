/*
 * Sends a RetrieveAllEntities SOAP request to the organization service and turns each returned
 * entity into an output row. ListEntities builds its API with HLL.g and an HFc wrapping itself. VV
 * casts each object it receives to EntityQueryResult, writes the names to D and ends the row with
 * CX. ListTables and GetEntityInfo reuse the same request text and VV, but build the API with
 * HLL.i and report JI failures as ListTablesException.
 */
using System;
using System.Text;
using System.Data.CData.JSON;
using System.Resources;
using System.Data.CData.DynamicsCRM.Core;
using System.Data.CData.DynamicsCRM.Services;
using brabetix;


namespace System.Data.CData.DynamicsCRM.Metadata {
internal class ListEntities : HHO, CJ, HHC {

  /// <summary>
  /// Describes the TLS, Kerberos, timeout, proxy, firewall and logging inputs, and takes its output
  /// columns from DynamicsCRMStubs.RSBINFO_ENTITYOUTPUTS.
  /// </summary>
  public string T() {
    StringBuilder resultSb = new StringBuilder();

    resultSb.Append("<rsb:info                    desc='Returns the names of all entities in DynamicsCRM.'>");
    resultSb.Append(HJC.R);
    resultSb.Append("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
    resultSb.Append("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
    resultSb.Append("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
    resultSb.Append("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
    resultSb.Append("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");           
    resultSb.Append("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
    resultSb.Append("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
    resultSb.Append("");
    resultSb.Append(DynamicsCRMStubs.RSBINFO_ENTITYOUTPUTS);
    resultSb.Append("</rsb:info>");
 
    string result = resultSb.ToString();
    return result;
  }

  /// <summary>
  /// The address comes from the crmurl input. JI errors are rethrown as they are, and every other
  /// exception becomes CoreException with CKN.K(e) as its text.
  /// </summary>
  public virtual void a(CvN itrans) {
    i(itrans);
    string url = itrans.CC("crmurl");
    HLL api = HLL.g(s, new HFc(this));
    try {
      api.oV(url + "/XRMServices/2011/Organization.svc", req);
    }
    catch (JI e) {
      throw e;
    }
    catch (Exception e) {
      throw HRQ.A("CoreException", CKN.K(e));
    }
  }

  /// <summary>
  /// Any object that is not an EntityQueryResult makes the cast throw InvalidCastException.
  /// displayname is written only when non-empty, so rows for entities without one lack that column.
  /// </summary>
  public void VV(object o) {
    EntityQueryResult r = (EntityQueryResult)o;
    D.WU("entityset", r.GetQuery());
    D.WU("schemaname", r.schemaName);
    D.WU("logicalname", r.logicalName);
    D.WU("primaryattribute", r.primaryAttrName);

    if (!RO.wX(r.displayname)) {
      D.WU("displayname", r.displayname);
    }
    
    D.CX();
  }

  internal bool enabled = false;

  public ListEntities() {

  }
  
  /// <summary>
  /// SOAP body for RetrieveAllEntities. EntityFilters is set to Entity, which asks for entity-level
  /// metadata without attributes, and RetrieveAsIfPublished is true so unpublished changes are
  /// included. The text starts at soap:Body but ends with the closing Envelope tag, so it is not a
  /// whole document by itself. All three classes here send it.
  /// </summary>
  protected internal static string req = @"
  <soap:Body>
    <Execute
    xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services""
    xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <request i:type=""a:RetrieveAllEntitiesRequest"" xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts"">
        <a:Parameters xmlns:b=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
          <a:KeyValuePairOfstringanyType>
            <b:key>EntityFilters</b:key>
            <b:value i:type=""c:EntityFilters"" xmlns:c=""http://schemas.microsoft.com/xrm/2011/Metadata"">Entity</b:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <b:key>RetrieveAsIfPublished</b:key>
            <b:value i:type=""c:boolean"" xmlns:c=""http://www.w3.org/2001/XMLSchema"">true</b:value>
          </a:KeyValuePairOfstringanyType>
        </a:Parameters>
        <a:RequestId i:nil=""true""/>
        <a:RequestName>RetrieveAllEntities</a:RequestName>
      </request>
    </Execute>
  </soap:Body>
</soap:Envelope>";
  
}

internal class ListTables : ListEntities, CJ {
  /// <summary>
  /// Sends the base request but uses HLL.i and catches only JI, which becomes ListTablesException;
  /// other exception types pass through unwrapped.
  /// </summary>
  public override void a(CvN itrans) {
    i(itrans);
    string url = itrans.CC("crmurl");
    HFD handler = new HFc(this);
    HLL api = HLL.i(s, handler);
    try {
      api.oV(url + "/XRMServices/2011/Organization.svc", ListEntities.req);
    }
    catch (JI e) {
      throw HRQ.A("ListTablesException", CKN.K(e));
    }
  }

  public ListTables() {
  }
}

internal class GetEntityInfo : ListEntities, CJ {
  /// <summary>
  /// Same body as ListTables.a, including the ListTablesException name, so both report failures in
  /// the same way.
  /// </summary>
  public override void a(CvN itrans) {
    i(itrans);
    string url = itrans.CC("crmurl");
    HLL api = HLL.i(s, new HFc(this));
    try {
      api.oV(url + "/XRMServices/2011/Organization.svc", ListEntities.req);
    }
    catch (JI e) {
      throw HRQ.A("ListTablesException", CKN.K(e));
    }
  }

  public GetEntityInfo() {
  }
}
}
