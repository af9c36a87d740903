/*
 * Holds static descriptor text and numbers assigned in a static constructor, a helper that pulls a
 * fault reason out of a response, and HHQ, a mutable record filled by one of three constructors
 * and updated by e and E. The descriptor strings are XML fragments naming inputs and outputs with
 * descriptions. r and n are built from earlier fields, so X, I, v and u must be assigned before
 * them. HHQ.e rewrites d and i from their current values, so repeated calls compound.
 */
using System;
using System.Data.CData;
using cdata.util;

namespace brabetix {
	internal class HHs {

		/// <summary>
		/// Public input descriptors for crmurl, user, password and stsurl, followed by output
		/// descriptors for expiredtime, securitydata and prooftoken, in field order.
		/// </summary>
		public static string c;
		public static string o;
		public static string l;
		public static string J;
		public static string q;
		public static string W;
		public static string g;

		/// <summary>
		/// B is a .NET custom date-time format: four-digit year, month, day, a literal T, then
		/// 24-hour time with milliseconds and no offset.
		/// </summary>
		protected internal static string B;
		protected internal static string u;
		protected internal static string v;
		protected internal static string T;
		protected internal static string X;
		protected internal static string I;
		protected internal static string r;
		protected internal static string n;
		protected internal static string S;

		protected internal static int O;
		public static int F;
		public static int N;
		public static int s;
		public static int D;
		public static int e;
		public static int i;
		public static int V;

		/// <summary>
		/// When parser.LP reports the path /Envelope/Body/Fault/Reason/Text after the response is
		/// loaded, returns "Server reported error: " followed by parser.M(), read after parser.K on
		/// the same path. Otherwise the response comes back unchanged. Any exception yields "", so
		/// a parse failure looks the same as an empty response.
		/// </summary>
		public static string M(string response) {
			string result;
			try {
				Hta parser = new Hta();
				parser.LL("ResolveXPathOnSet=true");
				parser.Lw(response);
				if (parser.LP("/Envelope/Body/Fault/Reason/Text")) {
					parser.K("/Envelope/Body/Fault/Reason/Text");
					result = "Server reported error: " + parser.M();
				} else {
					result = response;
				}
			} catch (System.Exception) {
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Both instance strings start as "" rather than null.
		/// </summary>
		protected internal string A = "";
		protected internal string K = "";

		public HHs() {
		}
		/// <summary>
		/// No static field has an initializer, so every value comes from here; the runtime runs
		/// this once, before the type is first used.
		/// </summary>
		static HHs() {
			c = "<input name='crmurl' required='true' />";
			o = "<input name='user' desc='Username to log in with.'/>";
			l = "<input name='password' desc='Password to log in with.'/>";
			J = "<input name='stsurl' desc='sts adress for login with IFD' required='true'/>";
			q = "<output name='expiredtime'/>";
			W = "<output name='securitydata'/>";
			g = "<output name='prooftoken'/>";
			B = "yyyy-MM-dd'T'HH:mm:ss.fff";
			u = "<input name='url'            desc='Url to the Organization root or the Odata services file. For example, http://MySite/MyOrganiztion/XRMServices/2011/OrganizationData.svc.' required='true' source='mscrm2_url' />";
			v = "<input name='devicecredentiallocation'       desc='The file path which is stored device name and device password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />";
			T = "<input name='devicecredentialPassword'       desc='The password to encrypt device password. If the password is empty, the device password is not encrypted. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />";
			X = "<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name='logfile'        desc='Specifies a file where the request and response is logged. Caution: The logfile can grow large. Use sparingly.'/><input name='verbosity'      desc='An integer describing the level of logging detail to use.'/><input name='charset'        desc='The character set if you want to explicitly set the character encoding when reading data. For example, UTF-8.' default='UTF-8'/><input name='crmversion'     desc='The version of CRM which connection use for. Accepted entries are: [CRM Online,CRM 2011,CRM 2011IFD,CRM 4.0,CRM 4.0IFD,CRM2013]' /><input name='usev4service'   desc='Set this attribute to use v4 service if crm version is CRM 2011.' values='true, false' /><input name='organizationname'           desc='organizationname' />";
			I = "<input name='devicename'     desc='The user-defined Windows Live Services Device ID. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.'/><input name='devicepassword' desc='The user-defined Windows Live Services Device Password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.'/>";
			// r joins X, I, v, u and a block of stsaddress, user, password and authscheme inputs,
			// in the order of the parts array.
			string[] parts=new string[5];
			parts[0]=X;
			parts[1]=I;
			parts[2]=v;
			parts[3]=u;
			parts[4]="<input name='stsaddress'     desc='Url to security token service end point. The Dynamics CRM Online with windows live id authentication is https://login.live.com/extSTS.srf, and the Dynamics CRM Online with office 365 authentication is https://login.microsoftonline.com/RST2.srf'/><input name='user'           desc='Username to log in with.' source='mscrm2_user' /><input name='password'       desc='Password to log in with.' source='mscrm2_password' /><input name='authscheme'     desc='authscheme'/>";
			r=string.Concat(parts);
			// n reuses X and adds securitydata, assertionid, crmticket, callerid, user and
			// password inputs, without the device and url inputs that r has.
			n=X+"<input name='securitydata'               desc='securitydata' /><input name='assertionid'                desc='assertionid' /><input name='crmticket'                  desc='crmticket' /><input name='callerid'                   desc='Set this attribute to impersonate a User'/><input name='user'                       desc='Username to log in with.' source='mscrm2_user' /><input name='password'                   desc='Password to log in with.' source='mscrm2_password' />";
			S = "<output name=entityset        desc='The entity set that contains the entity.' /><output name=key              desc='The id field of the table.' /><output name=logicalname#     desc='A list of logical name of properties for the entity.' /><output name=schemaname#      desc='A list of schema name of properties for the entity.' /><output name=type#            desc='The type of property. In the same order as name#' /><output name=description#     desc='The description of property. In the same order as name#' /><output name=readonly#        desc='Whether the property is readonly. In the same order as name#' /><output name=precision#       desc='The precision of property if the property is the numeric type. In the same order as name#' /><output name=scale#           desc='The scale of property if the property is the numeric type. In the same order as name#' /><output name=size#            desc='The size of property. In the same order as name#' /><output name=values#          desc='The name value mapping for the property. In the same order as name#' />";
			O=50;
			F=-1;
			N=38;
			s=60;
			D=120;
			e=1;
			i=20;
			V=1;
		}
	}

	/// <summary>
	/// Plain holder of public fields. P defaults to "false" and bnt, U and r to -1, while j, V and
	/// u start null and every other string starts as "".
	/// </summary>
	internal sealed class HHQ {
		public string j;
		public string P = "false";
		public string V;
		public string X = "";
		public string q = "";
		public string u;
		public string C = "";
		public string O = "";
		public string i = "";
		public string d = "";
		public string F = "";
		public string M = "";
		public string b = "";
		public string l = "";
		public string a = "";
		public string bns = "";
		public int bnt = -1;
		public int U = -1;
		public int r = -1;
		/// <summary>
		/// Nine-string overload. Parameters arrive in the order q, x, i, d, o, l, j, v, bns, not in
		/// the assignment order below. It is the only constructor that sets j and V, and the only
		/// one that leaves F as "" instead of copying d into it.
		/// </summary>
		public HHQ(string qValue, string xValue, string iValue, string dValue, string oValue, string lValue, string jValue, string vValue, string bnsValue) {
			q = qValue;
			i = iValue;
			d = dValue;
			j = jValue;
			X = xValue;
			this.O = oValue;
			l = lValue;
			V = vValue;
			bns = bnsValue;
		}
		/// <summary>
		/// Seven-string overload: sets X, l, q, i, d, O and bns, and copies d into F.
		/// </summary>
		public HHQ(string qValue, string xValue, string iValue, string dValue, string oValue, string lValue, string bnsValue) {
			X = xValue;
			l = lValue;
			q = qValue;
			i = iValue;
			d = dValue;
			this.O = oValue;
			F = d;
			bns = bnsValue;
		}
		/// <summary>
		/// Eight-string overload: the same as the seven-string one plus b, passed seventh. Because
		/// every parameter is a string, the argument count alone picks the overload.
		/// </summary>
		public HHQ(string qValue, string xValue, string iValue, string dValue, string oValue, string lValue, string bValue, string bnsValue) {
			X = xValue;
			l = lValue;
			q = qValue;
			i = iValue;
			d = dValue;
			b = bValue;
			this.O = oValue;
			F = d;
			bns = bnsValue;
		}
		/// <summary>
		/// Stores suffix in M and saves the current d in F. It then replaces d and i with RO.so
		/// results for the "{0}_{1}" format, pairing d with suffix and i with otherSuffix. Because
		/// F = d runs first, F holds d as it was just before this call; a second call saves the
		/// once-rewritten d, not the original.
		/// </summary>
		public void e(string suffix, string otherSuffix) {
			M = suffix;
			F = d;
			string format="{0}_{1}";
			string[] args=new string[2];
			args[0]=d;
			args[1]=suffix;
			this.d=RO.so(format, args);
			args=new string[2];
			args[0]=i;
			args[1]=otherSuffix;
			this.i=RO.so(format, args);
		}
		/// <summary>
		/// Sets P, C and a (strings) and r, U and bnt (ints) from the parameters of matching names.
		/// Until E is called, P stays "false" and the three ints stay -1.
		/// </summary>
		public void E(string pValue, string cValue, int rValue, int uValue, int bntValue, string aValue) {
			P = pValue;
			C = cValue;
			r = rValue;
			this.U = uValue;
			bnt = bntValue;
			this.a = aValue;
		}
	}
}
