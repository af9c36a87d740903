/*
 * Sends DeleteOptionValue requests that remove one option value, either from a named option set or
 * from an entity attribute, and reports one success or error group per returned response. a builds
 * the body from the item and posts it with the client from the virtual CreateClient. VV walks a
 * collection of HFe responses. T returns null, so no description text is supplied.
 */
using System;

namespace brabetix {

  internal class HJH : HHO, CJ, HHC {

    public String T() {
        String result = null;
        return result;
  }

    /// <summary>
    /// BuildRequestBody runs inside the try. With no separate JI clause, every exception of any
    /// type is replaced by the HRQ.A CoreException result.
    /// </summary>
    public void a(CvN item) {
        i(item);
        try {
            HLL client = CreateClient();
            String soap = BuildRequestBody(item);
            String url = s.Cn(HJO.A) + "/XRMServices/2011/Organization.svc";
            client.oV(url, soap);
        } catch (Exception ex) {
            throw HRQ.A("CoreException", CKN.K(ex), new object[0]);
        }
    }

    public void VV(Object result) {
        // result must be a CCU<HFe>. Each element from index 0 up to responses.t() produces its
        // own success, errorcode and errormessage keys followed by a CX call, so several responses
        // give several groups.
        CCU<HFe> responses = (CCU<HFe>)result;
        for (int index = 0; index < responses.t(); ++index) {
            HFe response = responses.oH(index);
            if( response.T ) {
              this.D.WU("success", "true");
            }
            else {
              this.D.WU("success", "false");
              this.D.WU("errorcode", response.i);
              this.D.WU("errormessage", response.x);
              }

            this.D.CX();
         }
    }

    /// <summary>
    /// Uses HLL.g with the handler from CreateHandler; HJJ and HJR override this to use HLL.i.
    /// </summary>
    protected internal virtual HLL CreateClient()
    {
      HLL client = HLL.g(s, CreateHandler());
      return client;
    }

    protected internal virtual HFD CreateHandler()
    {
      // Built by HFD.t with this object, a different HFD factory from the HFD.J that HJF uses.
      HFD handler = HFD.t(this);
      return handler;
    }

    /// <summary>
    /// The HJO.I value picks the target. When RO.wX flags it, the request names an option set from
    /// HJO.OJ; otherwise it names the entity and the attribute from HJO.Op. In both cases the
    /// HJO.Wn value goes as given into a d:int field.
    /// </summary>
    private String BuildRequestBody(CvN item ) {
        String entityName = item.CC(HJO.I);
        string result;
        if (RO.wX(entityName)) {
            string optionSetName = item.CC(HJO.OJ);
            string value = item.CC(HJO.Wn);
            string element = "<c:OrganizationRequest i:type=\"a:DeleteOptionValueRequest\">\n                <a:Parameters>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>Value</b:key>\n                    <b:value i:type=\"d:int\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{1}</b:value>\n                  </a:KeyValuePairOfstringanyType>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>OptionSetName</b:key>\n                    <b:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{0}</b:value>\n                  </a:KeyValuePairOfstringanyType>\n                </a:Parameters>\n                <a:RequestId i:nil=\"true\" />\n                <a:RequestName>DeleteOptionValue</a:RequestName>\n              </c:OrganizationRequest>\n";
            String[] argvector = new String[2];
            argvector[0] = optionSetName;
            argvector[1] = value;
            String argvalue = RO.so(element, argvector);
            // The inner request is placed in slot {1} of the o template, with the option set name
            // in {0} and the label "optionset" in {2}.
            argvector = new string[3];
            argvector[0] = optionSetName;
            argvector[1] = argvalue;
            argvector[2] = "optionset";
            result = RO.so(o, argvector);
        }
        else {
            String attributeName = item.CC(HJO.Op);
            String value = item.CC(HJO.Wn);
            String element = "<c:OrganizationRequest i:type=\"a:DeleteOptionValueRequest\">\n                <a:Parameters>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>Value</b:key>\n                    <b:value i:type=\"d:int\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{2}</b:value>\n                  </a:KeyValuePairOfstringanyType>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>EntityLogicalName</b:key>\n                    <b:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{0}</b:value>\n                  </a:KeyValuePairOfstringanyType>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>AttributeLogicalName</b:key>\n                    <b:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{1}</b:value>\n                  </a:KeyValuePairOfstringanyType>\n                </a:Parameters>\n                <a:RequestId i:nil=\"true\" />\n                <a:RequestName>DeleteOptionValue</a:RequestName>\n              </c:OrganizationRequest>\n";
            // Order matters: {0} is the entity, {1} the attribute and {2} the value, matching the
            // EntityLogicalName, AttributeLogicalName and Value slots of the template.
            String[] argvector = new String[3];
            argvector[0] = entityName;
            argvector[1] = attributeName;
            argvector[2] = value;
            String argvalue = RO.so(element, argvector);
            // Uses the same outer wrap as the option-set branch, with the entity name and the
            // label "entity".
            argvector = new string[3];
            argvector[0] = entityName;
            argvector[1] = argvalue;
            argvector[2] = "entity";
            result = RO.so(o, argvector);
        }
        return result;
   }
  }
}
