/*
 * Builds the body of a CreateAttribute request that adds a picklist, state or status attribute,
 * with its option set, to an entity. The body is passed, with the Organization.svc address, to the
 * client from Fo. BuildRequest nests templates from the inside out: each option in bnw, the
 * options in e, the option set in bnu or bnv, the attribute in c, and last the Execute body in M.
 * VV turns the single result into output fields. HHa and HHm only switch the HLL factory that Fo
 * uses.
 */
using System;
using System.Data.CData;
using cdata.util;
using cdata.db;
using System.Xml.CData;

namespace brabetix {
	internal class HHw : HHO, CJ, HHC {
		/// <summary>
		/// Returns an rsb:info block built from three fragments: a description of the optionset
		/// table's post method and a wildcard input.
		/// </summary>
		public string T() {
			CDB builder=new CDB();
			builder.mI("<rsb:info       desc='Executes the optionset table&apos;s post method.'>");
			builder.mI("<input name='*' desc='Inputs may vary for various operations.' />");
			builder.mI("</rsb:info>");
			string info=builder.ToString();
			return info;
		}

		/// <summary>
		/// Runs base.i(input) first, then gets the client from Fo, builds the request and passes it
		/// with the URL to client.oV. Any exception is rethrown as the result of HRQ.A with the
		/// "CoreException" key.
		/// </summary>
		public void a(CvN input) {
			base.i(input);
			try {
				HLL client=Fo();

				string request=BuildRequest(input);
				string url=s.Cn(HJO.A)+"/XRMServices/2011/Organization.svc";
				client.oV(url, request);
			} catch (System.Exception ex) {
				throw HRQ.A("CoreException", CKN.K(ex), new object[0]);
			}
		}
		/// <summary>
		/// Virtual so that HHa and HHm can use HLL.i instead of HLL.g; every variant passes x().
		/// </summary>
		protected internal virtual HLL Fo() {
			HLL client=HLL.g(s, x());
			return client;
		}
		/// <summary>
		/// Uses HFD.d(this), where HHK uses HFD.t(this).
		/// </summary>
		protected internal virtual HFD x() {
			HFD handler=HFD.d(this);
			return handler;
		}

		/// <summary>
		/// Takes one HFe, not a collection as HHK.VV does; any other object makes the cast throw.
		/// success is always written, errorcode and errormessage only when result.T is false, and
		/// this.D.CX() is called once at the end.
		/// </summary>
		public void VV(object response) {
			HFe result=(HFe)response;
			if (result.T) {
				this.D.WU("success", "true");
			} else {
				this.D.WU("success", "false");
				this.D.WU("errorcode", result.i);
				this.D.WU("errormessage", result.x);
			}
			this.D.CX();
		}

		/// <summary>
		/// Depending on RO.wX(entityCount), reads either one row of scalar inputs through CC or a
		/// range of indexed rows through WT. In both paths the entity name, attribute type, display
		/// name and name come from a single row. Only the display name, labels and descriptions are
		/// XML-escaped; option values, names and the entity name go in as they are.
		/// </summary>
		private string BuildRequest(CvN input) {
			string entityCount=input.CC("entitycount");
			string languageCode=input.CC("languageCode");
			string entityName,attributeType,displayName,name,optionSet;
			string[] args;
			if (RO.wX(entityCount)) {
				entityName=input.CC(HJO.I);
				attributeType=input.CC(HJO.On);
				displayName=System.Security.SecurityElement.Escape(input.CC(HJO.Op));
				name=input.CC(HJO.OJ);
				string optionValue=input.CC(HJO.Wn);
				string optionLabel=System.Security.SecurityElement.Escape(input.CC(HJO.WY));
				// When RO.K on the Wb input is true, the attribute points to a global option set
				// by name only (bnv: IsGlobal true, nil type, empty Options). Otherwise a local
				// set (bnu, IsGlobal false) is built around a single option.
				if (RO.K(input.CC(HJO.Wb), false)) {
					args=new string[1];
					args[0]=name;
					optionSet=RO.so(bnv, args);
				} else {
					args=new string[4];
					args[0]=optionLabel;
					args[1]=languageCode;
					args[2]=optionValue;
					// This path reads no description input, so the option's Description element is
					// filled with an empty string.
					args[3]="";
					string option=RO.so(bnw, args);
					args=new string[1];
					args[0]=option;
					string options=RO.so(e, args);
					args=new string[5];
					args[0]=GetOptionSetType(attributeType);
					args[1]=options;
					args[2]=displayName;
					args[3]=languageCode;
					args[4]=name;
					optionSet=RO.so(bnu, args);
				}
			} else {
				// Rows startIndex through startIndex+count-1 become options. For example,
				// entitystartindex 2 and entitycount 3 use rows 2, 3 and 4, while the entity name,
				// type, display name and name come from row 2 only. With a count of 0 the loop
				// never runs and the Options element holds only whitespace.
				int count=RO.x(input.CC("entitycount"), 0);
				int startIndex=RO.x(input.CC("entitystartindex"), 0);
				entityName=input.WT(HJO.I, startIndex);
				attributeType=input.WT(HJO.On, startIndex);
				displayName=System.Security.SecurityElement.Escape(input.WT(HJO.Op, startIndex));
				name=input.WT(HJO.OJ, startIndex);
				CDB optionList=new CDB();
				for (int index=startIndex; index<startIndex+count; index++) {
					string optionDescription=System.Security.SecurityElement.Escape(input.WT(HJO.Om, index));
					string optionValue=input.WT(HJO.Wn, index);
					string optionLabel=System.Security.SecurityElement.Escape(input.WT(HJO.WY, index));
					args=new string[4];
					args[0]=optionLabel;
					args[1]=languageCode;
					args[2]=optionValue;
					args[3]=optionDescription;
					string option=RO.so(bnw, args);
					optionList.mI(option);
				}
				args=new string[1];
				args[0]=optionList.ToString();
				string options=RO.so(e, args);
				args=new string[5];
				args[0]=GetOptionSetType(attributeType);
				args[1]=options;
				args[2]=displayName;
				args[3]=languageCode;
				args[4]=name;
				optionSet=RO.so(bnu, args);
			}
			// Slots for template c: {0} the option set type as AttributeType, {1} the ...Type name
			// inside AttributeTypeName, {2} display name, {3} language code, {4} and {5} both the
			// name, so LogicalName and SchemaName are equal, and {6} the option set XML.
			args=new string[7];
			args[0]=GetOptionSetType(attributeType);
			args[1]=GetAttributeTypeName(attributeType);
			args[2]=displayName;
			args[3]=languageCode;
			args[4]=name;
			args[5]=name;
			args[6]=optionSet;
			string attribute=RO.so(c, args);
			// M receives the metadata type for the i:type of the Attribute value, the entity name,
			// and the attribute XML. For attributeType "status" that i:type becomes
			// c:StatusAttributeMetadata.
			args=new string[3];
			args[0]=GetMetadataType(attributeType);
			args[1]=entityName;
			args[2]=attribute;
			string request=RO.so(M, args);
			return request;
		}

		/// <summary>
		/// The three mapping methods test the same three values in the same order and must be kept
		/// in step. An unmatched attributeType gives "" from each, so AttributeType and the type
		/// name are empty and the i:type is just "c:".
		/// </summary>
		private string GetOptionSetType(string attributeType) {
			string result;
			if (RO.sQ(attributeType, "picklist")) {
				result = "Picklist";
			} else if (RO.sQ(attributeType, "state")) {
				result = "State";
			} else if (RO.sQ(attributeType, "status")) {
				result = "Status";
			} else {
				result = "";
			}
			return result;
		}
		private string GetAttributeTypeName(string attributeType) {
			string result;
			if (RO.sQ(attributeType, "picklist")) {
				result = "PicklistType";
			} else if (RO.sQ(attributeType, "state")) {
				result = "StateType";
			} else if (RO.sQ(attributeType, "status")) {
				result = "StatusType";
			} else {
				result = "";
			}
			return result;
		}
		private string GetMetadataType(string attributeType) {
			string result;
			if (RO.sQ(attributeType, "picklist")) {
				result = "PicklistAttributeMetadata";
			} else if (RO.sQ(attributeType, "state")) {
				result = "StateAttributeMetadata";
			} else if (RO.sQ(attributeType, "status")) {
				result = "StatusAttributeMetadata";
			} else {
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Execute body for CreateAttribute: {0} metadata type, {1} entity name, {2} attribute XML.
		/// </summary>
		protected internal readonly string M="  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:CreateAttributeRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>Attribute</b:key>\n            <b:value i:type=\"c:{0}\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">\n{2}\n            </b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>EntityName</b:key>\n            <b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{1}</b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>CreateAttribute</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
		protected internal readonly string c="              <c:MetadataId i:nil=\"true\" />\n              <c:HasChanged i:nil=\"true\" />\n              <c:AttributeOf i:nil=\"true\" />\n              <c:AttributeType>{0}</c:AttributeType>\n              <c:CanBeSecuredForCreate i:nil=\"true\" />\n              <c:CanBeSecuredForRead i:nil=\"true\" />\n              <c:CanBeSecuredForUpdate i:nil=\"true\" />\n              <c:CanModifyAdditionalSettings i:nil=\"true\" />\n              <c:ColumnNumber i:nil=\"true\" />\n              <c:DeprecatedVersion i:nil=\"true\" />\n              <c:Description i:nil=\"true\" />\n              <c:DisplayName>\n                <a:LocalizedLabels>\n                  <a:LocalizedLabel>\n                    <c:MetadataId i:nil=\"true\" />\n                    <c:HasChanged i:nil=\"true\" />\n                    <a:IsManaged i:nil=\"true\" />\n                    <a:Label>{2}</a:Label>\n                    <a:LanguageCode>{3}</a:LanguageCode>\n                  </a:LocalizedLabel>\n                </a:LocalizedLabels>\n                <a:UserLocalizedLabel i:nil=\"true\" />\n              </c:DisplayName>\n              <c:EntityLogicalName i:nil=\"true\" />\n              <c:IsAuditEnabled i:nil=\"true\" />\n              <c:IsCustomAttribute i:nil=\"true\" />\n              <c:IsCustomizable i:nil=\"true\" />\n              <c:IsManaged i:nil=\"true\" />\n              <c:IsPrimaryId i:nil=\"true\" />\n              <c:IsPrimaryName i:nil=\"true\" />\n              <c:IsRenameable i:nil=\"true\" />\n              <c:IsSecured i:nil=\"true\" />\n              <c:IsValidForAdvancedFind i:nil=\"true\" />\n              <c:IsValidForCreate i:nil=\"true\" />\n              <c:IsValidForRead i:nil=\"true\" />\n              <c:IsValidForUpdate i:nil=\"true\" />\n              <c:LinkedAttributeId i:nil=\"true\" />\n              <c:LogicalName>{4}</c:LogicalName>\n              <c:RequiredLevel i:nil=\"true\" />\n              <c:SchemaName>{5}</c:SchemaName>\n              <c:AttributeTypeName xmlns:d=\"http://schemas.microsoft.com/xrm/2013/Metadata\">\n                <d:Value>{1}</d:Value>\n              </c:AttributeTypeName>\n              <c:IntroducedVersion i:nil=\"true\" />\n              <c:SourceType i:nil=\"true\" />\n              <c:DefaultFormValue i:nil=\"true\" />\n{6}\n              <c:FormulaDefinition i:nil=\"true\" />\n              <c:SourceTypeMask i:nil=\"true\" />";
		/// <summary>
		/// Local option set: {0} type, {1} the Options block from e, {2} display name, {3} language
		/// code, {4} name.
		/// </summary>
		protected internal readonly string bnu="              <c:OptionSet>\n                <c:MetadataId i:nil=\"true\" />\n                <c:HasChanged i:nil=\"true\" />\n                <c:Description i:nil=\"true\" />\n                <c:DisplayName>\n                  <a:LocalizedLabels>\n                    <a:LocalizedLabel>\n                      <c:MetadataId i:nil=\"true\"/>\n                      <c:HasChanged i:nil=\"true\"/>\n                      <a:IsManaged i:nil=\"true\"/>\n                      <a:Label>{2}</a:Label>\n                      <a:LanguageCode>{3}</a:LanguageCode>\n                    </a:LocalizedLabel>\n                  </a:LocalizedLabels>\n                  <a:UserLocalizedLabel i:nil=\"true\"/>\n                </c:DisplayName>\n                <c:IsCustomOptionSet i:nil=\"true\" />\n                <c:IsCustomizable i:nil=\"true\" />\n                <c:IsGlobal>false</c:IsGlobal>\n                <c:IsManaged i:nil=\"true\" />\n                <c:Name>{4}</c:Name>\n                <c:OptionSetType>{0}</c:OptionSetType>\n                <c:IntroducedVersion i:nil=\"true\" />\n{1}\n              </c:OptionSet>";
		/// <summary>
		/// Refers to an existing global option set; only {0}, the name, is filled in.
		/// </summary>
		protected internal readonly string bnv="              <c:OptionSet>\n                <c:MetadataId i:nil=\"true\" />\n                <c:HasChanged i:nil=\"true\" />\n                <c:Description i:nil=\"true\" />\n                <c:DisplayName i:nil=\"true\" />\n                <c:IsCustomOptionSet i:nil=\"true\" />\n                <c:IsCustomizable i:nil=\"true\" />\n                <c:IsGlobal>true</c:IsGlobal>\n                <c:IsManaged i:nil=\"true\" />\n                <c:Name>{0}</c:Name>\n                <c:OptionSetType i:nil=\"true\" />\n                <c:IntroducedVersion i:nil=\"true\" />\n                <c:Options />\n              </c:OptionSet>";
		protected internal readonly string e="                <c:Options>\n{0}\n                </c:Options>";
		/// <summary>
		/// One option: {0} label, {1} language code, {2} value, {3} description as plain text.
		/// HHK's option template instead wraps the description in localized labels.
		/// </summary>
		protected internal readonly string bnw="                  <c:OptionMetadata>\n                    <c:MetadataId i:nil=\"true\" />\n                    <c:HasChanged i:nil=\"true\" />\n                    <c:Description>{3}</c:Description>\n                    <c:IsManaged i:nil=\"true\" />\n                    <c:Label>\n                      <a:LocalizedLabels>\n                        <a:LocalizedLabel>\n                          <c:MetadataId i:nil=\"true\" />\n                          <c:HasChanged i:nil=\"true\" />\n                          <a:IsManaged i:nil=\"true\" />\n                          <a:Label>{0}</a:Label>\n                          <a:LanguageCode>{1}</a:LanguageCode>\n                        </a:LocalizedLabel>\n                      </a:LocalizedLabels>\n                      <a:UserLocalizedLabel i:nil=\"true\" />\n                    </c:Label>\n                    <c:Value>{2}</c:Value>\n                  </c:OptionMetadata>";
	}

	/// <summary>
	/// Shares all request building with HHw; only Fo changes, to HLL.i.
	/// </summary>
	internal class HHa : HHw {
		protected internal override HLL Fo() {
			HLL client=HLL.i(s, x());
			return client;
		}
	}

	/// <summary>
	/// Same override as HHa.
	/// </summary>
	internal class HHm : HHw {
		protected internal override HLL Fo() {
			HLL client=HLL.i(s, x());
			return client;
		}
	}
}
