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
            // Any assigneetype other than Team (any case), including none, assigns to a user.
            string type = RO.sQ(env.CC("assigneetype"), "Team") ? "team" : "systemuser";
            // Placeholders: {0} the entity set, {1} the record id, {2} the assignee id, {3} the
            // assignee's logical name. Only the two ids pass through HHO.h.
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
            // errorcode and errormessage are written only for a failed result; CX ends the row.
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
        /// <summary>
        /// The same request goes through the plain client.
        /// </summary>
        protected internal override HLL Client(HFD http) { return HLL.i(s, http); }
    }

    internal class HHy : HHD
    {
        protected internal override HLL Client(HFD http) { return HLL.i(s, http); }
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
            // Storing null under the key url;user;password drops the login kept for that exact
            // combination.
            HOU.T.K(env.CC("url") + ";" + env.CC("user") + ";" + env.CC("password"), null);
        }
    }
}
