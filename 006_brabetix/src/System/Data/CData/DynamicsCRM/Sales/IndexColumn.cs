/*
 * Adds an option value through an InsertOptionValue SOAP request to the organization service at
 * the HJO.A address. The outcome is reported as a row holding success and, on failure, an error
 * code and message. With no entity name the request targets a global option set; otherwise it
 * targets an entity attribute's option set. Subclasses change only how the API object is created,
 * through the virtual CreateApi, and keep the request building and reply handling.
 */
using System;
using System.Security;
using System.Data.CData.JSON;
using System.Data.CData.DynamicsCRM.Core;
using System.Data.CData.DynamicsCRM.Services;
using brabetix;


namespace System.Data.CData.DynamicsCRM.Sales {
    internal class SetGlobalValueSetValue : HHO, CJ, HHC {
        /// <summary>
        /// Returns null, so this operation provides no descriptor of inputs or outputs.
        /// </summary>
        public string T() {
            string result = null;
            return result;
        }

        /// <summary>
        /// Every exception is rewrapped as CoreException with CKN.K(e), including one thrown while
        /// the request body is built.
        /// </summary>
        public void a(CvN itrans) {
            i(itrans);
            try {
                HLL api = this.CreateApi();
                string request = GetRequestBody(itrans);
                string url = s.Cn(HJO.A) + "/XRMServices/2011/Organization.svc";
                api.oV(url, request);
            }
            catch (Exception e) {
                throw HRQ.A("CoreException", CKN.K(e));
            }
        }

        /// <summary>
        /// On success only success=true is written. Otherwise the row carries success=false, with
        /// r.i as errorcode and r.x as errormessage.
        /// </summary>
        public void VV(object o) {
            HFe r = (HFe)o;
            if (r.T) {
                this.D.WU("success", "true");
            } else {
                this.D.WU("success", "false");
                this.D.WU("errorcode", r.i);
                this.D.WU("errormessage", r.x);
            }
            this.D.CX();
        }

        /// <summary>
        /// The base version uses HLL.g; SetOptionSetValue and SetPicklistValue override it to use
        /// HLL.i and still take their handler from CreateHandler.
        /// </summary>
        protected internal virtual HLL CreateApi() {
            HLL api = HLL.g(s, CreateHandler());
            return api;
        }

        /// <summary>
        /// Virtual so a subclass can supply another handler; CreateApi calls it each time an API is
        /// built.
        /// </summary>
        protected internal virtual HFD CreateHandler() {
            HFD handler = HFD.g(this);
            return handler;
        }

        /// <summary>
        /// A non-empty entity name selects the attribute template, where optionSetName fills
        /// AttributeLogicalName. An empty or missing one selects optionSetTemplate, where it fills
        /// OptionSetName. Every value goes through SecurityElement.Escape, which replaces &lt;,
        /// &gt;, &amp;, quotes and apostrophes with XML entities, so a label A&amp;B is sent as
        /// A&amp;amp;B.
        /// </summary>
        private string GetRequestBody(CvN itrans) {
            string languageCode = itrans.CC("languageCode");
            string entityName = itrans.CC(HJO.I);
            string optionSetName = itrans.CC(HJO.OJ);
            string value = itrans.CC(HJO.Wn);
            string valueLabel = itrans.CC(HJO.WY);
            string request;
            if (!RO.wX(entityName)) {
                string attributeTemplate = "  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:InsertOptionValueRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>Label</b:key>\n            <b:value i:type=\"a:Label\">\n              <a:LocalizedLabels>\n                <a:LocalizedLabel>\n                  <MetadataId i:nil=\"true\" xmlns=\"http://schemas.microsoft.com/xrm/2011/Metadata\" />\n                  <HasChanged i:nil=\"true\" xmlns=\"http://schemas.microsoft.com/xrm/2011/Metadata\" />\n                  <a:IsManaged i:nil=\"true\" />\n                  <a:Label>{2}</a:Label>\n                  <a:LanguageCode>{4}</a:LanguageCode>\n                </a:LocalizedLabel>\n              </a:LocalizedLabels>\n              <a:UserLocalizedLabel i:nil=\"true\" />\n            </b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>EntityLogicalName</b:key>\n            <b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{0}</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>AttributeLogicalName</b:key>\n            <b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{1}</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>Value</b:key>\n            <b:value i:type=\"c:int\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{3}</b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>InsertOptionValue</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
                // The array order lines up with the numbered placeholders: entity, attribute,
                // label, value, language code. The value lands in a c:int element, and neither it
                // nor the language code is checked here to be numeric.
                request = RO.so(attributeTemplate, new string[] { SecurityElement.Escape(entityName), SecurityElement.Escape(optionSetName), SecurityElement.Escape(valueLabel), SecurityElement.Escape(value), SecurityElement.Escape(languageCode) });
            } else {
                // Four values, because the global template has no entity: option set name, label,
                // value, language code.
                request = RO.so(optionSetTemplate, new string[] { SecurityElement.Escape(optionSetName), SecurityElement.Escape(valueLabel), SecurityElement.Escape(value), SecurityElement.Escape(languageCode) });
            }
            return request;
        }

        /// <summary>
        /// Protected internal, so subclasses see the same template; it is the counterpart of the
        /// attribute template without the entity and attribute keys.
        /// </summary>
        protected internal string optionSetTemplate = "  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:InsertOptionValueRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>Label</b:key>\n            <b:value i:type=\"a:Label\">\n              <a:LocalizedLabels>\n                <a:LocalizedLabel>\n                  <MetadataId i:nil=\"true\" xmlns=\"http://schemas.microsoft.com/xrm/2011/Metadata\" />\n                  <HasChanged i:nil=\"true\" xmlns=\"http://schemas.microsoft.com/xrm/2011/Metadata\" />\n                  <a:IsManaged i:nil=\"true\" />\n                  <a:Label>{1}</a:Label>\n                  <a:LanguageCode>{3}</a:LanguageCode>\n                </a:LocalizedLabel>\n              </a:LocalizedLabels>\n              <a:UserLocalizedLabel i:nil=\"true\" />\n            </b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>OptionSetName</b:key>\n            <b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{0}</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>Value</b:key>\n            <b:value i:type=\"c:int\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{2}</b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>InsertOptionValue</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";

        public SetGlobalValueSetValue() {
        }
    }

    /// <summary>
    /// Behaves like the base class except that CreateApi uses HLL.i.
    /// </summary>
    internal class SetOptionSetValue : SetGlobalValueSetValue {
        protected internal override HLL CreateApi() {
            HLL api = HLL.i(s, CreateHandler());
            return api;
        }

        public SetOptionSetValue() {
        }
    }

    /// <summary>
    /// Same override as SetOptionSetValue; the two classes differ only in name.
    /// </summary>
    internal class SetPicklistValue : SetGlobalValueSetValue {
        protected internal override HLL CreateApi() {
            HLL api = HLL.i(s, CreateHandler());
            return api;
        }

        public SetPicklistValue() {
        }
    }
}
