/*
 * Retrieves the attribute metadata of one entity through the SOAP Organization.svc endpoint and
 * turns the attributes into output rows. T returns the schema of the operation's inputs and
 * outputs. a reads the service URL, fills the K request template through r(env), and hands the
 * body to an HLL helper made by the overridable Va. VV takes one HJP attribute description at a
 * time and sorts it into the shared tables I, m and Q. N reads those tables, so they must be
 * filled before a reaches N.
 */
namespace brabetix {
    using System;
    using System.Runtime.InteropServices;

    internal class HRG : HHO, CJ, HHC {

        /// <summary>
        /// Appends fixed XML fragments and shared HJC pieces to one CDB buffer, so the order of
        /// these calls is the order of the returned text. The mappingattribute output declared at
        /// the end is the value N writes for entries whose j is set.
        /// </summary>
        public string T() {
            CDB strJson = new CDB();
            strJson.mI("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
            strJson.mI(HJC.R);
            strJson.mI(HJC.n);
            strJson
                .mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>")
                .mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>")
                .mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />")
                .mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>")
                .mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>")
                .mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>")
                .mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>")
                .mI("");
            strJson.mI(HJC.P);
            strJson.mI(HJC.A);
            strJson.mI(HJC.c);
            strJson.mI(HJC.U);
            strJson.mI(HJC.j);
            strJson.mI(HJC.m);
            strJson.mI(HJC.t);
            strJson.mI(HJC.G);
            strJson.mI(HJC.f);
            strJson.mI(HJC.W);
            strJson.mI(HJC.i);
            strJson.mI(HJC.q);
            strJson
                .mI("<output name=mappingattribute#          desc='The references value for the property.' />");
            strJson.mI(@"</rsb:info>");

            string schema = strJson.ToString();
            return schema;
        }

        public void a(CvN env) {
            this.i(env);
            string strUrl, strLogicalName;
            HFD crmParams;
            HLL crmUtils;

            // This is the only assignment to u in the class, and it only ever sets true, so once
            // one call sets it the flag stays set for later calls on the same instance. VV reads
            // it to decide whether attributes with a non-empty x are kept.
            if (RO.K(env.CC(HJO.e), true)) {
                u = true;
            }
            strUrl = env.CC(HJO.A);
            // The request body is K with the value of input HJO.I placed at {0}, which is the
            // LogicalName parameter.
            strLogicalName = this.r(env);
            crmParams = this.r();
            crmUtils = this.Va(crmParams);
            try {
                // The address is the HJO.A input with /XRMServices/2011/Organization.svc appended
                // as is, so HJO.A must be the base URL only; a trailing slash in the input would
                // give a doubled slash.
                crmUtils.oV(strUrl + "/XRMServices/2011/Organization.svc", strLogicalName);
                // N runs only if oV returned without throwing, so no rows are written after a
                // failed request.
                this.N(env);
            } catch (JI ce) {
                throw ce;
            } catch (Exception e) {
                throw HRQ.A("CoreException", CKN.K(e), new object[] { });
            }
        }

        public void VV(object extra) {
            HJP jpCols = (HJP)extra;
            HHQ hhColumn, MasterColumn;

            // This only marks an entry that is already in m under D, so it has no effect unless an
            // earlier call filed that entry. N later writes P as the HJO.Oe value for entries
            // without j.
            if (jpCols.i == true) {
                if (m.ContainsKey((object)jpCols.D)) {
                    hhColumn = (HHQ)m.A(jpCols.D);
                    hhColumn.P = "true";
                }
            }

            // A Q entry is derived only from an existing Q entry under key a. X, O and l come from
            // that entry, the rest comes from this attribute, and the result is filed under Y.
            if (RO.sQ(jpCols.E, "active")) {
                if (Q.ContainsKey((object)jpCols.a)) {
                    MasterColumn = (HHQ)Q.A(jpCols.a);
                    hhColumn = new HHQ(jpCols.M,
                    MasterColumn.X,
                    jpCols.r,
                    jpCols.Y,
                    MasterColumn.O,
                    MasterColumn.l,
                    jpCols.a,
                    jpCols.E,
                    jpCols.w);

                    Q.h((object)jpCols.Y, (object)hhColumn);
                }
            }

            // Attributes whose v is not "true" go no further than the two steps above.
            if (RO.sQ(jpCols.v, "true")) {
                if (!RO.wX(jpCols.J)) {
                    hhColumn = new HHQ(jpCols.M,
                        jpCols.K,
                        jpCols.r,
                        jpCols.Y,
                        jpCols.t,
                        jpCols.h.ToString(),
                        jpCols.J,
                        jpCols.w);
                    hhColumn.E("false",
                    jpCols.f,
                    jpCols.O,
                    jpCols.boo,
                    jpCols.bop,
                    jpCols.j.ToString());
                    hhColumn.u = jpCols.H;
                    this.I.h((object)jpCols.Y, (object)hhColumn);
                } else {
                    // Each of these three K values fans out into three m entries. They are keyed
                    // by Y, an underscore, and HJO.We, HJO.WV or HJO.WL. Each entry has its own e
                    // pair and HHs constant, and -1 in the two slots that other paths fill from
                    // boo and bop. For example, Y = "parentid" gives the keys "parentid_" +
                    // HJO.We, "parentid_" + HJO.WV and "parentid_" + HJO.WL.
                    if (RO.sQ(jpCols.K, "owner") || RO.sQ(jpCols.K, "lookup") || RO.sQ(jpCols.K, "customer")) {
                        hhColumn = new HHQ(jpCols.M,
                        jpCols.K,
                        jpCols.r,
                        jpCols.Y,
                        jpCols.t,
                        jpCols.h.ToString(),
                        jpCols.w);
                        hhColumn.E("false",
                        jpCols.f,
                        HHs.N,
                        -1,
                        -1,
                        jpCols.j.ToString());
                        hhColumn.e(HJO.We, HJO.WO);
                        m.h((object)(jpCols.Y + "_" + HJO.We), (object)hhColumn);

                        HHQ hhColumnType = new HHQ(jpCols.M,
                            jpCols.K,
                            jpCols.r,
                            jpCols.Y,
                            jpCols.t,
                            jpCols.h.ToString(),
                            jpCols.w);
                        hhColumnType.e(HJO.WV, HJO.WA);
                        hhColumnType.E("false",
                            jpCols.f,
                            HHs.s,
                            -1,
                            -1,
                            jpCols.j.ToString());
                        m.h((object)(jpCols.Y + "_" + HJO.WV), (object)hhColumnType);

                        HHQ hhColumnName = new HHQ(jpCols.M,
                            jpCols.K,
                            jpCols.r,
                            jpCols.Y,
                            jpCols.t,
                            jpCols.h.ToString(),
                            jpCols.w);
                        hhColumnName.e(HJO.WL, HJO.WW);
                        hhColumnName.E("false",
                            jpCols.f,
                            HHs.D,
                            -1,
                            -1,
                            jpCols.j.ToString());
                        m.h((object)(jpCols.Y + "_" + HJO.WL), (object)hhColumnName);
                    } else {
                        // Partylist follows the same three-entry pattern, with keys built from
                        // HJO.Wx, HJO.Wp and HJO.Wk. All three entries take the attribute's own O
                        // instead of an HHs constant.
                        if (RO.sQ(jpCols.K, "Partylist")) {
                            hhColumn = new HHQ(jpCols.M,
                                jpCols.K,
                                jpCols.r,
                                jpCols.Y,
                                jpCols.t,
                                jpCols.h.ToString(),
                                jpCols.w);
                            hhColumn.E("false",
                            jpCols.f,
                            jpCols.O,
                            -1,
                            -1,
                            jpCols.j.ToString());
                            hhColumn.e(HJO.Wx, HJO.Ws);
                            m.h((object)(jpCols.Y + "_" + HJO.Wx), (object)hhColumn);

                            HHQ hhColumnType = new HHQ(jpCols.M,
                            jpCols.K,
                            jpCols.r,
                            jpCols.Y,
                            jpCols.t,
                            jpCols.h.ToString(),
                            jpCols.w);
                            hhColumnType.e(HJO.Wp, HJO.Wf);
                            hhColumnType.E("false",
                                jpCols.f,
                                jpCols.O,
                                -1,
                                -1,
                                jpCols.j.ToString());
                            m.h((object)(jpCols.Y + "_" + HJO.Wp), (object)hhColumnType);

                            HHQ hhColumnName = new HHQ(jpCols.M,
                            jpCols.K,
                            jpCols.r,
                            jpCols.Y,
                            jpCols.t,
                            jpCols.h.ToString(),
                            jpCols.w);
                            hhColumnName.e(HJO.Wk, HJO.WJ);
                            hhColumnName.E("false",
                                jpCols.f,
                                jpCols.O,
                                -1,
                                -1,
                                jpCols.j.ToString());
                            m.h((object)(jpCols.Y + "_" + HJO.Wk), (object)hhColumnName);
                        } else {
                            // Any other attribute is filed in m under Y. One with a non-empty x is
                            // kept only when a set u, and is otherwise dropped.
                            if (!RO.wX(jpCols.x)) {
                                if (u) {
                                    hhColumn = new HHQ(jpCols.M,
                                        jpCols.K,
                                        jpCols.r,
                                        jpCols.Y,
                                        jpCols.t,
                                        jpCols.h.ToString(),
                                        jpCols.w);
                                    hhColumn.E("false",
                                    jpCols.f,
                                    jpCols.O,
                                    jpCols.boo,
                                    jpCols.bop,
                                    jpCols.j.ToString());
                                    hhColumn.u = jpCols.H;
                                    m.h((object)jpCols.Y, (object)hhColumn);
                                }
                            } else {
                                hhColumn = new HHQ(jpCols.M,
                                    jpCols.K,
                                    jpCols.r,
                                    jpCols.Y,
                                    jpCols.t,
                                    jpCols.h.ToString(),
                                    jpCols.w);
                                hhColumn.E("false",
                                jpCols.f,
                                jpCols.O,
                                jpCols.boo,
                                jpCols.bop,
                                jpCols.j.ToString());
                                hhColumn.u = jpCols.H;
                                m.h((object)jpCols.Y, (object)hhColumn);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Virtual factory for the helper that sends the request. HRG uses HLL.g, while HRD and HRP
        /// override this to use HLL.i.
        /// </summary>
        protected internal virtual HLL Va(HFD crmParams) {
            HLL crm = HLL.g(s, crmParams);
            return crm;
        }

        /// <summary>
        /// Fills K with the value of input HJO.I through RO.so. The method is virtual, so a
        /// subclass can supply a different request body.
        /// </summary>
        protected internal virtual string r(CvN env) {
            string format = K;
            string strLogicalName = RO.so(format, new string[] { env.CC(HJO.I) });
            return strLogicalName;
        }
        /// <summary>
        /// Builds the HFD parameters that a passes to Va, created from this instance through HFD.w.
        /// </summary>
        protected internal virtual HFD r() {
            HFD crmParams = HFD.w(this);
            return crmParams;
        }
        /// <summary>
        /// Writes output rows from the tables in three passes, and their order matters. The first
        /// pass adjusts values in m. The second writes every Q entry and the third every m entry,
        /// with env.CX() after each entry's writes.
        /// </summary>
        protected internal void N(CvN env) {
            CDC I = this.I.r();
            while (I.mD()) {
                string strkey = (string)I.mU();
                if (strkey.EndsWith("name")) {
                    HHQ pkColumn = (HHQ)this.I.A(strkey);
                    if (m.ContainsKey((object)(pkColumn.b + "_name"))) {
                        HHQ masterNameColumn = (HHQ)m.A(pkColumn.b + "_name");
                        if (pkColumn.r > masterNameColumn.r) {
                            masterNameColumn.r = pkColumn.r;
                        }
                    }
                }
            }

            // Q entries are written as mapped rows. HJO.Oe is always "true", and only a reduced
            // set of values is sent, with F as datasourcecolumnname and j as mappingattribute.
            I = Q.r();
            while (I.mD()) {
                string strkey = (string)I.mU();
                HHQ masterCol = (HHQ)Q.A(strkey);
                env.WU(HJO.Oe, "true");
                env.WU(HJO.I, masterCol.q);
                env.WU(HJO.On, masterCol.X);
                if (!RO.wX(masterCol.l)) {
                    env.WU(HJO.Og, masterCol.l);
                }

                env.WU(HJO.Od, masterCol.i);
                env.WU(HJO.Of, masterCol.d);
                env.WU("datasourcecolumnname",masterCol.F);
                env.WU("mappingattribute", masterCol.j);
                env.CX();
            }


            I = m.r();
            while (I.mD()) {
                string strkey = (string)I.mU();
                HHQ primaryKeyQ = (HHQ)m.A(strkey);
                // An m entry with an empty j gets the full set of values, with HJO.Oe taken from
                // P, which VV may have set to "true". An entry with j set is written the same way
                // as a Q row.
                if (RO.wX(primaryKeyQ.j)) {
                    env.WU(HJO.Oe, primaryKeyQ.P);
                    env.WU(HJO.I, primaryKeyQ.q);
                    env.WU(HJO.On, primaryKeyQ.X);
                    env.WU(HJO.Ob, primaryKeyQ.C);
                    env.WU(HJO.Od, primaryKeyQ.i);
                    env.WU(HJO.Of, primaryKeyQ.d);
                    env.WU(HJO.Ot, primaryKeyQ.M);
                    env.WU("datasourcecolumnname", primaryKeyQ.F);
                    env.WU(HJO.Om, primaryKeyQ.O);
                    env.WU(HJO.OI, primaryKeyQ.bns);
                    // When bnt, U or r equals -1, HJO.OQ, HJO.Oh or HJO.Oc is left out. Empty l, a
                    // or u likewise leave out their values, so these outputs are absent rather
                    // than written as -1 or empty.
                    if (primaryKeyQ.bnt != -1) {
                        env.WU(HJO.OQ, "" + primaryKeyQ.bnt);
                    }

                    if (primaryKeyQ.U != -1) {
                        env.WU(HJO.Oh, "" + primaryKeyQ.U);
                    }
                    if (primaryKeyQ.r != -1) {
                        env.WU(HJO.Oc, "" + primaryKeyQ.r);
                    }
                    if (!RO.wX(primaryKeyQ.l)) {
                        env.WU(HJO.Og, primaryKeyQ.l);
                    }

                    if (!RO.wX(primaryKeyQ.a)) {
                        env.WU(HJO.Ok, primaryKeyQ.a);
                    }
                    if (!RO.wX(primaryKeyQ.u)) {
                        env.WU(HJO.LU, primaryKeyQ.u);
                    }
                } else {

                    env.WU(HJO.Oe, "true");
                    env.WU(HJO.I, primaryKeyQ.q);
                    env.WU(HJO.On, primaryKeyQ.X);
                    if (!RO.wX(primaryKeyQ.l)) {
                        env.WU(HJO.Og, primaryKeyQ.l);
                    }
                    env.WU(HJO.Od, primaryKeyQ.i);
                    env.WU(HJO.Of, primaryKeyQ.d);
                    env.WU("datasourcecolumnname", primaryKeyQ.F);
                    env.WU("mappingattribute", primaryKeyQ.j);
                }
                env.CX();
            }
        }

        /// <summary>
        /// Holds entries that VV files by Y when J is set. None of the three tables is cleared in
        /// this class, so entries from one a call remain for the next call on the same instance.
        /// </summary>
        protected internal CDR I = new CDR();
        /// <summary>
        /// The main attribute table, keyed by Y, or by Y plus a suffix for the lookup and Partylist
        /// parts. N writes one row per entry.
        /// </summary>
        protected internal CDR m = new CDR();
        /// <summary>
        /// Entries derived from an existing entry under key a. N writes them as mapped rows before
        /// any m row.
        /// </summary>
        protected internal CDR Q = new CDR();
        protected internal bool u = false;
        /// <summary>
        /// SOAP body for a RetrieveEntity request with EntityFilters set to Attributes. {0} is its
        /// only placeholder and receives the LogicalName.
        /// </summary>
        static string K = @"
  <soap:Body>
    <Execute xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <request i:type=""a:RetrieveEntityRequest"" xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts"">
        <a:Parameters xmlns:b=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
          <a:KeyValuePairOfstringanyType>
            <b:key>EntityFilters</b:key>
            <b:value i:type=""c:EntityFilters"" xmlns:c=""http://schemas.microsoft.com/xrm/2011/Metadata"">Attributes</b:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <b:key>MetadataId</b:key>
            <b:value i:type=""c:guid"" xmlns:c=""http://schemas.microsoft.com/2003/10/Serialization/"">00000000-0000-0000-0000-000000000000</b:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <b:key>RetrieveAsIfPublished</b:key>
            <b:value i:type=""c:boolean"" xmlns:c=""http://www.w3.org/2001/XMLSchema"">false</b:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <b:key>LogicalName</b:key>
            <b:value i:type=""c:string"" xmlns:c=""http://www.w3.org/2001/XMLSchema"">{0}</b:value>
          </a:KeyValuePairOfstringanyType>
        </a:Parameters>
        <a:RequestId i:nil=""true"" />
        <a:RequestName>RetrieveEntity</a:RequestName>
      </request>
    </Execute>
  </soap:Body>
</soap:Envelope>";
    }
}
