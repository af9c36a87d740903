/*
 * Builds a create batch for a range of indexed entities, posts it to the organization service
 * path, and turns the reply into output rows with explicit column layouts. BuildRequests fills the
 * HHO.w template once per index and rejects an empty entity set. a sends the text through the
 * handler from CreateHandler(CreateHttp()). VV differs from the HFe-based classes: it takes one
 * HFz reply. On success it emits one row per HFt entry, with the entry's fields as extra columns;
 * on failure it emits a single error row. HRB and HRN derive from this class and override only
 * CreateHandler.
 */
using System;

namespace brabetix
{
    class HRK : HHO, CJ, HHC
    {
        /// <summary>
        /// Returns the same rsb:info text as HFJ.T, built from fixed lines plus HJC.n and HJC.R.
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
            builder.mI("");
            builder.mI("<output name='success'             desc='Whether or not the entity was added.' />");
            builder.mI("<output name='id'                  desc='Id of the new entity.' />");
            builder.mI("</rsb:info>");
            string info = builder.ToString();
            return info;
        }

        /// <summary>
        /// Unlike HFO, both the request text and the server URL come from runtimeProperties. This.i
        /// still runs outside the try block, so its exceptions are not wrapped.
        /// </summary>
        public void a(CvN runtimeProperties)
        {
            this.i(runtimeProperties);
            try
            {
                string text = this.BuildRequests(runtimeProperties);
                string serverURL = runtimeProperties.CC(HJO.A);
                HLL handler = this.CreateHandler(this.CreateHttp());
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
        /// The argument must be an HFz, or the cast throws. response.t selects between the
        /// per-entry success rows and the single error row.
        /// </summary>
        public void VV(object _)
        {
            HFz response = (HFz)_;
            if (response.t)
            {
                // One CDR is created before the loop and handed to every success row. The fixed
                // names get indexes 0 and 1, and entry keys get indexes from 2 upward.
                CDR columns = new CDR();
                columns.h("success", 0);
                columns.h("requestindex", 1);
                for (int i = 0; i < response.G.t(); i++)
                {
                    CPx row = new CPx();
                    HFt entry = response.G.oH(i);
                    // The requestindex cell holds the ToString of the int returned by RO.x, with 0
                    // as the second argument, not entry.l itself.
                    int requestIndex = RO.x(entry.l, 0);
                    // Each success row begins with "true" and the request index, which match the
                    // two fixed columns.
                    row.Add("true");
                    row.Add(requestIndex.ToString());
                    // The column counter restarts at 2 for every entry. For example, an entry
                    // whose loop reads keys a and then b gives a index 2 and b index 3.
                    int column = 2;
                    CDC keys = entry.I.r();
                    while (keys.mD())
                    {
                        string key = (string)keys.mU();
                        columns.h(key, column);
                        // The row value and the column index advance together, so the first key
                        // read fills row position 2, the next fills position 3, and so on.
                        row.Add(entry.I.A(key));
                        column++;
                    }
                    // Each entry gets its own this.D.CW result, which receives the columns and
                    // row, followed by one this.D.CX call. An empty response.G therefore makes no
                    // CW or CX calls on success.
                    CIx output = this.D.CW();
                    output.mT(true);
                    output.mU(columns);
                    output.mD(row);
                    this.D.CX();
                }
                // Returning here keeps the error row below from also being written for a
                // successful reply.
                return;
            }
            // The failure path writes exactly one row of four columns: "false", then response.b,
            // response.V and response.s in positions 1 to 3.
            CDR errorColumns = new CDR();
            errorColumns.h("success", 0);
            errorColumns.h("errorcode", 1);
            errorColumns.h("errormessage", 2);
            errorColumns.h("requestindex", 3);
            CPx errorRow = new CPx();
            errorRow.Add("false");
            errorRow.Add(response.b);
            errorRow.Add(response.V);
            errorRow.Add(response.s);
            CIx errorOutput = this.D.CW();
            errorOutput.mT(true);
            errorOutput.mU(errorColumns);
            errorOutput.mD(errorRow);
            this.D.CX();
        }

        /// <summary>
        /// This is the default handler factory, using HLL.g. HRB and HRN override it with HLL.i.
        /// </summary>
        protected internal virtual HLL CreateHandler(HFD http)
        {
            HLL handler = HLL.g(this.s, http);
            return handler;
        }

        /// <summary>
        /// Here the HFD comes from HFD.Q, not from HFD.t as in HFJ and HFO.
        /// </summary>
        protected internal virtual HFD CreateHttp()
        {
            HFD http = HFD.Q(this);
            return http;
        }

        /// <summary>
        /// For each index from entitystartindex to entitystartindex + entitycount - 1, reads three
        /// indexed values with WT and appends one filled HHO.w template, then passes the
        /// concatenated text through HHO.y. The first index whose entity set makes RO.wX true
        /// throws a "CoreException" through HRQ.A, so no partial text is returned.
        /// </summary>
        protected internal string BuildRequests(CvN runtimeProperties)
        {
            int count = RO.x(runtimeProperties.CC("entitycount"), 0);
            int startIndex = RO.x(runtimeProperties.CC("entitystartindex"), 0);
            string text = "";
            for (int i = startIndex; i < startIndex + count; i++)
            {
                string value = runtimeProperties.WT(HJO.c, i);
                string entitySet = runtimeProperties.WT(HJO.I, i);
                string content = runtimeProperties.WT(HJO.g, i);
                if (RO.wX(entitySet))
                {
                    throw HRQ.A("CoreException", "The EntitySet attribute is null or empty");
                }
                // The array order is entity set, content, the HHO.h of the HJO.c value, then the
                // literal request and operation names. Unlike HFJ, no key is passed.
                text = text + RO.so(HHO.w, new string[]
                {
                    entitySet,
                    content,
                    HHO.h(value),
                    "CreateRequest",
                    "Create"
                });
            }
            string result = HHO.y(text);
            return result;
        }
    }
}
