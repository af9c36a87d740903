/*
 * Sends a Delete request for one entity to the Organization.svc endpoint and records the outcome.
 * a prepares the item, builds the SOAP body from the entity set and id, then posts it through a
 * client from the virtual CreateClient and CreateHandler factories, which subclasses replace. VV
 * writes success or error keys from an HFe response. T supplies the rsb:info text that lists the
 * accepted inputs and outputs.
 */
using System;

namespace brabetix
{
    internal class HJF : HHO, CJ, HHC
    {
        /// <summary>
        /// Returns fixed text built from pieces passed in order to CDB.mI, with the shared HJC.R
        /// and HJC.n blocks placed ahead of the connection inputs; nothing in it depends on
        /// instance state.
        /// </summary>
        public String T()
        {
            CDB builder = new CDB();
            builder.mI("<rsb:info             desc='Deletes a given entity.'>");
            builder.mI(HJC.R);
            builder.mI(HJC.n);
            builder.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            builder.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
            builder.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
            builder.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
            builder.mI("<input name='id'      desc='Id of the item that is being deleted.' required='true' />");
            builder.mI("<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />");
            builder.mI("");
            builder.mI("<output name='success'  desc='Whether or not the entity was deleted.' />");
            builder.mI("<output name='id'       desc='Id of the deleted entity.' />");
            builder.mI("</rsb:info>");
            String description = builder.ToString();
            return description;
        }

        /// <summary>
        /// i(item) runs first. BuildRequestBody is called outside the try, so its empty Id or
        /// EntitySet errors reach the caller as thrown rather than being rewrapped.
        /// </summary>
        public void a(CvN item)
        {
            i(item);
            String str = BuildRequestBody();
            try
            {
                // The handler is created first and handed to CreateClient, so an override of
                // either factory changes the client used here.
                HLL client = CreateClient(CreateHandler());
                client.oF(s.Cn(HJO.A) + "/XRMServices/2011/Organization.svc", str);
            }
            catch (JI ex)
            {
                // JI exceptions are rethrown without going through HRQ.A; any other exception
                // falls to the next clause and is replaced by the HRQ.A result built from
                // "CoreException" and CKN.K(ex).
                throw ex;
            }
            catch (Exception ex)
            {
                throw HRQ.A("CoreException", CKN.K(ex), new object[0]);
            }
        }

        public void VV(Object result)
        {
            // The result must be an HFe, or the cast throws InvalidCastException. response.T
            // selects success; on failure the error code and message come from response.i and
            // response.x.
            HFe response = (HFe)result;
            if (response.T)
            {
              this.D.WU("success", "true");
            }
            else
            {
              this.D.WU("success", "false");
              this.D.WU("errorcode", response.i);
              this.D.WU("errormessage", response.x);
              }
            // CX is called after the keys on both paths.
            this.D.CX();
      }

        /// <summary>
        /// Virtual so subclasses can pick a different HLL factory; here it is HLL.g with this
        /// object's s and the given handler.
        /// </summary>
        protected internal virtual HLL CreateClient(HFD handler )
        {
            HLL client = HLL.g(s, handler);
            return client;
        }
 
        /// <summary>
        /// The handler comes from HFD.J with this object and can be overridden separately from
        /// CreateClient.
        /// </summary>
        protected internal virtual HFD CreateHandler()
        {
            HFD handler = HFD.J(this);
            return handler;
        }

        /// <summary>
        /// Reads Id and EntitySet through s.Cn, stores them in the id and entitySet fields as a
        /// side effect, and rejects either one that RO.wX flags, with a message calling it null or
        /// empty. Id is checked first, so when both fail only the Id error appears.
        /// </summary>
        protected internal virtual String BuildRequestBody()
        {
            id = s.Cn(HJO.LL);
            if (RO.wX(id))
            {
                throw HRQ.A("CoreException", "The Id attribute is null or empty", new object[0]);
            }
            entitySet = s.Cn(HJO.I);
            if (RO.wX(entitySet))
            {
                throw HRQ.A("CoreException", "The EntitySet attribute is null or empty", new object[0]);
            }
            String str = DeleteRequest;
            // Index 0 pairs with the {0} entityName slot and index 1 with the {1} id slot of
            // DeleteRequest; swapping them would put the id where the entity name belongs.
            String[] stringList = new String[2];
            stringList[0] = entitySet;
            stringList[1] = id;
            String str2 = RO.so(str, stringList);
            return str2;
        }

        /// <summary>
        /// Hold the values last read by BuildRequestBody and keep their empty initial value until
        /// it runs.
        /// </summary>
        protected internal String id = "";
        protected internal String entitySet = "";
        /// <summary>
        /// Starts at soap:Body and ends with the closing soap:Envelope tag, so it is only the tail
        /// of an envelope; {0} takes the entity name and {1} the id.
        /// </summary>
        private static String DeleteRequest = "\n  <soap:Body>\n      <Delete xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n        <entityName>{0}</entityName>\n        <id>{1}</id>\n      </Delete>\n   </soap:Body>\n</soap:Envelope>";
    }
}
