/*
 * Upserts a batch of CRM entities by joining one request fragment per entity and posting the
 * result to the organization service. a calls i with the inputs, gets a request object from the
 * virtual GetRequest and reads the base URL. It then builds the body from the field s with
 * GetRequestXml and sends it with oV. GetRequestXml walks a window of indexed entity inputs given
 * by entityStartIndex and entitycount. VV writes nothing, and HLt and HLx override only GetRequest
 * to use HLL.i.
 */
using System;

namespace brabetix
{
  /// <summary>
  /// Upserts entities in Microsoft Dynamics CRM.
  /// </summary>
  internal class HLm : HHO, CJ, HHC
  {
    /// <summary>
    /// Gets help information for executing the task.
    /// </summary>
    /// <returns>Help information.</returns>
    public string T()
    {
      // The help markup lists entityset and newid, then the connection, proxy, firewall and
      // logging settings, and finally success and id as outputs, all between the opening and
      // closing rsb:info tags.
      CDB strBuilder = new CDB();
      strBuilder.mI("<rsb:info                     desc='Upsert a given entity.'>");
      strBuilder.mI(HJC.n);
      strBuilder.mI(HJC.R);
      strBuilder.mI("<input name='entityset'       desc='The entity set to upsert ' required='true' />");
      strBuilder.mI("<input name='newid'           desc='The new key id of record.' />");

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
      strBuilder.mI("<output name='success'  desc='Whether or not the entity was upsert.' />");
      strBuilder.mI("<output name='id'       desc='Id of the new entity.' />");
      strBuilder.mI("</rsb:info>");
      return strBuilder.ToString();
    }

    /// <summary>
    /// Executes the provided task specific properties.
    /// </summary>
    /// <param name="b">Task Specific Properties</param>
    public void a(CvN b)
    {
      // i, GetRequest and the URL lookup sit outside the try block, so their exceptions reach the
      // caller unwrapped; only building and sending the XML are covered.
      i(b);
      HLL rq = GetRequest();
      // The base URL comes from b under HJO.A, while the entity values are read from the field s.
      String url = b.CC(HJO.A);
      try
      {
        // GetRequestXml receives the field s, not b, so the indexed entity values and the count
        // and start index are looked up on s.
        String xml = GetRequestXml(s);
        rq.oV(url + "/XRMServices/2011/Organization.svc", xml);
      }
      catch (JI ex)
      {
        // JI passes through unchanged; any other exception is wrapped as a CoreException by the
        // next handler.
        throw ex;
      }
      catch (Exception ex)
      {
        throw HRQ.A("CoreException", CKN.K(ex));
      }
    }

    /// <summary>
    /// Writes the result data; this task writes none.
    /// </summary>
    public void VV(Object b)
    {
    }

    /// <summary>
    /// Gets the authorization data for the request.
    /// </summary>
    /// <returns>The authorization data.</returns>
    protected internal virtual HFD GetAuthorization()
    {
      // HFD.t supplies authorization. Overriding this also changes the header GetRequest uses,
      // since GetRequest calls it.
      return HFD.t(this);
    }

    /// <summary>
    /// Gets the request object used to send the upsert.
    /// </summary>
    /// <returns>The request object.</returns>
    protected internal virtual HLL GetRequest()
    {
      // HLt and HLx override this to return HLL.i with the same arguments.
      return HLL.g(s, GetAuthorization());
    }

    /// <summary>
    /// Gets the business request xml for this service.
    /// </summary>
    /// <returns>The xml string of business request.</returns>
    protected internal virtual String GetRequestXml(CIx b)
    {
      // The count and the start index are each passed through RO.x with 0 as its second argument.
      String entityCount = b.Cn("entitycount");
      int index = RO.x(entityCount, 0);
      int indexStart = RO.x(b.Cn("entityStartIndex"), 0);
      // The loop runs from start up to start plus count. For example, start 2 and count 3 emits
      // entities 2 to 4, so the start index skips the leading entities.
      int indexEnd = indexStart + index;
      String xml = "";
      // Each index reads its own id, name, attributes and key with WG, and the id also goes
      // through HHO.h. Fragments are appended in index order. When the count is 0 the loop does
      // not run and HHO.y receives an empty string.
      for (int i = indexStart; i < indexEnd; i++)
      {
        String id = HHO.h(b.WG(HJO.m, i));
        String name = b.WG(HJO.I, i);
        String requestAttributes = b.WG(HJO.g, i);
        String key = b.WG(HJO.Lg, i);
        xml = xml + GetEntityRequestXml(name, id, requestAttributes, key);
      }
      return HHO.y(xml);
    }

    /// <summary>
    /// The parameters arrive as name, id, attributes and key. They reach RO.so as name, attributes,
    /// id, then the literals UpsertRequest and Upsert, then key, so changing this order changes
    /// which HHO.U slot each value fills.
    /// </summary>
    private string GetEntityRequestXml(String b, String c, String d, String e)
    {
      String xml = HHO.U;
      return RO.so(xml, b, d, c, "UpsertRequest", "Upsert", e);
    }
  }
}
