/*
 * Builds and sends a SOAP Execute request that changes the state and status of a CRM record. a()
 * runs i with the context, gets a connection from FF() (whose HTTP client comes from M()), builds
 * the request body with J() and passes it to the connection's oV with the organization service
 * URL. J() picks between a generic SetState request and a close request (win or lose opportunity,
 * close incident, close quote) by entity set and state code. VV() later receives the asynchronous
 * result and writes success or error fields to D. HLy and HLs change only FF, which uses HLL.i
 * instead of HLL.g. The close templates are filled at type initialization with entity-specific
 * names, leaving {0} to {3} for the id, subject, status and request name of each call.
 */
namespace brabetix {
	using System;

	/// <summary>
	/// Crm state entity.
	/// </summary>
	internal class HLe : HHO, CJ, HHC {
		/// <summary>
		/// Entity set name.
		/// </summary>
		protected internal String G = "";
		
		/// <summary>
		/// Item id.
		/// </summary>
		protected internal String R = "";
		
		/// <summary>
		/// Status code of the item.
		/// </summary>
		protected internal String bpg = "";
		
		/// <summary>
		/// State code of the item.
		/// </summary>
		protected internal String c = "";
		
		/// <summary>
		/// Subject of the closing activity.
		/// </summary>
		protected internal String Y = "";
		
		/// <summary>
		/// SetState plaint text.
		/// </summary>
		private static String SetStateParameters = "\n      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n        <a:KeyValuePairOfstringanyType>\n          <c:key>EntityMoniker</c:key>\n          <c:value i:type=\"a:EntityReference\">\n            <a:Id>{1}</a:Id>\n            <a:LogicalName>{0}</a:LogicalName>\n            <a:Name i:nil=\"true\" />\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>State</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{2}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>Status</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{3}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n      </a:Parameters>\n      <a:RequestId i:nil=\"true\" />\n      <a:RequestName>SetState</a:RequestName>";
		
		/// <summary>
		/// SOAP template.
		/// </summary>
		private static String SetStateSoap = "\n<soap:Body>\n  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" + SetStateParameters + "\n    </request>\n  </Execute>\n</soap:Body>\n</soap:Envelope>";

		/// <summary>
		/// Close request plain text.
		/// </summary>
		private static String CloseParameters = "\n      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n        <a:KeyValuePairOfstringanyType>\n          <c:key>{0}</c:key>\n          <c:value i:type=\"a:Entity\">\n            <a:Attributes>\n              <a:KeyValuePairOfstringanyType>\n                <c:key>{1}</c:key>\n                <c:value i:type=\"a:EntityReference\">\n                  <a:Id>{2}</a:Id>\n                  <a:LogicalName>{3}</a:LogicalName>\n                  <a:Name i:nil=\"true\" />\n                </c:value>\n              </a:KeyValuePairOfstringanyType>\n              <a:KeyValuePairOfstringanyType>\n                <c:key>subject</c:key>\n                <c:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{4}</c:value>\n              </a:KeyValuePairOfstringanyType>\n            </a:Attributes>\n            <a:EntityState i:nil=\"true\" />\n            <a:FormattedValues />\n            <a:Id>00000000-0000-0000-0000-000000000000</a:Id>\n            <a:LogicalName>{5}</a:LogicalName>\n            <a:RelatedEntities />\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>Status</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{6}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n      </a:Parameters>\n      <a:RequestId i:nil=\"true\" />\n      <a:RequestName>{7}</a:RequestName>";
		
		/// <summary>
		/// SOAP template.
		/// </summary>
		private static String CloseSoap = "\n<soap:Body>\n  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" + CloseParameters + "\n    </request>\n  </Execute>\n</soap:Body>\n</soap:Envelope>";
		
		/// <summary>
		/// Opportunity/close closure SOAP template.
		/// </summary>
		private static String OpportunityCloseSoap = RO.so(CloseSoap, new String[] { "OpportunityClose", "opportunityid", "{0}", "opportunity", "{1}", "opportunityclose", "{2}", "{3}" });
		
		/// <summary>
		/// Incident/resolution Closed SOAP template.
		/// </summary>
		private static String IncidentResolutionSoap = RO.so(CloseSoap, new String[] { "IncidentResolution", "incidentid", "{0}", "incident", "{1}", "incidentresolution", "{2}", "CloseIncident" });
		
		/// <summary>
		/// Quote/close closure SOAP template.
		/// </summary>
		private static String QuoteCloseSoap = RO.so(CloseSoap, new String[] { "QuoteClose", "quoteid", "{0}", "quote", "{1}", "quoteclose", "{2}", "CloseQuote" });
		
		/// <summary>
		/// OStool plugin description file.
		/// </summary>
		public String T() {
			// Assembles the plugin description by appending fixed XML fragments in order, with the
			// shared HJC.R and HJC.n fragments near the top; it lists id, entityset, statuscode
			// and statecode as required inputs and id as the only output.
			CDB sb = new CDB();
			sb.mI("<rsb:info                    desc='State entity statue and state.'>");
			sb.mI(HJC.R);
			sb.mI(HJC.n);
			sb.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			sb.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
			sb.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			sb.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
			sb.mI("<input name='id'             desc='The guid of the item that is being set statue and state' required='true' />");
			sb.mI("<input name='entityset'      desc='The entity set to add to.' required='true' />");
			sb.mI("<input name='statuscode'     desc='statuecode' required='true'/>");
			sb.mI("<input name='statecode'      desc='statecode'  required='true'/>");
			sb.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			sb.mI("");
			sb.mI("<output name='id'            desc='Id of the entity.' />");
			sb.mI("</rsb:info>");
			return sb.ToString();
		}
		
		/// <summary>
		/// The implementation of the plug -in.
		/// </summary>
		public void a(CvN context) {
			// i is called with the context before FF and J read any setting from s.
			this.i(context);
			try {
				HLL connection = this.FF();
				// The path is appended to the HJO.A setting with no separator handling, so a base
				// value that already ends in a slash produces a double slash before XRMServices.
				String url = this.s.Cn(HJO.A) + "/XRMServices/2011/Organization.svc";
				// Every request goes through oV (Execute), because both SetState and the close
				// requests are Execute messages. The body from J starts at soap:Body and ends with
				// the closing Envelope tag, so the opening envelope and header must come from the
				// connection; HLI, for example, prepends the HLv.l header before sending.
				connection.oV(url, this.J());
			} catch (JI jEx) {
				// JI exceptions pass through unchanged, so callers see the connection's own error
				// rather than a wrapped one.
				throw jEx;
			} catch (System.Exception ex) {
				// Any other exception, such as one thrown while building the URL, is wrapped as a
				// CoreException whose message is produced by CKN.K from the original.
				throw HRQ.A("CoreException", CKN.K(ex), new Object[] { });
			}
		}
		
		/// <summary>
		/// Asynchronous message response callback.
		/// </summary>
		public void VV(Object param) {
			// The parameter must be an HFe; any other type makes the cast throw
			// InvalidCastException before anything is written to D.
			HFe message = (HFe) param;
			// On success only the success flag is written; on failure the error code i and message
			// x are added as well.
			if (message.T) {
				this.D.WU("success", "true");
			} else {
				this.D.WU("success", "false");
				this.D.WU("errorcode", message.i);
				this.D.WU("errormessage", message.x);
			}
			// CX is called on both paths, after all fields for this result have been written.
			this.D.CX();
		}

		/// <summary>
		/// The process abstract factory of the connection.
		/// </summary>
		protected internal virtual HFD M() {
			// Virtual so a subclass can supply a different HTTP client; FF passes the result
			// straight into the connection factory.
			HFD httpClient = HFD.d(this);
			return httpClient;
		}

		/// <summary>
		/// Connection of the process.
		/// </summary>
		protected internal virtual HLL FF() {
			// HLL.g chooses the connection type from the settings in s; HLy and HLs replace this
			// call with HLL.i and inherit everything else.
			HLL connection = HLL.g(this.s, M());
			return connection;
		}
		
		/// <summary>
		/// Plain text of the message.
		/// </summary>
		protected internal String J() {
			// Entity set, id, state code and status code are required and each missing or empty
			// value stops the build with a CoreException before any XML is produced; the fields
			// are set as they are read, so a failure leaves earlier ones already updated.
			this.G = this.s.Cn(HJO.I);
			if (RO.wX(this.G)) {
				throw HRQ.A("CoreException", "The EntitySet attribute is null or empty", new Object[] { });
			}
			this.R = this.s.Cn(HJO.LL);
			if (RO.wX(this.R)) {
				throw HRQ.A("CoreException", "The Id attribute is null or empty", new Object[] { });
			}

			this.c = this.s.Cn(HJO.OA);
			if (RO.wX(this.c)) {
				throw HRQ.A("CoreException", "The StateCode is null or empty.", new Object[] { });
			}

			this.bpg = this.s.Cn(HJO.OV);
			if (RO.wX(this.bpg)) {
				throw HRQ.A("CoreException", "The StateCode is null or empty.", new Object[] { });
			}

			// The subject is optional; an empty value yields an empty subject element in the close
			// requests and is not used by SetState.
			this.Y = this.s.Cn(HJO.Ox);

			// Values are XML-escaped before they go into the templates; e.g. "a<b" becomes
			// "a&lt;b".
			String id = XmlText(this.R);
			String subject = XmlText(this.Y);
			String status = XmlText(this.bpg);

			// Matching is case-sensitive ordinal string equality. Only opportunity with state 1 or
			// 2, incident with state 1 and quote with state 3 use close requests; every other
			// combination, including "Opportunity" with a capital letter or opportunity with state
			// 0, falls through to SetState.
			if (this.G.Equals("opportunity")) {
				if (this.c.Equals("1")) {
					// The close templates take {0} as the record id, {1} as the subject, {2} as
					// the status value and {3} as the request name; for example id "abc", subject
					// "Won", status "3" give a request named WinOpportunity with Status Value 3.
					return RO.so(HLe.OpportunityCloseSoap, new String[] { id, subject, status, "WinOpportunity" });
				} else if (this.c.Equals("2")) {
					return RO.so(HLe.OpportunityCloseSoap, new String[] { id, subject, status, "LoseOpportunity" });
				}
			} else if (this.G.Equals("incident")) {
				if (this.c.Equals("1")) {
					// The incident and quote templates already contain their request names
					// (CloseIncident, CloseQuote), so only three values are passed here.
					return RO.so(HLe.IncidentResolutionSoap, new String[] { id, subject, status });
				}
			} else if (this.G.Equals("quote")) {
				if (this.c.Equals("3")) {
					return RO.so(HLe.QuoteCloseSoap, new String[] { id, subject, status });
				}
			}
			// SetState takes {0} as the logical name, {1} as the id, {2} as the state and {3} as
			// the status; the entity set and state code are escaped here because, unlike the close
			// templates, this one inserts them into the XML.
			return RO.so(HLe.SetStateSoap, new String[] { XmlText(this.G), id, XmlText(this.c), status });
		}

		/// <summary>
		/// Encodes a value as XML element text.
		/// </summary>
		private static String XmlText(String value) {
			// SecurityElement.Escape replaces the five XML-reserved characters (<, >, &, ", ')
			// with their entity references, so user values cannot break the surrounding markup.
			return System.Security.SecurityElement.Escape(value);
		}
	}

	/// <summary>
	/// Crm state entity.
	/// </summary>
	internal class HLy : HLe, CJ, HHC {
		/// <summary>
		/// Connection of the process.
		/// </summary>
		protected internal override HLL FF() {
			// Uses HLL.i instead of HLL.g to pick the connection; the request body, URL and result
			// handling are all inherited from HLe.
			HLL httpClient = HLL.i(this.s, M());
			return httpClient;
		}
	}

	/// <summary>
	/// Crm state entity.
	/// </summary>
	internal class HLs : HLe, CJ, HHC {
		/// <summary>
		/// Connection of the process.
		/// </summary>
		protected internal override HLL FF() {
			// Same override as in HLy: only the connection factory differs, so both subclasses
			// send identical requests over a connection chosen by HLL.i.
			HLL httpClient = HLL.i(this.s, M());
			return httpClient;
		}
	}
}
