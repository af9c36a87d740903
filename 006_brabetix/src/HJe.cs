/*
 * Sends an arbitrary Execute request to Organization.svc. The caller supplies a request name and
 * an XML request body, which are wrapped in the tail of an Execute envelope. a normalises the name
 * to end in "Request" and posts through the client from the virtual CreateClient. VV turns an HLJ
 * response into success plus every returned key and value, or into an error code and message. T
 * returns null.
 */
using System;

namespace brabetix
{
    internal class HJe : HHO, CJ, HHC
    {
        public String T()
        {
            String result = null;
            return result;
        }

        public void a(CvN item )
        {
            i(item);
            String body = item.CC("soapbody");
            String action = item.CC("requestname");
            try
            {
               // When RO.wX flags the request name, nothing is sent and no error is raised.
               if (!RO.wX(action))
                {
                    // For example "Assign" becomes "AssignRequest"; a name already ending in
                    // "Request" is left as it is, and this EndsWith check is case-sensitive.
                    if (!action.EndsWith("Request"))  {  action += "Request";  }

                    String costUrl = s.Cn(HJO.A);
                    HFD handler = HFD.Z(this);
                    HLL client = CreateClient(handler);
                    client.oV(costUrl + "/XRMServices/2011/Organization.svc", BuildRequest(item, action));
                 }
            }
            catch (JI ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw HRQ.A("CoreException", CKN.K(ex), new object[0]);
            }
        }

        public void VV(Object result)
        {
            // result must be an HLJ. On success, keys from response.I.r() are written with their
            // values only when response.I.Q() is positive. Values are cast to String, so a
            // non-string value throws InvalidCastException.
            HLJ response = (HLJ)result;
            if (response.r)
            {
              this.D.WU("success", "true");
              if (response.I.Q() > 0)
              {
                 CDC keys = response.I.r();
                 while (keys.mD())
                 {
                  String key = (String)keys.mU();
                  String value = (String)response.I.A(key);
                  this.D.WU(key, value);
                  }
               }
            }
            else
            {
              this.D.WU("success", "false");
              this.D.WU("errorcode", response.k);
              this.D.WU("errormessage", response.W);
              }

            this.D.CX();
            }

        protected internal virtual HLL CreateClient(HFD handler)
        {
            HLL rValue = HLL.g(s, handler);
            return rValue;
        }

        protected internal virtual String BuildRequest(CvN item, String rName)
        {
            String payload = item.CC("requestbody");
            // rName.Length - 7 drops the 7-character "Request" suffix that a guarantees. For
            // "AssignRequest" (13 characters) the count is 6, the length of "Assign".
            String type = CDy.M(rName, 0, rName.Length - 7);
            string result;
            // ExecuteWorkflowRequest is typed with the r: prefix bound to the crm/2011 Contracts
            // namespace; every other name uses b: from xrm/2011 Contracts.
            if (RO.sQ(rName, "ExecuteWorkflowRequest"))
            {
                String str = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"r:{0}\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:r=\"http://schemas.microsoft.com/crm/2011/Contracts\">          {1}\n        <b:RequestId i:nil=\"true\" />\n        <b:RequestName>{2}</b:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
                // {0} is the full request name used as i:type, {1} the caller's requestbody text
                // inserted verbatim, and {2} the short name used as RequestName.
                String[] argvector = new String[3];
                argvector[0] = rName;
                argvector[1] = payload;
                argvector[2] = type;
                result = RO.so(str, argvector);
            }
            else
            {
                String str = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"b:{0}\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">          {1}\n        <b:RequestId i:nil=\"true\" />\n        <b:RequestName>{2}</b:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
                String[] argvector = new String[3];
                argvector[0] = rName;
                argvector[1] = payload;
                argvector[2] = type;
                result = RO.so(str, argvector);
            }
            return result;
        }
    }
}
