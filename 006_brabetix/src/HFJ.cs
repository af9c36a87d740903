/*
 * Builds an upsert batch for a range of indexed entities, posts it to the organization service
 * path under the configured server URL, and turns each returned HFe result into success or error
 * output. T returns the rsb:info text that lists the accepted inputs and outputs. a drives the
 * flow: it calls this.i, builds the request text from this.s through BuildRequests and
 * FormatRequest, creates the HFD through CreateHttp, passes it to CreateHandler, and calls oV on
 * the handler. CreateHandler and CreateHttp are virtual, so HFF and HFR can change how the handler
 * is made without touching request building.
 */
using System;

namespace brabetix
{
    class HFJ : HHO, CJ, HHC
    {
        /// <summary>
        /// The text is put together from fixed lines plus the HJC.n and HJC.R fragments and
        /// returned through the builder's ToString.
        /// </summary>
        public string T()
        {
            CDB builder = new CDB();
            builder.mI("<rsb:info                          desc='Adds given entities.'>");
            builder.mI(HJC.n);
            builder.mI(HJC.R);
            builder.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            builder.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
            builder.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
            builder.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
            builder.mI("<input name='entitycount'          desc='The number of entity to add' required='true' />");
            builder.mI("<input name='entitystartIndex'     desc='The start index of entity to add' required='true' />");
            // The empty line separates the input declarations from the output declarations.
            builder.mI("");
            builder.mI("<output name='success'             desc='Whether or not the entity was added.' />");
            builder.mI("<output name='id'                  desc='Id of the new entity.' />");
            builder.mI("</rsb:info>");
            string info = builder.ToString();
            return info;
        }

        /// <summary>
        /// This.i runs before the try block, so any exception it throws escapes unwrapped. Inside
        /// the try, a JI propagates as it is, and any other exception is wrapped by HRQ.A under the
        /// "CoreException" code, with text produced by CKN.K.
        /// </summary>
        public void a(CvN runtimeProperties)
        {
            this.i(runtimeProperties);
            try
            {
                // The request text is built from this.s, while the server URL on the next line is
                // read from runtimeProperties through CC.
                string text = this.BuildRequests(this.s);
                string serverURL = runtimeProperties.CC(HJO.A);
                // CreateHttp runs first because its HFD is the argument to CreateHandler.
                // Overrides such as HFF ignore that argument.
                HLL handler = this.CreateHandler(this.CreateHttp());
                // The fixed path is appended straight onto the server URL, so the URL is expected
                // to carry no trailing slash.
                handler.oV(serverURL + "/XRMServices/2011/Organization.svc", text);
            }
            catch (JI error)
            {
                throw error;
            }
            catch (Exception ex)
            {
                throw HRQ.A("CoreException", CKN.K(ex));
            }
        }

        /// <summary>
        /// The argument must be a CCU&lt;HFe&gt;, or the cast throws. A null argument passes the
        /// cast and then fails at results.t(). Each result writes success, plus errorcode and
        /// errormessage when result.T is false, and is followed by one this.D.CX call, so three
        /// results give three calls.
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
        /// This is the default handler factory, using HLL.g. HFF and HFR override it to use HLL.i.
        /// </summary>
        protected internal virtual HLL CreateHandler(HFD http)
        {
            HLL handler = HLL.g(this.s, http);
            return handler;
        }

        /// <summary>
        /// Returns the HFD that a passes to CreateHandler, built from this instance by HFD.t.
        /// </summary>
        protected internal virtual HFD CreateHttp()
        {
            HFD http = HFD.t(this);
            return http;
        }

        /// <summary>
        /// Visits indexes from the start index up to start + count - 1 and appends one
        /// FormatRequest string per index. For example, a count of 3 and a start of 2 visit 2, 3
        /// and 4. With a count of zero or less the loop never runs, and HHO.y receives the empty
        /// string.
        /// </summary>
        protected internal string BuildRequests(CIx runtimeProperties)
        {
            int count = RO.x(runtimeProperties.Cn("entitycount"), 0);
            int startIndex = RO.x(runtimeProperties.Cn("entityStartIndex"), 0);
            // The end value is computed once. In the default unchecked context, a very large start
            // plus count wraps to a negative number, and then no index is visited.
            int end = startIndex + count;
            string text = "";
            for (int i = startIndex; i < end; i++)
            {
                // Only the HJO.m value goes through HHO.h. The set name, value and key are passed
                // on unchanged.
                string encodedOut = HHO.h(runtimeProperties.WG(HJO.m, i));
                string entitySet = runtimeProperties.WG(HJO.I, i);
                string value = runtimeProperties.WG(HJO.g, i);
                string key = runtimeProperties.WG(HJO.Lg, i);
                text += this.FormatRequest(entitySet, encodedOut, value, key);
            }
            string result = HHO.y(text);
            return result;
        }

        /// <summary>
        /// The array order differs from the parameter order: the value comes before the HHO.h
        /// result, followed by the literal request and operation names and then the key. Where each
        /// one lands is decided by the HHO.U template.
        /// </summary>
        private string FormatRequest(string entitySet, string encodedOut, string encodedValue, string key)
        {
            string formatString = HHO.U;
            string text = RO.so(formatString, new string[]
            {
                entitySet,
                encodedValue,
                encodedOut,
                "UpsertRequest",
                "Upsert",
                key
            });
            return text;
        }
    }
}
