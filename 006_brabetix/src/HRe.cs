/*
 * Logs in to the CRM server and returns the security data and its expiry as outputs. a calls x and
 * writes the WB result as expiredtime and securitydata, turning any failure into a "Failed to
 * login CRM Server" error. x checks the required inputs and configures a CU client with the user,
 * the password and authscheme none. It then obtains the security string, optionally records and
 * logs it, and takes the expiry from the string's fourth ;-separated field. A finally block calls
 * client.M() when client.x() is false, whether or not the login succeeds.
 */
namespace brabetix {
    using System;

    internal class HRe : CJ {

        /// <summary>
        /// Builds the schema from fixed input fragments and shared HJC pieces, in the order they
        /// are appended.
        /// </summary>
        public string T() {
            CDB strJson = new CDB();
            strJson.mI("<rsb:info>");
            strJson.mI(HJC.R);
            strJson.mI(HJC.b);
            strJson.mI(HJC.E);
            strJson.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
            strJson
                .mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>")
                .mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />")
                .mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>")
                .mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            strJson.mI(HJC.L);
            strJson.mI(HJC.S);
            strJson.mI("</rsb:info>");
            string schema = strJson.ToString();
            return schema;

        }

        public void a(CvN env) {
            try {
                WB accessObj = x(env);
                env.WU("expiredtime", accessObj.C);
                env.WU("securitydata", accessObj.k);
                env.CX();
            } catch (Exception ce) {
                throw HRQ.A("CoreException", "Failed to login CRM Server: {0}", new Object[] { RO.fM(ce) });
            }
        }

        private WB x(CvN env) {
            // crmurl, user and password are required. A null or empty value stops the login before
            // any client is created.
            string crmurl = env.CC("crmurl");
            if (RO.wX(crmurl)) {
                throw HRQ.A("CoreException", "The URL attribute is null or empty.",  new Object[] { });
            }
            string user = env.CC("user");
            if (RO.wX(user)) {
                throw HRQ.A("CoreException", "The user attribute is null or empty", new Object[] { });
            }
            string password = env.CC("password");
            if (RO.wX(password)) {
                throw HRQ.A("CoreException", "The password attribute is null or empty", new Object[] { });
            }
            WB accessObj = new WB();
            // Initial expiry from HLv.b()[1]. x returns only after replacing it with the fourth
            // ;-separated field below, so this value is never the one returned.
            accessObj.C = HLv.b()[1];
            string logfile = env.CC("logfile");
            // Verbosity defaults to 0 through RO.x, so the detailed log line below is skipped
            // unless the input gives 3 or more.
            int verbos = RO.x(env.CC("verbosity"), 0);
            string connectionid = env.CC("connectionid");
            CIx clientSettings = env.CS();
            // The settings start from env.CS() and are adjusted by RO.r from env.Cj(). They then
            // get the user and password passed through RO.wg and authscheme set to none, and the
            // CU client is made from them.
            RO.r(env.Cj(), clientSettings, false);
            clientSettings.Wl("user", RO.wg(user));
            clientSettings.Wl("password", RO.wg(password));

            clientSettings.Wl("authscheme", "none");
            CU client = new CU(clientSettings, connectionid);
            try {
                if (!RO.wX(env.CC(""))) {
                    // This branch posts SOAP to Organization.svc and passes every indexed
                    // internalconfig value to client.J in index order. It then takes the security
                    // data from client.J("SpnegoSecurityData").
                    client.w("application/soap+xml");
                    client.e(crmurl + "/XRMServices/2011/Organization.svc");


                    for (int i = 0; i < env.CX("internalconfig"); i++) {
                        client.J(env.WT("internalconfig",i));
                    }

                    accessObj.k = client.J("SpnegoSecurityData");

                } else {
                    // The other branch calls client.e() without an address and takes the security
                    // data from client.c().
                    client.e();
                    accessObj.k = client.c();
                }

                // When RecordToFile is set, RO.L gets the security data and that path before the
                // format check. Data that fails the check below is therefore still passed on.
                string recorefile = env.CC("RecordToFile");
                if (!RO.wX(recorefile)) {
                    RO.L(accessObj.k, recorefile);
                }

                // Only the length of the security data is logged, or 0 when it is null. This
                // happens only when verbosity is at least 3 and a log file is given.
                if (verbos >= 3 && logfile != null) {
                    Ha logger = Ha.K(logfile);
                    logger.A(3, "[Connection: " + connectionid + "] SPNEGO DATA: [" + (accessObj.k == null ? 0 : accessObj.k.Length) + " characters received]");
                }

                // The security data must split on ; into exactly five parts, and the fourth part
                // (index 3) becomes the expiry. For "a;b;c;d;e" the expiry is "d", while four or
                // six parts throw.
                string[] nodeMatch = RO.sN(accessObj.k, ";");
                if (nodeMatch.Length != 5) {
                    throw HRQ.A("CoreException", "Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.", new Object[] { });
                } else {
                    accessObj.C = nodeMatch[3];
                }
            } finally {
                // Runs whether the login succeeds or throws.
                if (!client.x()) {
                    client.M();
                }
            }
            return accessObj;
        }


        /// <summary>
        /// Result of x: k holds the security data string and C the expiry text.
        /// </summary>
        internal sealed class WB {
            public string k;
            public string C;
        }
    }
}
