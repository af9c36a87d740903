/*
 * Creates a global Picklist option set with one option. BuildRequest nests three templates (the
 * option, the CreateOptionSet request, then HHO.o), and a passes the result, with the
 * Organization.svc address, to the client from FW. VV turns a list of results into output fields.
 * HHB and HHN only change which HLL factory FW calls.
 */
using System;
using System.Data.CData;
using cdata.util;
using cdata.db;
using System.Xml.CData;

namespace brabetix {
	internal class HHK : HHO, CJ, HHC {
		/// <summary>
		/// Returns null, whereas HHw.T returns an rsb:info block.
		/// </summary>
		public string T() {
			string info=null;
			return info;
		}

		/// <summary>
		/// base.i(input) runs first, then the client is created and the request built. Any
		/// exception on the way, including one from client.oV, is rethrown as the result of HRQ.A
		/// under the "CoreException" key.
		/// </summary>
		public void a(CvN input) {
			base.i(input);
			try {
				HLL client=FW();

				string request=BuildRequest(input);
				// The URL is built by plain concatenation, so if s.Cn(HJO.A) ends with a slash the
				// URL gets two slashes in a row.
				string url=s.Cn(HJO.A)+"/XRMServices/2011/Organization.svc";
				client.oV(url, request);
			} catch (System.Exception ex) {
				throw HRQ.A("CoreException", CKN.K(ex), new object[0]);
			}
		}

		/// <summary>
		/// Expects a CCU&lt;HFe&gt;; any other object makes the cast throw InvalidCastException.
		/// For each element, result.T true writes only success=true, while false also writes
		/// errorcode from result.i and errormessage from result.x; this.D.CX() follows each
		/// element. HHw.VV takes a single HFe instead.
		/// </summary>
		public void VV(object response) {
			CCU<HFe> results=(CCU<HFe>)response;
			for (int index=0; index<results.t(); index++) {
				HFe result=results.oH(index);
				if (result.T) {
					this.D.WU("success", "true");
				} else {
					this.D.WU("success", "false");
					this.D.WU("errorcode", result.i);
					this.D.WU("errormessage", result.x);
				}
				this.D.CX();
			}
		}
		/// <summary>
		/// Virtual so that HHB and HHN can use HLL.i instead of HLL.g, with the same handler from
		/// M().
		/// </summary>
		protected internal virtual HLL FW() {
			HLL client=HLL.g(s, M());
			return client;
		}
		/// <summary>
		/// Uses HFD.t(this), where HHw uses HFD.d(this).
		/// </summary>
		protected internal virtual HFD M() {
			HFD handler=HFD.t(this);
			return handler;
		}

		/// <summary>
		/// SecurityElement.Escape replaces &amp;, &lt;, &gt;, quote and apostrophe with XML
		/// entities, so a label "A &amp; B" is sent as "A &amp;amp; B"; a null input stays null.
		/// </summary>
		private string BuildRequest(CvN input) {
			string languageCode=input.CC("languageCode");
			string optionSetName=input.CC(HJO.OJ);
			string displayName=System.Security.SecurityElement.Escape(input.CC(HJO.Op));
			string optionValue=input.CC(HJO.Wn);
			string optionLabel=System.Security.SecurityElement.Escape(input.CC(HJO.WY));
			string optionDescription=System.Security.SecurityElement.Escape(input.CC(HJO.Om));
			string optionTemplate="                <c:OptionMetadata>\n                  <c:MetadataId i:nil=\"true\" />\n                  <c:HasChanged i:nil=\"true\" />\n                  <c:Description>\n                    <a:LocalizedLabels>\n                      <a:LocalizedLabel>\n                        <c:MetadataId i:nil=\"true\" />\n                        <c:HasChanged i:nil=\"true\" />\n                        <a:IsManaged i:nil=\"true\" />\n                        <a:Label>{3}</a:Label>\n                        <a:LanguageCode>{1}</a:LanguageCode>\n                      </a:LocalizedLabel>\n                    </a:LocalizedLabels>\n                    <a:UserLocalizedLabel i:nil=\"true\" />\n                  </c:Description>\n                  <c:IsManaged i:nil=\"true\" />\n                  <c:Label>\n                    <a:LocalizedLabels>\n                      <a:LocalizedLabel>\n                        <c:MetadataId i:nil=\"true\" />\n                        <c:HasChanged i:nil=\"true\" />\n                        <a:IsManaged i:nil=\"true\" />\n                        <a:Label>{0}</a:Label>\n                        <a:LanguageCode>{1}</a:LanguageCode>\n                      </a:LocalizedLabel>\n                    </a:LocalizedLabels>\n                    <a:UserLocalizedLabel i:nil=\"true\" />\n                  </c:Label>\n                  <c:Value>{2}</c:Value>\n                </c:OptionMetadata>";
			string option,organizationRequest,envelope;
			// Each slot matches the template placeholder of the same number: {0} label, {1}
			// language code (used for both label and description), {2} value, {3} description.
			string[] args=new string[4];
			args[0]=optionLabel;
			args[1]=languageCode;
			args[2]=optionValue;
			args[3]=optionDescription;
			// The label, description and display name are XML-escaped above; the other input
			// values are placed into the XML as they are.
			option=RO.so(optionTemplate, args);
			// The option set is marked global with type Picklist. The request name is
			// CreateOptionSet and the declared type CreateOptionSetRequest.
			string requestTemplate="<c:OrganizationRequest i:type=\"a:CreateOptionSetRequest\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>OptionSet</b:key>\n            <b:value i:type=\"c:OptionSetMetadata\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">\n              <c:MetadataId i:nil=\"true\" />\n              <c:HasChanged i:nil=\"true\" />\n              <c:Description i:nil=\"true\" />\n              <c:DisplayName>\n                <a:LocalizedLabels>\n                  <a:LocalizedLabel>\n                    <c:MetadataId i:nil=\"true\" />\n                    <c:HasChanged i:nil=\"true\" />\n                    <a:IsManaged i:nil=\"true\" />\n                    <a:Label>{1}</a:Label>\n                    <a:LanguageCode>{2}</a:LanguageCode>\n                  </a:LocalizedLabel>\n                </a:LocalizedLabels>\n                <a:UserLocalizedLabel i:nil=\"true\" />\n              </c:DisplayName>\n              <c:IsCustomOptionSet i:nil=\"true\" />\n              <c:IsCustomizable i:nil=\"true\" />\n              <c:IsGlobal>true</c:IsGlobal>\n              <c:IsManaged i:nil=\"true\" />\n              <c:Name>{0}</c:Name>\n              <c:OptionSetType>Picklist</c:OptionSetType>\n              <c:IntroducedVersion i:nil=\"true\" />\n              <c:Options>\n{3}\n              </c:Options>\n            </b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>CreateOptionSet</a:RequestName>\n      </c:OrganizationRequest>";
			// A fresh array is built for each template: {0} option set name, {1} display name, {2}
			// language code, {3} the option XML from above.
			args=new string[4];
			args[0]=optionSetName;
			args[1]=displayName;
			args[2]=languageCode;
			args[3]=option;
			organizationRequest=RO.so(requestTemplate, args);
			string envelopeTemplate=HHO.o;
			// The envelope gets the option set name, the organization request and the literal
			// "optionset".
			args=new string[3];
			args[0]=optionSetName;
			args[1]=organizationRequest;
			args[2]="optionset";
			envelope=RO.so(envelopeTemplate, args);
			return envelope;
		}
	}

	/// <summary>
	/// Shares everything with HHK except FW, which uses HLL.i.
	/// </summary>
	internal class HHB : HHK {
		protected internal override HLL FW() {
			HLL client=HLL.i(s, M());
			return client;
		}
	}

	/// <summary>
	/// Same override as HHB.
	/// </summary>
	internal class HHN : HHK {
		protected internal override HLL FW() {
			HLL client=HLL.i(s, M());
			return client;
		}
	}
}
