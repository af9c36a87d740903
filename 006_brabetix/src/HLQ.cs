/*
 * Sends option-set metadata changes to the CRM organization service as UpdateOptionSet,
 * UpdateOptionValue, or both requests in one body. a calls i with the inputs and obtains a request
 * object through the virtual GetRequest, which uses the virtual GetAuthorization. It then builds
 * the body with GetRequestXml and posts it with oV. GetRequestXml picks a template by checking
 * RO.wX against the entity name, then the display name, then the label. VV expects a collection of
 * HFe results and writes one success or error set per result. HLB and HLK differ only in returning
 * HLL.i from GetRequest.
 */
using System;
using System.Security;
using System.Xml.Schema;
using System.Xml.XPath;

namespace brabetix
{
  /// <summary>
  /// Updates an option set or an option value in DynamicsCRM.
  /// </summary>
  internal class HLQ : HHO, CJ, HHC
  {
    /// <summary>
    /// Gets help information for executing the task.
    /// </summary>
    /// <returns>Always null; no help information is provided.</returns>
    public String T()
    {
      // T returns null, so this task offers no help markup, unlike the entity update and upsert
      // tasks.
      String h = null;
      return h;
    }

    /// <summary>
    /// Executes the provided task specific properties.
    /// </summary>
    /// <param name="b">Task Specific Properties</param>
    public void a(CvN b)
    {
      // i runs outside the try block, so its exceptions are not wrapped. GetRequest, GetRequestXml
      // and the send are inside it, so any failure there, including one while building the XML,
      // becomes a CoreException.
      i(b);
      String result = b.CC("DisplayName");
      try
      {
        HLL rq = GetRequest();
        String xml = GetRequestXml(b);
        // The base URL comes from the field s under HJO.A, and the fixed Organization.svc path is
        // appended to it.
        String url = s.Cn(HJO.A) + "/XRMServices/2011/Organization.svc";
        // oV sends the body. Unlike the entity update task there is no separate JI catch, so every
        // exception type, JI included, is wrapped by the handler below.
        rq.oV(url, xml);
      }
      catch (Exception ex)
      {
        throw HRQ.A("CoreException", CKN.K(ex));
      }
    }

    /// <summary>
    /// Writes the result data.
    /// </summary>
    public void VV(Object b)
    {
      // The cast expects a CCU of HFe, not a single HFe as in the entity update task.
      CCU<HFe> results = (CCU<HFe>)b;
      // Results are walked from index 0 up to results.t(). For two results where the second
      // failed, the writes are: success true, CX, then success false, errorcode, errormessage, CX.
      for (int i = 0; i < results.t(); i++)
      {
        HFe result = results.oH(i);
        if (result.T)
        {
          D.WU("success", "true");
        }
        else
        {
          D.WU("success", "false");
          D.WU("errorcode", result.i);
          D.WU("errormessage", result.x);
        }
        // D.CX is called once per result, after that result's fields are written.
        D.CX();
      }
    }
    /// <summary>
    /// Gets the request object used to send the update.
    /// </summary>
    /// <returns>The request object.</returns>
    protected internal virtual HLL GetRequest()
    {
      // HLB and HLK override this to use HLL.i; the authorization argument still comes from the
      // virtual GetAuthorization.
      return HLL.g(s, GetAuthorization());
    }

    /// <summary>
    /// Gets the authorization data for the request.
    /// </summary>
    /// <returns>The authorization data.</returns>
    protected internal virtual HFD GetAuthorization()
    {
      // HFD.t is used here, whereas the entity update task uses HFD.g.
      return HFD.t(this);
    }

    /// <summary>
    /// Builds the request XML in two stages. It first fills one of four OrganizationRequest
    /// templates, then passes the result into the shared HHO.o template together with a name and a
    /// kind string, optionset or entity.
    /// </summary>
    private String GetRequestXml(CvN b)
    {
      // Every input is read up front. languageCode is read by its literal key, while the others
      // use HJO constants.
      String languageCode = b.CC("languageCode");
      String entityName = b.CC(HJO.I);
      String optionSetName = b.CC(HJO.Op);
      String Value = b.CC(HJO.Wn);
      String label = b.CC(HJO.WY);
      String xml2;
      // When RO.wX holds for entityName, the option-set path runs and entityName is not used
      // again. Otherwise the entity path runs and displayName is never read.
      if (RO.wX(entityName))
      {
        // optionset
        xml2 = "";
        // displayName is read only on this path, and it selects among three templates.
        String displayName = b.CC(HJO.Od);
        // When RO.wX holds for displayName, only an UpdateOptionValue request is built. It is
        // keyed by OptionSetName, carries Value as an int and Label as a localized label, and
        // sends MergeLabels as false.
        if (RO.wX(displayName))
        {
          xml2 = @"<c:OrganizationRequest i:type=""a:UpdateOptionValueRequest"">
                <a:Parameters>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>Value</b:key>
                    <b:value i:type=""d:int"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{2}</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>MergeLabels</b:key>
                    <b:value i:type=""d:boolean"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">false</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>OptionSetName</b:key>
                    <b:value i:type=""d:string"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{1}</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>Label</b:key>
                    <b:value i:type=""a:Label"">
                      <a:LocalizedLabels>
                        <a:LocalizedLabel>
                          <MetadataId i:nil=""true"" xmlns=""http://schemas.microsoft.com/xrm/2011/Metadata"" />
                          <HasChanged i:nil=""true"" xmlns=""http://schemas.microsoft.com/xrm/2011/Metadata"" />
                          <a:IsManaged i:nil=""true"" />
                          <a:Label>{4}</a:Label>
                          <a:LanguageCode>{3}</a:LanguageCode>
                        </a:LocalizedLabel>
                      </a:LocalizedLabels>
                      <a:UserLocalizedLabel i:nil=""true"" />
                    </b:value>
                  </a:KeyValuePairOfstringanyType>
                </a:Parameters>
                <a:RequestId i:nil=""true"" />
                <a:RequestName>UpdateOptionValue</a:RequestName>
              </c:OrganizationRequest>";
        }
        else
        {
          // Otherwise, when RO.wX holds for label, only an UpdateOptionSet request is built to
          // change the set's display name. When neither holds, the final branch emits both
          // requests back to back, the set request first and then the value request.
          if (RO.wX(label))
          {
            // In this template {0} is the display name, {1} the option set name and {3} the
            // language code. {2} and {4} are not used, and MergeLabels is sent as false.
            xml2 = @"<c:OrganizationRequest i:type=""a:UpdateOptionSetRequest"">
                <a:Parameters>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>OptionSet</b:key>
                    <b:value i:type=""d:OptionSetMetadata"" xmlns:d=""http://schemas.microsoft.com/xrm/2011/Metadata"">
                     <d:MetadataId i:nil=""true"" />
                     <d:HasChanged i:nil=""true"" />
                     <d:Description i:nil=""true"" />
                     <d:DisplayName>
                       <a:LocalizedLabels>
                         <a:LocalizedLabel>
                           <d:MetadataId i:nil=""true"" />
                           <d:HasChanged i:nil=""true"" />
                           <a:IsManaged i:nil=""true"" />
                           <a:Label>{0}</a:Label>
                           <a:LanguageCode>{3}</a:LanguageCode>
                         </a:LocalizedLabel>
                       </a:LocalizedLabels>
                       <a:UserLocalizedLabel i:nil=""true"" />
                      </d:DisplayName>
                    <d:IsCustomOptionSet i:nil=""true"" />
                    <d:IsCustomizable i:nil=""true"" />
                    <d:IsGlobal i:nil=""true"" />
                    <d:IsManaged i:nil=""true"" />
                    <d:Name>{1}</d:Name>
                    <d:OptionSetType i:nil=""true"" />
                    <d:IntroducedVersion i:nil=""true"" />
                    <d:Options />
                  </b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>MergeLabels</b:key>
                    <b:value i:type=""e:boolean"" xmlns:e=""http://www.w3.org/2001/XMLSchema"">false</b:value>
                  </a:KeyValuePairOfstringanyType>
                </a:Parameters>
                <a:RequestId i:nil=""true"" />
                <a:RequestName>UpdateOptionSet</a:RequestName>
              </c:OrganizationRequest>";
          }
          else
          {
            // both
            xml2 = @"<c:OrganizationRequest i:type=""a:UpdateOptionSetRequest"">
                <a:Parameters>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>OptionSet</b:key>
                    <b:value i:type=""d:OptionSetMetadata"" xmlns:d=""http://schemas.microsoft.com/xrm/2011/Metadata"">
                     <d:MetadataId i:nil=""true"" />
                     <d:HasChanged i:nil=""true"" />
                     <d:Description i:nil=""true"" />
                     <d:DisplayName>
                       <a:LocalizedLabels>
                         <a:LocalizedLabel>
                           <d:MetadataId i:nil=""true"" />
                           <d:HasChanged i:nil=""true"" />
                           <a:IsManaged i:nil=""true"" />
                           <a:Label>{0}</a:Label>
                           <a:LanguageCode>{3}</a:LanguageCode>
                         </a:LocalizedLabel>
                       </a:LocalizedLabels>
                       <a:UserLocalizedLabel i:nil=""true"" />
                      </d:DisplayName>
                    <d:IsCustomOptionSet i:nil=""true"" />
                    <d:IsCustomizable i:nil=""true"" />
                    <d:IsGlobal i:nil=""true"" />
                    <d:IsManaged i:nil=""true"" />
                    <d:Name>{1}</d:Name>
                    <d:OptionSetType i:nil=""true"" />
                    <d:IntroducedVersion i:nil=""true"" />
                    <d:Options />
                  </b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>MergeLabels</b:key>
                    <b:value i:type=""e:boolean"" xmlns:e=""http://www.w3.org/2001/XMLSchema"">false</b:value>
                  </a:KeyValuePairOfstringanyType>
                </a:Parameters>
                <a:RequestId i:nil=""true"" />
                <a:RequestName>UpdateOptionSet</a:RequestName>
              </c:OrganizationRequest><c:OrganizationRequest i:type=""a:UpdateOptionValueRequest"">
                <a:Parameters>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>Value</b:key>
                    <b:value i:type=""d:int"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{2}</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>MergeLabels</b:key>
                    <b:value i:type=""d:boolean"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">false</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>OptionSetName</b:key>
                    <b:value i:type=""d:string"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{1}</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>Label</b:key>
                    <b:value i:type=""a:Label"">
                      <a:LocalizedLabels>
                        <a:LocalizedLabel>
                          <MetadataId i:nil=""true"" xmlns=""http://schemas.microsoft.com/xrm/2011/Metadata"" />
                          <HasChanged i:nil=""true"" xmlns=""http://schemas.microsoft.com/xrm/2011/Metadata"" />
                          <a:IsManaged i:nil=""true"" />
                          <a:Label>{4}</a:Label>
                          <a:LanguageCode>{3}</a:LanguageCode>
                        </a:LocalizedLabel>
                      </a:LocalizedLabels>
                      <a:UserLocalizedLabel i:nil=""true"" />
                    </b:value>
                  </a:KeyValuePairOfstringanyType>
                </a:Parameters>
                <a:RequestId i:nil=""true"" />
                <a:RequestName>UpdateOptionValue</a:RequestName>
              </c:OrganizationRequest>";
          }
        }
        // All five values pass through SecurityElement.Escape before filling the slots, so a label
        // of A & B is sent as A &amp; B and a double quote becomes &quot;. The slot order is
        // shared by all three option-set templates: {0} display name, {1} option set name, {2}
        // value, {3} language code, {4} label.
        xml2 = RO.so(xml2, SecurityElement.Escape(displayName), SecurityElement.Escape(optionSetName),
          SecurityElement.Escape(Value), SecurityElement.Escape(languageCode), SecurityElement.Escape(label));
        // The option-set request goes into the HHO.o template with the option set name and the
        // literal kind optionset.
        return RO.so(HHO.o, optionSetName, xml2, "optionset");
      }
      else
      {
        // entity
        xml2 = @"<c:OrganizationRequest i:type=""a:UpdateOptionValueRequest"">
                <a:Parameters>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>Value</b:key>
                    <b:value i:type=""d:int"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{2}</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>MergeLabels</b:key>
                    <b:value i:type=""d:boolean"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">false</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>EntityLogicalName</b:key>
                    <b:value i:type=""d:string"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{0}</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>AttributeLogicalName</b:key>
                    <b:value i:type=""d:string"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{1}</b:value>
                  </a:KeyValuePairOfstringanyType>
                  <a:KeyValuePairOfstringanyType>
                    <b:key>Label</b:key>
                    <b:value i:type=""a:Label"">
                      <a:LocalizedLabels>
                        <a:LocalizedLabel>
                          <MetadataId i:nil=""true"" xmlns=""http://schemas.microsoft.com/xrm/2011/Metadata"" />
                          <HasChanged i:nil=""true"" xmlns=""http://schemas.microsoft.com/xrm/2011/Metadata"" />
                          <a:IsManaged i:nil=""true"" />
                          <a:Label>{3}</a:Label>
                          <a:LanguageCode>{4}</a:LanguageCode>
                        </a:LocalizedLabel>
                      </a:LocalizedLabels>
                      <a:UserLocalizedLabel i:nil=""true"" />
                    </b:value>
                  </a:KeyValuePairOfstringanyType>
                </a:Parameters>
                <a:RequestId i:nil=""true"" />
                <a:RequestName>UpdateOptionValue</a:RequestName>
              </c:OrganizationRequest>";
        // In the entity template {0} is the entity logical name and {1} the attribute logical
        // name, taken from the option set name input. {2} is the value, {3} the label and {4} the
        // language code, so the last two are in reverse order from the option-set templates. Only
        // the label goes through SecurityElement.Escape on this path.
        xml2 = RO.so(xml2, entityName, optionSetName, Value, SecurityElement.Escape(label), languageCode);
        // The wrapper receives the entity name instead of the option set name, together with the
        // literal kind entity.
        return RO.so(HHO.o, entityName, xml2, "entity");
      }
    }
  }
}
