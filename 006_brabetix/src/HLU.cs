namespace brabetix {
	using System;

	/// <summary>
	/// SOAP of the connection.
	/// </summary>
	internal sealed class HLU : HLL {
		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal HLU(CIx connection, HFD httpClient) : base(connection, httpClient) { }
		/// <summary>
		/// Create an item.
		/// </summary>
		public override void om(String url, String soap) {
			String xmlns = HLv.t("Create", false);
			Send(url, xmlns, soap);
		}
		/// <summary>
		/// Executing commands.
		/// </summary>
		public override void oV(String url, String soap) {
			String xmlns = HLv.t("Execute", false);
			Send(url, xmlns, soap);
		}
		/// <summary>
		/// Delete the entity of the specified primary key.
		/// </summary>
		public override void oF(String url, String soap) {
			String xmlns = HLv.t("Delete", false);
			Send(url, xmlns, soap);
		}
		/// <summary>
		/// Retrieves an existing entity.
		/// </summary>
		public override void oI(String url, String soap) {
			String xmlns = HLv.t("Retrieve", false);
			Send(url, xmlns, soap);
		}
		/// <summary>
		/// Updates an existing entity.
		/// </summary>
		public override void op(String url, String soap) {
			String xmlns = HLv.t("Update", false);
			Send(url, xmlns, soap);
		}
		/// <summary>
		/// This operation returns a collection of entities that hold the specified data.
		/// </summary>
		public override void oq(String url, String soap) {
			String xmlns = HLv.t("RetrieveMultiple", false);
			Send(url, xmlns, soap);
		}
		/// <summary>
		/// ExecuteMultiple operation executes multiple requests of any type.
		/// </summary>
		public override void oH(String url, String soap) {
			String xmlns = HLv.t("Execute", true);
			Send(url, xmlns, soap);
		}
		/// <summary>
		/// Sends the request through the security proxy and logs the exchanged messages.
		/// </summary>
		private void Send(String url, String xmlns, String soap) {
			// The payload is passed through RO.wB only for the request log; the proxy below still
			// receives the raw soap.
			String message = RO.wB(soap);
			String connectionId = this.R.Cn("connectionid");
			String securityData = this.R.Cn("securitydata");
			// Security data is a semicolon list of url;user;password. With fewer than three parts
			// all three stay empty and the proxy gets empty credentials.
			String[] arr = RO.sN(securityData, ";");
			String securityUrl = "";
			String userName = "";
			String password = "";
			if (!(arr == null || arr.Length < 3)) {
				securityUrl = arr[0];
				userName = arr[1];
				password = arr[2];
			}
			// The url decides between the basic path and the proxy path; the same flag goes to the
			// proxy and picks the response handler below.
			Boolean is_basic = HLL.f(url);
			String format = "Decrypted Message [Connection:{0}][Request]\r\n{1}\r\n";
			// Logging happens only when a log target is set and verbosity is at least 3.
			if (!(RO.wX(Q) || bpe < 3)) {
				Ha.K(Q).A(3, RO.so(format, new String[] { connectionId, message }));
			}
			HHx proxy = new HHx(securityUrl, userName, password, url, xmlns, soap, is_basic, connectionId, Q, bpe, this.R.Cn("serverversion"));
			// From here on soap holds the proxy's output, not the caller's payload.
			soap = proxy.O();
			String response = "";
			try {
				HLG handle = null;
				// On the basic path the response is taken as is; otherwise HLD hands it back to
				// the same proxy so it can be decoded.
				if (is_basic) {
					handle = new HLP(bpd);
				} else {
					handle = new HLD(proxy, bpd);
				}
				HLL.F(this.R, proxy, url, soap, null, handle, Q, bpe);
			} catch (JI jEx) {
				// Only a failure fills response, so the finally block logs a response only when
				// the call threw JI.
				response = RO.fM(jEx);
				throw jEx;
			} finally {
				if (!(RO.wX(Q) || bpe < 3)) {
					if (!RO.wX(response)) {
						format = "Decrypted Message [Connection:{0}][Reponse]\r\n{1}\r\n";
						Ha.K(Q).A(3, RO.so(format, new String[] { connectionId, response }));
					}
				}
			}
		}
	}
}
