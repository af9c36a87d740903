/*
 * Runs a paged RetrieveMultiple query against the CRM Organization service and turns the returned
 * items into output rows. a() reads the row-counter and limit options into fields and builds the
 * SOAP body through K(). K() uses either caller-supplied fetch XML with paging attributes
 * injected, or a QueryExpression assembled by M() and its helpers. a() then sends the body through
 * the client from Vq(). VV() runs once per item and keeps each item in D, so every row it writes
 * comes from the item received before the current one. HJB and HJN differ only in building the
 * client with HLL.i.
 */
using System;
using System.Data.CData.DynamicsCRM;

namespace brabetix {
    /// <summary>
    /// Paging state (pageNumber, pagingCookie) and row-window state (G, d, o) live in fields, so
    /// one instance carries them across the VV calls of a single run.
    /// </summary>
    internal class HJK : HHO, CJ, HHC {
        public string T() {
            CDB info = new CDB();
            info.mI("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
            info.mI(HJC.n);
            info.mI(HJC.R);
            info.mI("<input name='entityset'        desc='The entity set to search.' />");
            info.mI("<input name='fetchxml'         desc='The fetch xml set to search.' />");
            info.mI("<input name='querypassthrough'        desc='The fetch xml set to search.' />");
            info.mI("<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
            info.mI("<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
            info.mI("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
            info.mI("<input name='pagecount'        desc='The page number of results currently being read.' />");
            info.mI("<input name='resultsreturned'  desc='Number of results already returned.' />");
            info.mI("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
            info.mI("<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />");
            info.mI("<input name='top'              desc='Determines the maximum number of records to return.' />");
            info.mI("<input name='cache:*'          desc='The metedata of each columns.' />");
            info.mI("<input name='rows@next'  />");
            info.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            info.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
            info.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
            info.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
            info.mI("");
            info.mI("<output name='*'             desc='Output varies depending on the type of entity.' />");
            info.mI("</rsb:info>");
            string str = info.ToString();
            return str;
        }
        public void a(CvN cvn) {
            base.i(cvn);
            bool b;
            // G is the running row index, starting from HJO.Ls (default 0). d and o come from
            // HJO.LJ and HJO.Lp and default to -1, which disables the row window. bot, read from
            // HJO.L, defaults to true when that input is given.
            b = RO.wX(cvn.CC(HJO.Ls));
            if (!b) {
                G = RO.x(cvn.CC(HJO.Ls), 0);
            }
            b = RO.wX(cvn.CC(HJO.LJ));
            if (!b) {
                d = RO.x(cvn.CC(HJO.LJ), -1);
            }
            b = RO.wX(cvn.CC(HJO.Lp));
            if (!b) {
                o = RO.x(cvn.CC(HJO.Lp), -1);
            }
            b = RO.wX(cvn.CC(HJO.L));
            if (!b) {
                bot = RO.K(cvn.CC(HJO.L), true);
            }
            // bou is an optional prefix applied to column names in VV.
            bou = cvn.CC("OutputKeyPrefix");
            bos = RO.K(cvn.CC(""), false);
            // D is cleared so the first VV call of each run only stores its item and writes
            // nothing.
            this.D = null;
            columnIndexes = new CDR();
            // The endpoint is the organization URL with the fixed Organization.svc path appended.
            string str = cvn.CC(HJO.A);
            string text = this.K(cvn);
            HFD requestInfo = this.v();
            HLL client = this.Vq(requestInfo);
            try {
                client.oq(str + "/XRMServices/2011/Organization.svc", text);
            } catch (JI e) {
                throw e;
            } catch (Exception e) {
                throw HRQ.A("CoreException", CKN.K(e), new object[0]);
            }
        }
        public void VV(Object item) {
            HJQ result = (HJQ)item;
            bool l;
            // The first item is only held. Each later call writes a row built from the held item's
            // columns and then holds the new one.
            l = this.D == null;
            if (l) {
                this.D = result;
            } else {
                columnIndexes.Clear();
                CPx values = new CPx();
                CDC keys = this.D.G.r();
                while (keys.mD()) {
                    string column = (string)keys.mU();
                    HJQ.Jz field = (HJQ.Jz)this.D.G.A(column);
                    // When bot is set and the field's type matches "optionsetvalue" via RO.sQ, the
                    // value comes from the held item's B map for that column instead of field.W.
                    l = bot && RO.sQ(field.c, "optionsetvalue");
                    string sas;
                    if (l) {
                        sas = (string)this.D.B.A(column);
                    } else {
                        sas = field.W;
                    }
                    // The prefix applies only when bou is non-empty and field.L is empty. For
                    // example, bou "Acct" and column "name" produce "acct.name".
                    l = RO.wX(bou) || !RO.wX(field.L);
                    if (!l) {
                        column = RO.so("{0}.{1}", bou.ToLower(), column);
                    }
                    // Names and values are added in the same loop step, so each column's recorded
                    // position matches its place in values.
                    columnIndexes.h(column, columnIndexes.Q());
                    values.Add(sas);
                }
                // base.D is the output accessor from the base class, distinct from this class's D
                // field that holds the pending item.
                CIx row = base.D.CW();
                row.mT(true);
                row.mU(columnIndexes);
                row.mD(values);
                // index keeps the pre-increment value used for the window check, while G moves on.
                int index = this.G;
                this.G++;
                // When result.s is true, rows@next holds three CRLF-separated lines: the already
                // incremented G, the next page number and result.a. With G at 50 after the
                // increment and page 1, it reads "50", "2", result.a.
                l = RO.K(result.s, false);
                if (l) {
                    base.D.WU("rows@next", G + "\r\n" + (pageNumber + 1) + "\r\n" + result.a);
                }
                // With d set, a row is written only when o <= index < d. For o=-1 and d=3, indexes
                // 0 to 2 are written and later ones are skipped. D still advances in both
                // branches.
                l = d == -1;
                if (!l) {
                    l = index >= d || index < o;
                    if (!l) {
                        base.D.CX();
                    }
                    this.D = result;
                } else {
                    base.D.CX();
                    this.D = result;
                }
            }
        }
        protected internal virtual string K(CvN cvn) {
            bool l;
            l = RO.wX(cvn.CC(HJO.Lx));
            if (!l) {
                // The paging cookie from HJO.Lx and the page number from HJO.LA (default 1) feed
                // both request styles.
                this.pagingCookie = cvn.CC(HJO.Lx);
            }
            l = RO.wX(cvn.CC(HJO.LA));
            if (!l) {
                this.pageNumber = RO.x(cvn.CC(HJO.LA), 1);
            }
            string cont = cvn.CC(HJO.LV);
            l = !RO.wX(cont);
            if (!l) {
                // An empty HJO.LV falls back to DefaultPageSize, which matches the schema's
                // pagesize default of 50.
                cont = DefaultPageSize.ToString();
            }
            string page = this.pageNumber.ToString();
            string fetchXml = cvn.CC(HJO.OW);
            string request;
            l = !RO.wX(fetchXml);
            if (!l) {
                request = this.M(cvn, cont, page, this.pagingCookie);
            } else {
                // Every "<fetch " with a trailing space gets the paging-cookie, page and count
                // attributes. For page 2, count 50 and an empty cookie, the tag becomes <fetch
                // paging-cookie="" page="2" count="50" …. A bare "<fetch>" is left unchanged. CRLF
                // pairs are removed before RO.wg and templating.
                fetchXml = fetchXml.Replace("<fetch ", "<fetch paging-cookie=\"" + this.pagingCookie + "\" page=\"" + page + "\" count=\"" + cont + "\" ");
                fetchXml = fetchXml.Replace("\r\n", "");
                fetchXml = RO.wg(fetchXml);
                request = RO.so(FetchRequestTemplate, fetchXml);
            }
            return request;
        }
        protected internal virtual HFD v() {
            HFD requestInfo = HFD.h(this);
            return requestInfo;
        }
        protected internal virtual HLL Vq(HFD requestInfo) {
            HLL client = HLL.g(s, requestInfo);
            return client;
        }
        protected internal virtual string M(CvN cvn, string cont, string page, string cookie) {
            // In QueryRequestTemplate, {0} is the entity, {1} the orders, {2} the column set, {3}
            // the page info and {4} the query XML, which is inserted right after the column set.
            string top = cvn.CC(HJO.LJ);
            string query = cvn.CC(HJO.Lf);
            string select = cvn.CC(HJO.Lk);
            string entity = cvn.CC(HJO.I);
            string orderBy = cvn.CC(HJO.LW);
            string pageInfo = this.BuildPageInfo(cont, page, cookie);
            string request = RO.so(QueryRequestTemplate, entity, this.BuildOrders(orderBy), this.BuildColumnSet(select), pageInfo, query, top);
            return request;
        }
        /// <summary>
        /// orderBy is a comma list of "attribute direction" pairs. For example, "name asc,createdon
        /// DESC" yields Ascending then Descending OrderExpressions, since direction is
        /// case-insensitive.
        /// </summary>
        private string BuildOrders(string orderBy) {
            string orders = "";
            bool l;
            l = RO.wX(orderBy);
            if (!l) {
                string[] items = RO.sN(orderBy, ",");
                int index = 0;
                while (index < items.Length) {
                    string[] parts = RO.sN(items[index], " ");
                    // An item that does not split on spaces into exactly two parts, such as
                    // "name", fails the whole request.
                    l = parts.Length == 2;
                    if (!l) {
                        throw HRQ.A("CoreException", "Invalid ordertype format.", new object[0]);
                    }
                    l = !parts[1].ToLower().Equals("asc");
                    if (!l) {
                        orders = orders + RO.so(OrderTemplate, parts[0], "Ascending");
                    } else {
                        l = !parts[1].ToLower().Equals("desc");
                        if (!l) {
                            orders = orders + RO.so(OrderTemplate, parts[0], "Descending");
                        } else {
                            throw HRQ.A("CoreException", "The order by string is invalid.", new object[0]);
                        }
                    }
                    index = index + 1;
                }
            }
            string result = orders;
            return result;
        }
        private string BuildColumnSet(string select) {
            string columns = "";
            bool l;
            // An empty select or "*" gives AllColumns=true with an empty Columns list. Otherwise
            // each comma-separated name becomes one arr:string element and AllColumns is false.
            l = RO.wX(select) || select.Equals("*");
            if (!l) {
                string[] names = RO.sN(select, ",");
                int index = 0;
                while (index < names.Length) {
                    columns = columns + RO.so(ColumnTemplate, names[index]);
                    index = index + 1;
                }
            }
            string result = RO.so(ColumnSetTemplate, RO.wX(columns) ? "true" : "false", columns);
            return result;
        }
        /// <summary>
        /// The third placeholder becomes PagingCookie; M passes the paging cookie here despite the
        /// parameter's name.
        /// </summary>
        private string BuildPageInfo(string cont, string pagecount, string resultsreturned) {
            string result = RO.so(PageInfoTemplate, cont, pagecount, resultsreturned);
            return result;
        }
        private int pageNumber = 1;
        private string pagingCookie = "";
        protected internal HJQ D = null;
        /// <summary>
        /// -1 in d or o means no row window is applied in VV.
        /// </summary>
        protected internal int d = -1;
        protected internal int o = -1;
        protected internal int G = 0;
        protected internal bool bos = false;
        protected internal bool bot = false;
        protected internal string bou = "";
        private CDR columnIndexes = null;
        private static int DefaultPageSize = 50;
        /// <summary>
        /// The templates supply only the SOAP body and the closing envelope tag; the opening
        /// envelope is not produced in these methods.
        /// </summary>
        private static string FetchRequestTemplate = "\n  <soap:Body>\n    <RetrieveMultiple xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <query i:type=\"b:FetchExpression\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <b:Query>{0}\n        </b:Query>\n      </query>\n    </RetrieveMultiple>\n  </soap:Body>\n</soap:Envelope>";
        private static string QueryRequestTemplate = "\n  <soap:Body>\n    <RetrieveMultiple xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n      <query i:type=\"b:QueryExpression\"\n      xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\"\n      xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">{2}{4}\n        <b:EntityName>{0}</b:EntityName>\n        <b:Orders>{1}\n        </b:Orders>{3}\n      </query>\n    </RetrieveMultiple>\n  </soap:Body>\n</soap:Envelope>";
        private static string PageInfoTemplate = "\n         <b:PageInfo>\n           <b:Count>{0}</b:Count>\n           <b:PageNumber>{1}</b:PageNumber>\n           <b:PagingCookie>{2}</b:PagingCookie>\n           <b:ReturnTotalRecordCount>true</b:ReturnTotalRecordCount>\n         </b:PageInfo>";
        private static string OrderTemplate = "\n           <b:OrderExpression>\n              <b:AttributeName>{0}</b:AttributeName>\n              <b:OrderType>{1}</b:OrderType>\n           </b:OrderExpression>";
        private static string ColumnSetTemplate = "\n        <b:ColumnSet>\n          <b:AllColumns>{0}</b:AllColumns>\n          <b:Columns>{1}\n          </b:Columns>\n        </b:ColumnSet>";
        private static string ColumnTemplate = "\n              <arr:string xmlns:arr=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\">{0}</arr:string>";
    }
    
    /// <summary>
    /// Only the client factory changes; query building and row handling are inherited from HJK
    /// unchanged.
    /// </summary>
    internal class HJB : HJK, CJ, HHC {
        protected internal override HLL Vq(HFD requestInfo) {
            HLL client = HLL.i(s, requestInfo);
            return client;
        }
    }
    internal class HJN : HJK, CJ, HHC {
        protected internal override HLL Vq(HFD requestInfo) {
            HLL client = HLL.i(s, requestInfo);
            return client;
        }
    }
}
