/*
 * Fills a SOAP operation input g from the connection found under "connection" in a. It copies
 * credentials, the login URL, session, SSO, OAuth, mode and bulk settings. The login URL follows a
 * fixed precedence: an explicit loginurl first, else the sandbox or default host, with the path
 * version replaced when apiversion is set. A session status is worked out from the stored session
 * and timeout and passed to t, which may log in and store fresh session values on the connection.
 * Those values are read only after t returns, so that order must be kept.
 */
using System;

namespace rfo170L
{
    internal class Joe
    {
        public static void M(cQo a, cSp g)
        {
            vw h = (vw)a.Wa("connection");

            g.TH("SSLEnabledProtocols", "0xFC0");

            //call options
            g.TH("iterator@key", a.WY("iterator@key"));

            //Set the username and password on the soap input.
            if (!po.eX(h.GetConnectionProperty("user")))
                g.TH("user", h.GetConnectionProperty("user"));

            if (!po.eX(h.GetConnectionProperty("password")))
                g.TH("password", h.GetConnectionProperty("password"));

            // securitytoken takes precedence, and accesstoken is consulted only when securitytoken
            // is empty. Either one is sent under the same accesstoken key.
            if (!po.eX(h.GetConnectionProperty("securitytoken")))
                g.TH("accesstoken", h.GetConnectionProperty("securitytoken"));

            else if (!po.eX(h.GetConnectionProperty("accesstoken")))
                g.TH("accesstoken", h.GetConnectionProperty("accesstoken"));

            if (!po.eX(h.GetConnectionProperty("allornone")))
                g.TH("allornone", h.GetConnectionProperty("allornone"));

            //set the login url.
            String locLoginUrl = "https://login.salesforce.com/services/Soap/c/33.0";

            // An explicit loginurl overrides usesandbox and apiversion, which are read only when
            // loginurl is empty.
            if (!po.eX(h.GetConnectionProperty("loginurl")))
            {
                locLoginUrl = h.GetConnectionProperty("loginurl");
            }
            else
            {
                if (!po.eX(h.GetConnectionProperty("usesandbox")) && po.em(h.GetConnectionProperty("usesandbox"), false))
                    locLoginUrl = "https://test.salesforce.com/services/Soap/c/33.0";

                // The apiversion text is appended to the base path exactly as given, so it becomes
                // the last path segment of the URL.
                if (!po.eX(h.GetConnectionProperty("apiversion")))
                {
                    String locApiVer = h.GetConnectionProperty("apiversion");
                    String locLoginUrlBase = "https://login.salesforce.com/services/Soap/c/";

                    if (!po.eX(h.GetConnectionProperty("usesandbox")) && po.em(h.GetConnectionProperty("usesandbox"), false))
                        locLoginUrlBase = "https://test.salesforce.com/services/Soap/c/";
                    locLoginUrl = locLoginUrlBase + locApiVer;
                }

            }
            g.TH("loginurl", locLoginUrl);

            
            QQ.P(g, h);

            // This order is very important. We need to check the session state ONLY when needed.
	        // For instance there is no need to check the session BEFORE we authenticate, or there
	        // is no need to check the session if session ID was provided by the client
            int locSessionStatus = -1;
            if (!po.eX(h.GetConnectionProperty("_sfsession")) && !po.eX(h.GetConnectionProperty("_sfserver")))  // check to make sure that previous login credentials are still valid. It is possible that the session has expired if provided by the user.
                locSessionStatus = 1;

            if (!po.eX(h.GetConnectionProperty("_sessiontimeout"))) {
                DateTime locCurrentDateTime = new DateTime();
                String locSessionTimeoutDateTime = h.GetConnectionProperty("_sessiontimeout");
                // The stored timeout is parsed as a tick count, so a non-numeric value makes
                // Int64.Parse throw here.
                DateTime locSessionTimeout = new DateTime(Int64.Parse(locSessionTimeoutDateTime));

                locCurrentDateTime = System.DateTime.Now;

                // CompareTo is positive while the timeout is still ahead and zero or negative once
                // it has passed. t logs in for any status below 1.
                locSessionStatus = locSessionTimeout.CompareTo(locCurrentDateTime);

            }


            if (!po.eX(h.GetConnectionProperty("ssoproperties")))
            {
                try
                {
                    // Each parsed key is copied with all whitespace removed, so a key "Login Hint"
                    // becomes "LoginHint". Values are kept as given.
                    crt locSSODataProps = QQ.P(h.GetConnectionProperty("ssoproperties"));
                    crQ locSSOPropsEnum = locSSODataProps.t();
                    while (locSSOPropsEnum.FF())
                    {
                        String locObjKey = (String)locSSOPropsEnum.FW();
                        String locOutputKey = po.I(locObjKey, "\\s+", "");
                        g.TH(locOutputKey, (String)locSSODataProps.t(locObjKey));
                    }
                }
                catch (System.Exception)
                {
                    //didn't pass in xml, ignore.
                }

            }

            if (!po.eX(h.GetConnectionProperty("ssologinurl")))
                g.TH("ssologinurl", h.GetConnectionProperty("ssologinurl"));

            if (!po.eX(h.GetConnectionProperty("ssotokenurl")))
                g.TH("ssotokenurl", h.GetConnectionProperty("ssotokenurl"));

            // t runs before the session values are copied below, so a fresh login's _sfsession,
            // _sfserver and _sfmetadataserver reach g in this same call.
            Joe.t(locSessionStatus, h, a, g);
            

            if (!po.eX(h.GetConnectionProperty("_sfmetadataserver")))
                g.TH("metadataserverurl", h.GetConnectionProperty("_sfmetadataserver"));
            if (!po.eX(h.GetConnectionProperty("_sfsession")))
                g.TH("sessionid", h.GetConnectionProperty("_sfsession"));
            if (!po.eX(h.GetConnectionProperty("_sfserver")))
                g.TH("serverurl", h.GetConnectionProperty("_sfserver"));

            // OAuth values are set after the stored session values, so oauthaccesstoken and
            // oauthserverurl overwrite sessionid and serverurl when present.
            if (!po.eX(h.GetConnectionProperty("oauthaccesstoken")))
            {
              g.TH("sessionid", h.GetConnectionProperty("oauthaccesstoken"));
            }
            if (!po.eX(h.GetConnectionProperty("oauthserverurl")))
            {
              g.TH("serverurl", h.GetConnectionProperty("oauthserverurl"));
            }
            else if (!po.eX(h.GetConnectionProperty("_persist_oauthserverurl")))
            {
              g.TH("_persist_oauthserverurl", h.GetConnectionProperty("_persist_oauthserverurl"));

            }
            if (!po.eX(h.GetConnectionProperty("oauthrefreshtoken")))
            {
              g.TH("refresh_token", h.GetConnectionProperty("oauthrefreshtoken"));
            }
            if (!po.eX(h.GetConnectionProperty("_persist_oauthexpiresin")))
            {
              g.TH("_persist_oauthexpiresin", h.GetConnectionProperty("_persist_oauthexpiresin"));
            }


            if (!po.eX(h.GetConnectionProperty("oauthclientid")))
            {
              g.TH("consumer_key", h.GetConnectionProperty("oauthclientid"));
              g.TH("oauth_client_id", h.GetConnectionProperty("oauthclientid"));
            }
            if (!po.eX(h.GetConnectionProperty("oauthclientsecret")))
            {
              g.TH("consumer_secret", h.GetConnectionProperty("oauthclientsecret"));
              g.TH("oauth_client_secret", h.GetConnectionProperty("oauthclientsecret"));
            }
            if (!po.eX(h.GetConnectionProperty("callbackurl")))
            {
              g.TH("callbackurl", h.GetConnectionProperty("callbackurl"));
            }

            if (!po.eX(h.GetConnectionProperty("_userconnection")))
                g.TH("_userconnection", h.GetConnectionProperty("_userconnection"));
            
            // check for mode
            if (!po.eX(h.GetConnectionProperty("ArchiveMode")))
                g.TH("ArchiveMode", h.GetConnectionProperty("ArchiveMode"));

            // A CacheOptions value containing skipdeleted, matched case-insensitively, forces
            // ArchiveMode to true over any ArchiveMode value copied just above.
            if (!po.eX(h.GetConnectionProperty("CacheOptions")) && h.GetConnectionProperty("CacheOptions").ToLower().Contains("skipdeleted"))
                g.TH("ArchiveMode", "true");

            //bulk client timeout settings
            if (!po.eX(h.GetConnectionProperty("BulkPollingInterval")))
                g.TH("BulkPollingInterval", h.GetConnectionProperty("BulkPollingInterval"));
            if (!po.eX(h.GetConnectionProperty("BulkQueryTimeout")))
                g.TH("BulkQueryTimeout", h.GetConnectionProperty("BulkQueryTimeout"));
        }

        //Setup the session in order to continue to run. This involves two checks: 1) that sessions are enabled and 2)
        //if sessions are enabled, that the session expiration has not yet passed
        public static bool t(int locCurrentSessionStatus, EvdeFen.Sql.IDataConnection pConnection, cQo pInput, cSp pSoapOperation)
        {

            vw locConnection = (vw)pConnection;
            // The default of 10 is used unless sessiontimeout is non-empty and passes po.eT. The
            // value is handed to the login call.
            int locSessionTimeout = 10;

            if (!po.eX(locConnection.GetConnectionProperty("sessiontimeout")) && po.eT(locConnection.GetConnectionProperty("sessiontimeout")))
            {
                locSessionTimeout = po.ew(locConnection.GetConnectionProperty("sessiontimeout"));
            }


            Boolean needToLogin = false;
            //if the first thing we see is that our session is invalid, we need to explicitly ask for a login
            if (locCurrentSessionStatus < 1 && !po.eX(locConnection.GetConnectionProperty("user")) && !po.eX(locConnection.GetConnectionProperty("initiateOAuth")))
            {

                JcJ locLoginResults = new JcJ();
                locLoginResults.o(pInput, pSoapOperation, locSessionTimeout);

                // The results are stored on the connection, so later calls find a session and
                // timeout and skip the login while the timeout is still ahead.
                locConnection.SetConnectionProperty("_sfsession", locLoginResults.i);
                locConnection.SetConnectionProperty("_sfserver", locLoginResults.d);
                locConnection.SetConnectionProperty("_sessiontimeout", locLoginResults.l);
                locConnection.SetConnectionProperty("_sfmetadataserver", locLoginResults.u);
                needToLogin = true;
            }

            // The return value only reports whether a login ran. M ignores it and reads the
            // results back from the connection.
            return needToLogin;
        }
    }
}
