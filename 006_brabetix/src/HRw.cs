/*
 * Builds a batch of DeleteRequest elements for a range of indexed entity set and id pairs, posts
 * it to the organization service path, and writes one output row per returned HFe result. a calls
 * base.i, builds the text from runtimeProperties, creates the HFD, passes it to CreateHandler, and
 * sends the text with oV. Each element comes from the static DeleteRequestTemplate, filled per
 * index through RO.so. HRa and HRm derive from this class and override only CreateHandler.
 */
using System;

namespace brabetix
{
    class HRw : HHO, CJ, HHC
    {
        /// <summary>
        /// Puts HJC.R before HJC.n, the reverse of the other classes here. It declares the indexed
        /// entityset# and entityid# inputs alongside entitycount and entitystartIndex.
        /// </summary>
        public string T()
        {
            CDB builder = new CDB();
            builder.mI("<rsb:info                         desc='Update given entities.'>");
            builder.mI(HJC.R);
            builder.mI(HJC.n);
            builder.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            builder.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
            builder.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
            builder.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
            builder.mI("<input name='entityset#'          desc='The entity set to update, the attribute value must match to requestname,' required='true' />");
            builder.mI("<input name='entityid#'         desc='The entity id to update, the attribute value must match to requestname,' required='true' />");
            builder.mI("<input name='entitycount'        desc='The number of entity id to delete' required='true' />");
            builder.mI("<input name='entitystartIndex'   desc='The start index of entity to delete' required='true' />");
            builder.mI("");
            builder.mI("<output name='success'             desc='Whether or not the entity was updated.' />");
            builder.mI("<output name='id'                  desc='Id of the entity.' />");
            builder.mI("</rsb:info>");
            string info = builder.ToString();
            return info;
        }

        /// <summary>
        /// Unlike the other classes, a non-JI exception is wrapped with new JI("CoreException",
        /// ...) directly rather than through HRQ.A. base.i runs outside the try block, so its
        /// exceptions are not wrapped.
        /// </summary>
        public void a(CvN runtimeProperties)
        {
            base.i(runtimeProperties);
            try
            {
                string text = this.BuildRequests(runtimeProperties);
                // The HFD and the handler are created before the server URL is read. All three
                // steps are inside the try block, so their failures are wrapped the same way.
                HFD http = this.CreateHttp();
                HLL handler = this.CreateHandler(http);
                string serverURL = runtimeProperties.CC(HJO.A);
                handler.oV(serverURL + "/XRMServices/2011/Organization.svc", text);
            }
            catch (JI error)
            {
                throw error;
            }
            catch (Exception ex)
            {
                throw new JI("CoreException", CKN.K(ex));
            }
        }

        /// <summary>
        /// This is the default handler factory, using HLL.g. HRa and HRm override it with HLL.i.
        /// </summary>
        protected internal virtual HLL CreateHandler(HFD http)
        {
            HLL handler = HLL.g(this.s, http);
            return handler;
        }

        /// <summary>
        /// For each index, reads the HJO.I and HJO.m values with WT and passes the filled template
        /// to builder.mI, then runs the combined text through HHO.y. For example, a count of 2 and
        /// a start of 0 give two DeleteRequest elements, for indexes 0 and 1. A count of zero gives
        /// HHO.y the text of an empty builder.
        /// </summary>
        protected internal virtual string BuildRequests(CvN runtimeProperties)
        {
            int count = RO.x(runtimeProperties.CC("entitycount"), 0);
            int startIndex = RO.x(runtimeProperties.CC("entitystartindex"), 0);
            CDB builder = new CDB();
            for (int i = startIndex; i < startIndex + count; i++)
            {
                string entitySet = runtimeProperties.WT(HJO.I, i);
                string entityId = runtimeProperties.WT(HJO.m, i);
                // The entity set comes first and the id second, matching the template's {0} in
                // LogicalName and {1} in Id.
                builder.mI(RO.so(HRw.DeleteRequestTemplate, new string[]
                {
                    entitySet,
                    entityId
                }));
            }
            string result = HHO.y(builder.ToString());
            return result;
        }

        /// <summary>
        /// Builds the HFD with HFD.t, as HFJ and HFO do.
        /// </summary>
        protected internal virtual HFD CreateHttp()
        {
            HFD http = HFD.t(this);
            return http;
        }

        /// <summary>
        /// Expects a CCU&lt;HFe&gt;. Each result writes success, plus errorcode and errormessage
        /// when result.T is false, and is followed by one this.D.CX call.
        /// </summary>
        public void VV(object _)
        {
            CCU<HFe> results = (CCU<HFe>)_;
            for (int i = 0; i < results.t(); i++)
            {
                HFe result = results.oH(i);
                if (result.T)
                {
                    this.D.WU("success", "true");
                }
                else
                {
                    this.D.WU("success", "false");
                    this.D.WU("errorcode", result.i);
                    this.D.WU("errormessage", result.x);
                }
                this.D.CX();
            }
        }
        /// <summary>
        /// Holds one DeleteRequest element whose Target is an EntityReference, with {0} as the
        /// logical name and {1} as the id. It is static, so all instances share it. The a, b and i
        /// prefixes, and the c prefix on the outer element, are not declared within it, so it is
        /// only well-formed XML inside surrounding text that declares them.
        /// </summary>
        private static string DeleteRequestTemplate = "\n  <c:OrganizationRequest i:type=\"a:DeleteRequest\">\n    <a:Parameters>\n      <a:KeyValuePairOfstringanyType>\n        <b:key>Target</b:key>\n        <b:value i:type=\"a:EntityReference\">\n          <a:Id>{1}</a:Id>\n          <a:LogicalName>{0}</a:LogicalName>\n          <a:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n        </b:value>\n      </a:KeyValuePairOfstringanyType>\n    </a:Parameters>\n    <a:RequestId i:nil=\"true\" />\n    <a:RequestName>Delete</a:RequestName>\n  </c:OrganizationRequest>";
    }
}
