/*
 * Logs in through a security token service and returns four resulting values as outputs. a calls y
 * and writes H, Q, v and r of the Wv result under HJO.Lc, HJO.LI, HJO.LQ and HJO.Lm, wrapping any
 * failure in a login error. y checks its inputs and has HHP.I fetch an XML response for the
 * Discovery.svc address. It turns that response into a token with HLL.F, passes the token to
 * HHP.N, and then reads three values from the HHP object.
 */
namespace brabetix {
    using System;

    internal class HRy : CJ {

        /// <summary>
        /// Builds the schema from HHs pieces and fixed input fragments, in the order they are
        /// appended.
        /// </summary>
        public string T() {
            CDB strJson = new CDB();
            strJson.mI("<rsb:info>");
            strJson.mI(HHs.c);
            strJson.mI(HHs.o);
            strJson.mI(HHs.l);
            strJson.mI(HHs.J);
            strJson.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
            strJson
                .mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>")
                .mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>")
                .mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>")
                .mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            strJson.mI(HHs.q);
            strJson.mI(HHs.W);
            strJson.mI(HHs.g);
            strJson.mI("</rsb:info>");
            string schema = strJson.ToString();
            return schema;
        }

        public void a(CvN env) {
            try {
                Wv accessObj = this.y(env);
                env.WU(HJO.Lc, accessObj.H);
                env.WU(HJO.LI, accessObj.Q);
                env.WU(HJO.LQ, accessObj.v);
                env.WU(HJO.Lm, accessObj.r);
                env.CX();
            } catch (Exception ce) {
                throw HRQ.A("CoreException", "Failed to login CRM Server: {0}", new Object[] { RO.fM(ce) });
            }
        }

        private Wv y(CvN env) {
            string crmurl = env.CC(HJO.A);
            if (RO.wX(crmurl)) {
                throw HRQ.A("CoreException", "The URL attribute is null or empty.",  new Object[] { });
            }
            string user = env.CC(HJO.x);
            if (RO.wX(user)) {
                throw HRQ.A("CoreException", "The user attribute is null or empty", new Object[] { });
            }
            string password = env.CC(HJO.s);
            if (RO.wX(password)) {
                throw HRQ.A("CoreException", "The password attribute is null or empty", new Object[] { });
            }
            // The variable named stsEndpoint reads HJO.J, the same input later read as urnAddress.
            // This check and the one below together require HJO.J and HJO.p to be non-empty, and
            // both failures share one message.
            string stsEndpoint = env.CC(HJO.J);
            if (RO.wX(stsEndpoint)) {
                throw HRQ.A("CoreException", "The urnAddress or stsEndpoint could not be obtained.", new Object[] { });
            }

            Wv accessObj = new Wv();
            // H is set only here, from HLv.b()[1], and y never changes it, so HJO.Lc always
            // carries this value.
            accessObj.H = HLv.b()[1];
            string urnAddress = env.CC(HJO.J);
            string stsEndpoint1 = env.CC(HJO.p);
            if (RO.wX(urnAddress) || RO.wX(stsEndpoint1)) {
                throw HRQ.A("CoreException", "The urnAddress or stsEndpoint could not be obtained.", new Object[] { });
            }
            HHP accessAuthority = new HHP();
            // The address is the crmurl input with /XRMServices/2011/Discovery.svc appended. The
            // user, password, urn address, endpoint and a final true go to HHP.I as given.
            string xmlResponse = accessAuthority.I(user, password, crmurl + "/XRMServices/2011/Discovery.svc", urnAddress, stsEndpoint1, true);

            // HLL.F receives env.Cj(), the urn address, the XML response, the HJO.Lt input and the
            // HJO.LY input as an int defaulting to 0, with null in the other three slots.
            string accessToken = HLL.F(env.Cj(), null, urnAddress, xmlResponse, null, null, env.CC(HJO.Lt), RO.x(env.CC(HJO.LY), 0));
            accessAuthority.N(accessToken, stsEndpoint1, false);

            // bnr, V and l are read only after HHP.N has been given the token, and this order must
            // be kept.
            accessObj.Q = accessAuthority.bnr;
            accessObj.r = accessAuthority.V;
            accessObj.v = accessAuthority.l;

            return accessObj;
        }

        internal sealed class Wv {
            public string Q;
            public string H;
            public string v;
            public string r;
        }
    }
}
