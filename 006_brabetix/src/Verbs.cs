using System;
using System.Collections;
using System.Xml;

namespace brabetix
{
    /// <summary>
    /// Assigns a record to a user or team (Assign request): inputs entityset, Id, assigneeId and assigneetype
    /// (User or Team); one row with success, or errorcode and errormessage. HHe and HHy use the plain client.
    /// </summary>
    internal class HHD : HHO, CJ, HHC
    {
        private static string Request = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n      <request i:type=\"b:AssignRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <c:key>Target</c:key>\n            <c:value i:type=\"a:EntityReference\">\n              <a:Id>{1}</a:Id>\n              <a:LogicalName>{0}</a:LogicalName>\n              <a:Name i:nil=\"true\" />\n            </c:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <c:key>Assignee</c:key>\n            <c:value i:type=\"a:EntityReference\">\n              <a:Id>{2}</a:Id>\n              <a:LogicalName>{3}</a:LogicalName>\n              <a:Name i:nil=\"true\" />\n            </c:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>Assign</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";

        public string T()
        {
            return "<rsb:info desc='Assigns a record to a user or team.'>" + HJC.R + HJC.n + "<input name='Id' required='true'/><input name='assigneeId' required='true'/><input name='assigneetype' values='User,Team'/><output name='success'/></rsb:info>";
        }

        public void a(CvN env)
        {
            i(env);
            string type = RO.sQ(env.CC("assigneetype"), "Team") ? "team" : "systemuser";
            string body = RO.so(Request, env.CC(HJO.I), HHO.h(env.CC("Id")), HHO.h(env.CC("assigneeId")), type);
            try
            {
                Client(HFD.g(this)).oV(env.CC(HJO.A) + "/XRMServices/2011/Organization.svc", body);
            }
            catch (JI)
            {
                throw;
            }
            catch (Exception e)
            {
                throw HRQ.A("CoreException", CKN.K(e), new object[0]);
            }
        }

        protected internal virtual HLL Client(HFD http) { return HLL.g(s, http); }

        public void VV(object o)
        {
            HFe result = (HFe)o;
            D.WU("success", result.T ? "true" : "false");
            if (!result.T)
            {
                D.WU("errorcode", result.i);
                D.WU("errormessage", result.x);
            }
            D.CX();
        }
    }

    internal class HHe : HHD
    {
        protected internal override HLL Client(HFD http) { return HLL.i(s, http); }
    }

    internal class HHy : HHD
    {
        protected internal override HLL Client(HFD http) { return HLL.i(s, http); }
    }

    /// <summary>
    /// Finds the token service of an internet-facing deployment: the organization WSDL names an import, whose
    /// issued-token policy gives the issuer's metadata address, whose metadata lists the token endpoints. Writes
    /// urnaddress (the endpoint) and stsurl (its issuer address).
    /// </summary>
    internal class HRC : HHO, CJ
    {
        public string T()
        {
            return "<rsb:info title='GetSTSUrl' desc='Finds the token service of an internet-facing deployment.'>" + HJC.R + "<output name='urnaddress'/><output name='stsurl'/></rsb:info>";
        }

        public void a(CvN env)
        {
            i(env);
            string crmurl = env.CC(HJO.A);
            if (RO.wX(crmurl))
                throw HRQ.A("CoreException", "The URL attribute is null or empty.", new object[0]);
            XmlDocument wsdl = Load(crmurl + "/XRMServices/2011/Organization.svc?wsdl");
            XmlNode import = wsdl.SelectSingleNode("/*[local-name()='definitions']/*[local-name()='import']/@location");
            if (import == null)
                throw HRQ.A("CoreException", "A valid import wsdl could not be obtained from {0}", new object[] { crmurl });
            XmlDocument policy = Load(import.Value);
            XmlNode mex = policy.SelectSingleNode("//*[local-name()='IssuedToken']//*[local-name()='MetadataReference']/*[local-name()='Address']");
            if (mex == null)
                throw HRQ.A("CoreException", "The STSUrl could not be obtained.", new object[0]);
            XmlDocument endpoints = Load(mex.InnerText.Trim());
            XmlNode address = endpoints.SelectSingleNode("//*[local-name()='port']/*[local-name()='EndpointReference']/*[local-name()='Address']")
                ?? endpoints.SelectSingleNode("//*[local-name()='port']/*[local-name()='address']/@location");
            if (address == null)
                throw HRQ.A("CoreException", "The STSUrl could not be obtained.", new object[0]);
            string authurl = (address.Value ?? address.InnerText).Trim();
            env.WU(HJO.J, authurl);
            env.WU(HJO.p, mex.InnerText.Trim());
            env.CX();
        }

        protected internal XmlDocument Load(string url)
        {
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(client.DownloadString(url));
                return doc;
            }
        }
    }

    /// <summary>
    /// Finds the token service of an Online user: GetUserRealm.srf tells whether the user's domain is federated;
    /// then urnaddress is its STSAuthURL, otherwise the default RST2 endpoint.
    /// </summary>
    internal class HRH : HHO, CJ
    {
        public string T()
        {
            return "<rsb:info title='GetSTSUrl' desc='Finds the token service of an Online user.'>" + HJC.b + "<output name='urnaddress'/><output name='stsurl'/></rsb:info>";
        }

        public void a(CvN env)
        {
            i(env);
            string user = env.CC(HJO.x);
            if (RO.wX(user))
                throw HRQ.A("CoreException", "The user attribute is null or empty", new object[0]);
            string authurl = "https://login.microsoftonline.com/RST2.srf";
            string response = HLL.F(s, null, "https://login.microsoftonline.com/GetUserRealm.srf", "login=" + Uri.EscapeDataString(RO.wB(user)) + "&xml=1", "application/x-www-form-urlencoded", null, s.Cn(HJO.Lt), RO.x(s.Cn(HJO.LY), 0));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(response);
            XmlNode type = doc.SelectSingleNode("//NameSpaceType");
            XmlNode sts = doc.SelectSingleNode("//STSAuthURL");
            if (type != null && RO.sQ(type.InnerText, "Federated") && sts != null)
                authurl = sts.InnerText.Trim();
            env.WU(HJO.J, authurl);
            env.WU(HJO.p, authurl);
            env.CX();
        }
    }

    /// <summary>Closes the connection's HTTP session: forgets the login of its url, user and password.</summary>
    internal class CR : HHO, CJ
    {
        public string T()
        {
            return "<rsb:info title='CloseConnection' desc='Closes the HTTP connection.'></rsb:info>";
        }

        public void a(CvN env)
        {
            i(env);
            HOU.T.K(env.CC("url") + ";" + env.CC("user") + ";" + env.CC("password"), null);
        }
    }
}
