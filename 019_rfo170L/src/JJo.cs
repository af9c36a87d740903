/*
 * Converts leads through a SOAP convertLead call and turns each result in the reply into an output
 * row. V first checks the first lead's convertedstatus and leadid. It then takes the session
 * either from the sessionid and serverurl inputs or through the inherited login step y, and builds
 * one leadConverts element per index starting at 1. The reply is parsed by a Jx reader that is
 * given this instance. OR, the cG member, appends each parsed result to results, and V afterwards
 * copies every stored LeadConvertResult to the output.
 */
namespace rfo170L {
	internal class JJo : Jcd, cm, cG {

		public string R() {
			// The descriptor marks per-lead inputs with a trailing '#' for indexed values and
			// appends Jcd.o just before the closing tag.
			string info = ("<rsb:info desc='Converts a Lead into an Account, Contact, or (optionally) an Opportunity. '><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='convertedstatus#' desc='Valid LeadStatus value for a converted lead.' /><input name='donotcreateopportunity#' desc='Specifies whether to create an Opportunity during lead conversion (FALSE, the default) or not (TRUE). Set this flag to TRUE only if you do not want to create an opportunity from the lead. An opportunity is created by default.' values='FALSE,TRUE' default='FALSE'/><input name='leadid#' desc='Id of the Lead to be converted.' /><input name='opportunityname#' desc='Name of the opportunity to create. If no name is specified, then this value defaults to the company name of the lead. The maximum length of this field is 80 characters. If doNotCreateOpportunity argument is true, then no Opportunity is created and this field must be left blank; otherwise, an error is returned.' /><input name='overwriteleadsource#' desc='Specifies whether to overwrite the LeadSource field on the target Contact object with the contents of the LeadSource field in the source Lead object (TRUE), or not (FALSE, the default).' values='FALSE,TRUE' default='FALSE' /><input name='ownerid#' desc='Id of the user currently owning the Lead.' /><input name='sendnotificationemail#' desc='Specifies whether to send a notification email to the owner specified in the ownerId (TRUE) or not (FALSE, the default).' values='FALSE,TRUE' default='FALSE' /><output name='accountid' desc='Id of the newly created Account.' /><output name='contactid' desc='Id of the newly created Contact.' /><output name='leadid' desc='Id of the converted Lead.' /><output name='opportunityid' desc='Id of the newly created Opportunity.' /><output name='success' desc='Success (true) or failure (false) of the conversion.' />" + Jcd.o + "</rsb:info>");
			return info;
		}

		public void V(cQo context) {
			bool flag;
			flag = !po.x();
			if (!flag) {
				po.ac(context, null);
			}
			// Only index 1 is checked, so a request whose first lead has both values passes even
			// if later indexes lack them.
			flag = !po.eX(context.WY("convertedstatus#1"));
			if (!flag) {
				throw JmH.d("QueryException", "The 'convertedstatus' input attribute must be specified.");
			}
			flag = !po.eX(context.WY("leadid#1"));
			if (!flag) {
				throw JmH.d("QueryException", "The 'leadid' input attribute must be specified.");
			}
			// Both checks above throw before any base state (a, S) is set.
			a = context;
			this.S = new Jmw(context);
			// The supplied sessionid and serverurl are used only when po.eX is false for both. If
			// either fails that test, y(context) is called and neither supplied value is copied
			// into x or h.
			flag = !po.eX(context.WY("sessionid")) && !po.eX(context.WY("serverurl"));
			if (!flag) {
				y(context);
			}
			else {
				this.x = context.WY("serverurl");
				h = context.WY("sessionid");
			}
			// S gets the enterprise namespace, the server URL in this.x, the convertLead operation
			// name and a session header carrying h, all before the body is added with e.
			this.S.M("urn:enterprise.soap.sforce.com");
			this.S.Z(this.x);
			this.S.y("convertLead");
			this.S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + h + "</sessionId></SessionHeader>");
			crZ request = new crZ();
			int index = 1;
			// Indexes run from 1 up to and including the WD("LeadId") result. For example, 2 gives
			// elements built from the "#1" and "#2" inputs, and 0 leaves the request body empty.
			while (index <= context.WD("LeadId")) {
				request.FV("<leadConverts>");
				request.FV("<convertedStatus>");
				request.FV(System.Security.SecurityElement.Escape(context.WY("convertedstatus#" + index)));
				request.FV("</convertedStatus>");
				request.FV("<doNotCreateOpportunity>");
				// doNotCreateOpportunity, overwriteLeadSource and sendNotificationEmail are always
				// written, with FALSE when po.eX returns true for the input. The optional elements
				// below are written only when po.eX returns false.
				flag = !po.eX(context.WY("donotcreateopportunity#" + index));
				if (!flag) {
					request.FV("FALSE");
				}
				else {
					request.FV(System.Security.SecurityElement.Escape(context.WY("donotcreateopportunity#" + index)));
				}
				request.FV("</doNotCreateOpportunity>");
				request.FV("<overwriteLeadSource>");
				flag = !po.eX(context.WY("overwriteLeadSource#" + index));
				if (!flag) {
					request.FV("FALSE");
				}
				else {
					request.FV(System.Security.SecurityElement.Escape(context.WY("overwriteLeadSource#" + index)));
				}
				request.FV("</overwriteLeadSource>");
				// opportunityName is left out entirely rather than sent empty, so the server
				// applies its own default.
				flag = po.eX(context.WY("opportunityName#" + index));
				if (!flag) {
					request.FV("<opportunityName>");
					request.FV(System.Security.SecurityElement.Escape(context.WY("opportunityName#" + index)));
					request.FV("</opportunityName>");
				}
				// The values are XML-escaped, so any markup characters in them reach the request as
				// text.
				request.FV("<leadId>");
				request.FV(System.Security.SecurityElement.Escape(context.WY("leadid#" + index)));
				request.FV("</leadId>");
				flag = po.eX(context.WY("ownerid#" + index));
				if (!flag) {
					request.FV("<ownerId>");
					request.FV(System.Security.SecurityElement.Escape(context.WY("ownerid#" + index)));
					request.FV("</ownerId>");
				}
				flag = po.eX(context.WY("accountid#" + index));
				if (!flag) {
					request.FV("<accountId>");
					request.FV(System.Security.SecurityElement.Escape(context.WY("accountid#" + index)));
					request.FV("</accountId>");
				}
				flag = po.eX(context.WY("contactid#" + index));
				if (!flag) {
					request.FV("<contactId>");
					request.FV(System.Security.SecurityElement.Escape(context.WY("contactid#" + index)));
					request.FV("</contactId>");
				}
				request.FV("<sendNotificationEmail>");
				flag = !po.eX(context.WY("sendNotificationEmail#" + index));
				if (!flag) {
					request.FV("FALSE");
				}
				else {
					// Only this flag is lower-cased, so "TRUE" goes out as "true". The other flags
					// are sent as given.
					request.FV(System.Security.SecurityElement.Escape(context.WY("sendNotificationEmail#" + index).ToLower()));
				}
				request.FV("</sendNotificationEmail>");
				request.FV("</leadConverts>");
				++index;
			}
			// e receives only the concatenated leadConverts elements. The path given to N is the
			// same result path the reader uses below.
			this.S.e(request.ToString());
			this.S.N("/soapenv:Envelope/soapenv:Body/convertLeadResponse/result");
			this.S.h();
			string response = this.S.x();
			// The reader is given this instance. JJo implements cG, whose OR method stores each
			// parsed result in results, which the loop below reads.
			Jx reader = new Jx(context);
			reader.U(this);
			reader.y(response, "/soapenv:Envelope/soapenv:Body/convertLeadResponse/result");
			// Fm("*") is called on Wj() before the loop, so it happens even when results is empty.
			context.Wj().Fm("*");
			System.Collections.IEnumerator enumerator = results.GetEnumerator();
			try {
				// Each result sets the six output names and then calls WD() once, so N stored
				// results give N WD() calls, in the order OR added them.
				while (enumerator.MoveNext()) {
					JJo.LeadConvertResult result = (JJo.LeadConvertResult)enumerator.Current;
					context.TR("AccountId", result.AccountId());
					context.TR("ContactId", result.ContactId());
					context.TR("LeadId", result.LeadId());
					context.TR("OpportunityId", result.OpportunityId());
					context.TR("Success", result.Success());
					context.TR("Errors", result.Errors());
					context.WD();
				}
			}
			finally {
				// This is the manual equivalent of foreach: the enumerator is disposed only if it
				// implements IDisposable.
				System.IDisposable disposable = enumerator as System.IDisposable;
				flag = disposable == null;
				if (!flag) {
					disposable.Dispose();
				}
			}
		}

		public void OR(cQo context) {
			// Reads the current parsed item through context.Wj(). "errors_message" becomes Errors,
			// and success goes through po.em with false as the second argument before it is stored
			// as a bool.
			results.Add(new JJo.LeadConvertResult(context.Wj().FO("accountId"), context.Wj().FO("contactId"), context.Wj().FO("leadId"), context.Wj().FO("opportunityId"), po.em(context.Wj().FO("success"), false), context.Wj().FO("errors_message")));
		}

		/// <summary>
		/// Filled by OR and read by V. It is created once per instance, with the field initializer.
		/// </summary>
		private crH<JJo.LeadConvertResult> results = new crH<JJo.LeadConvertResult>();

		/// <summary>
		/// Holder for one conversion result. All fields are set only in the constructor and read
		/// through the accessor methods.
		/// </summary>
		public sealed class LeadConvertResult {
			public string AccountId() {
				string value = this.accountId;
				return value;
			}

			public string ContactId() {
				string value = contactId;
				return value;
			}

			public string LeadId() {
				string value = leadId;
				return value;
			}

			public string OpportunityId() {
				string value = opportunityId;
				return value;
			}

			public string Success() {
				// Success is stored as a bool and turned into a string by po.eh on each call.
				string value = po.eh(success);
				return value;
			}

			public string Errors() {
				string value = errors;
				return value;
			}

			public LeadConvertResult(string accountId, string contactId, string leadId, string opportunityId, bool success, string errors) {
				this.accountId = accountId;
				this.contactId = contactId;
				this.leadId = leadId;
				this.opportunityId = opportunityId;
				this.success = success;
				this.errors = errors;
			}

			private string accountId;

			private string contactId;

			private string leadId;

			private string opportunityId;

			private bool success;

			private string errors;
		}
	}
}
