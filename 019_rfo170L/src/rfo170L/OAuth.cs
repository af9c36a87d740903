using System;
using System.Text;

namespace rfo170L {
	/// <summary>
	/// OAuth client settings of a call (Og makes one for the call's context): y client id, t client secret, M callback URL,
	/// U OAuth version, N token URL, g authorize URL, NB/Ng the pages shown after success/failure; dd holds the extra
	/// authorization parameters and, after Jme.f, the token reply's parameters; q is the access token.
	/// </summary>
	internal class Jml {
		internal cQo context;
		internal string clientId, clientSecret, callbackUrl, version, tokenUrl, authorizeUrl, successPage, failurePage, accessToken;
		private crt parameters = new crt();
		public static Jml Og(cQo context) { Jml client = new Jml(); client.context = context; return client; }
		public void y(string value) { clientId = value; }
		public void t(string value) { clientSecret = value; }
		public void M(string value) { callbackUrl = value; }
		public void U(string value) { version = value; }
		public void N(string value) { tokenUrl = value; }
		public void g(string value) { authorizeUrl = value; }
		public void NB(string value) { successPage = value; }
		public void Ng(string value) { failurePage = value; }
		public crt dd() { return parameters; }
		public string q() { return accessToken; }
	}

	/// <summary>
	/// The OAuth 2.0 steps: i builds the authorization URL (code grant); f trades the verifier code of the call for the
	/// tokens at the token URL (mode 0 web, 1 app) and stores the reply's parameters in the client.
	/// </summary>
	internal static class Jme {
		public static string i(Jml client, cQo context, bool encode) {
			crZ url = new crZ(client.authorizeUrl);
			// The query starts with ? or & depending on whether the authorize URL already has one.
			// The authorize URL must be set.
			url.FV(client.authorizeUrl.IndexOf('?') < 0 ? "?" : "&").FV("response_type=code&client_id=").FV(Uri.EscapeDataString(client.clientId ?? ""));
			if (!po.eX(client.callbackUrl)) url.FV("&redirect_uri=").FV(Uri.EscapeDataString(client.callbackUrl));
			crQ keys = client.dd().t();
			while (keys.FF()) {
				object key = keys.FW();
				// Keys are written as they are and only values are escaped. Reply parameters
				// stored by f land in dd too, so a later i call includes them.
				url.FV("&").FV(key).FV("=").FV(Uri.EscapeDataString(client.dd().t(key).ToString()));
			}
			return url.ToString();
		}

		public static void f(Jml client, cQo context, bool encode, int mode) {
			string verifier = context.WY("verifier");
			// Without a verifier no request is sent, and the error carries the URL that returns
			// the code.
			if (po.eX(verifier)) throw new mw("Salesforce OAuth", "Open " + i(client, context, encode) + " and set verifier to the code it returns.");
			cQ http = new cQ(context.Wp());
			try {
				http.v("application/x-www-form-urlencoded");
				// Null client values are sent as empty parameters.
				http.x("grant_type=authorization_code&code=" + Uri.EscapeDataString(verifier) + "&client_id=" + Uri.EscapeDataString(client.clientId ?? "")
					+ "&client_secret=" + Uri.EscapeDataString(client.clientSecret ?? "") + "&redirect_uri=" + Uri.EscapeDataString(client.callbackUrl ?? ""));
				TokenReply reply = new TokenReply(client.dd());
				d json = new d();
				json.r(reply);
				json.f(http.k(client.tokenUrl));
				client.accessToken = client.dd().t("access_token") as string;
				// The failure page text, when set, becomes the error message.
				if (po.eX(client.accessToken)) throw new mw("Salesforce OAuth", client.failurePage ?? "No access token in the token reply.");
			}
			finally {
				// The connection is closed even when the request or the parse throws.
				http.o();
			}
		}

		/// <summary>Keeps the top-level values of the token reply (quotes removed).</summary>
		private class TokenReply : cJ {
			private crt values;
			private int depth;
			private string key;
			public TokenReply(crt values) { this.values = values; }
			public void C(string name) { depth++; key = name; }
			public void Y(string name) { depth--; }
			public void D(string value) {
				// Only values at depth 1 (top-level fields) are kept. Surrounding quotes are
				// stripped, so "abc" is stored as abc, and a one-character value is kept as it is.
				if (depth == 1 && value != null) values.N(key, value.Length > 1 && value.StartsWith("\"") ? value.Substring(1, value.Length - 2) : value);
			}
		}
	}
}
