/*
 * Builds a SOAP Update body for one CRM entity and posts it to the organization service at
 * /XRMServices/2011/Organization.svc. The task runs in a fixed order: a calls i with the input
 * properties and builds the XML from the entityset, id and requestattributes values. It then
 * fetches authorization through HFD.g, gets a request object from the virtual GetRequest and sends
 * the body with op. VV turns a single HFe result into success, errorcode and errormessage outputs,
 * and T supplies the rsb:info help markup for these inputs. HLa and HLw override only GetRequest,
 * swapping HLL.g for HLL.i.
 */
using System;
using System.Data;

namespace brabetix
{
  /// <summary>
  /// Updates an entity in DynamicsCRM.
  /// </summary>
  internal class HLN : HHO, CJ, HHC
  {
    /// <summary>
    /// Gets help information for executing the task.
    /// </summary>
    /// <returns>Help information.</returns>
    public string T()
    {
      // The opening rsb:info tag is appended first and the closing tag last, so every input and
      // output line, including the HJC.n and HJC.R pieces, sits between them.
      CDB strBuilder = new CDB();
      strBuilder.mI("<rsb:info                    desc='Updates a given entity in MSCRM.'>");
      strBuilder.mI(HJC.n);
      strBuilder.mI(HJC.R);
      strBuilder.mI("<input name='entityset'      desc='The entity set to add to.' required='true' />");

      strBuilder.mI("<input name='id'             desc='Id or guid of the item that is being updated.' required='true' />");
      strBuilder.mI("<input name='requestattributes'             desc='Attribute of the item that is being updated.' required='true' />");
      strBuilder.mI("<input name='sslcert'             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
      strBuilder.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/>" +
                    "<input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");

      strBuilder.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");

      strBuilder.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' />" +
                    "<input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                    "<input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' />" +
                    "<input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' />" +
                    "<input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' />" +
                    "<input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
                    "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
                    "<input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");

      strBuilder.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />" +
                    "<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />" +
                    "<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />" +
                    "<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />" +
                    "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

      strBuilder.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
      strBuilder.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");

      strBuilder.mI("");
      strBuilder.mI("<output name='id'            desc='Id of the entity.' />");
      strBuilder.mI("</rsb:info>");
      return strBuilder.ToString();
    }

    /// <summary>
    /// Executes the provided task specific properties.
    /// </summary>
    /// <param name="b">Task Specific Properties</param>
    public void a(CvN b)
    {
      // i runs before the XML is built. This call, GetUpdateXml, GetAuthorization and GetRequest
      // all sit outside the try block, so exceptions from them reach the caller without being
      // wrapped as CoreException.
      i(b);
      String xml = GetUpdateXml(b);
      HFD header = GetAuthorization();
      HLL rq = GetRequest(header);
      try
      {
        // The base URL is read from D under HJO.A, not from b, and the fixed service path is
        // appended to it. For a base value X the target is X/XRMServices/2011/Organization.svc.
        String url = this.D.CC(HJO.A);
        rq.op(url + "/XRMServices/2011/Organization.svc", xml);
      }
      catch (JI ex)
      {
        // JI exceptions are caught first and passed up as they are, so the general handler below
        // does not wrap them.
        throw ex;
      }
      catch (Exception ex)
      {
        // Any other failure is converted through CKN.K and raised as a CoreException via HRQ.A.
        throw HRQ.A("CoreException", CKN.K(ex));
      }
    }

    /// <summary>
    /// Writes the result data.
    /// </summary>
    public void VV(Object b)
    {
      // The cast expects a single HFe; any other object type raises InvalidCastException here.
      HFe result = (HFe)b;
      // When T is set, only success=true is written. Otherwise the error code from i and the
      // message from x follow success=false. D.CX is called once either way, after the fields.
      if (result.T)
      {
        D.WU("success", "true");
      }
      else
      {
        D.WU("success", "false");
        D.WU("errorcode", result.i);
        D.WU("errormessage", result.x);
      }
      D.CX();
    }

    /// <summary>
    /// Gets the SOAP request xml.
    /// </summary>
    /// <returns>SOAP request xml string.</returns>
    protected internal string GetUpdateXml(CvN b)
    {
      // The three values come from b: the id under HJO.LL, the entity name under HJO.I and the
      // attribute markup under HJO.g.
      String entityid = b.CC(HJO.LL);
      String requestName = b.CC(HJO.I);
      String requestAttributes = b.CC(HJO.g);
      String xml = @"
  <soap:Body>
      <Update xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"">
         <entity xmlns:b=""http://schemas.microsoft.com/xrm/2011/Contracts"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
            <b:Attributes xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
{1}
            </b:Attributes>
            <b:EntityState i:nil=""true""/>
            <b:FormattedValues xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
            <b:Id>{2}</b:Id>
            <b:LogicalName>{0}</b:LogicalName>
            <b:RelatedEntities xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
         </entity>
      </Update>
   </soap:Body>
</soap:Envelope>";
      // The template has slots {0} in LogicalName, {1} inside b:Attributes and {2} in Id, and
      // requestName, requestAttributes and entityid are passed to RO.so in that order. Reordering
      // these arguments would put the id and the name in each other's elements.
      return RO.so(xml, requestName, requestAttributes, entityid);
    }

    /// <summary>
    /// Gets the authorization data for the request.
    /// </summary>
    /// <returns>The authorization data.</returns>
    protected internal HFD GetAuthorization()
    {
      // Authorization comes from HFD.g applied to this task. The method is not virtual, so
      // subclasses can change the request object but not this step.
      return HFD.g(this);
    }

    /// <summary>
    /// Gets the request object used to send the update.
    /// </summary>
    /// <returns>The request object.</returns>
    protected internal virtual HLL GetRequest(HFD b)
    {
      // HLa and HLw override this to call HLL.i with the same arguments; the rest of the update
      // path stays shared.
      return HLL.g(s, b);
    }
  }
}
