namespace brabetix {
	using System;

	/// <summary>
	/// SOAP of the connection.
	/// </summary>
	internal sealed class HLI : HLL {
		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal HLI(CIx connection, HFD httpClient) : base(connection, httpClient) { }

		/// <summary>
		/// Create an item.
		/// </summary>
		public override void om(String url, String soap) {
			// The header built by HLv.l is prepended to the caller's body; soap must therefore
			// start where that header ends.
			String key = this.R.Cn(HJO.f);
			soap = HLv.l(this.R, key, "Create", url, false) + soap;
			Send("Create", url, soap);
		}

		/// <summary>
		/// Executing commands.
		/// </summary>
		public override void oV(String url, String soap) {
			String key = this.R.Cn(HJO.f);
			soap = HLv.l(this.R, key, "Execute", url, false) + soap;
			Send("Execute", url, soap);
		}
		
		/// <summary>
		/// Delete the entity of the specified primary key.
		/// </summary>
		public override void oF(String url, String soap) {
			String key = this.R.Cn(HJO.f);
			soap = HLv.l(this.R, key, "Delete", url, false) + soap;
			Send("Delete", url, soap);
		}
		
		/// <summary>
		/// Retrieves an existing entity.
		/// </summary>
		public override void oI(String url, String soap) {
			String key = this.R.Cn(HJO.f);
			soap = HLv.l(this.R, key, "Retrieve", url, false) + soap;
			Send("Retrieve", url, soap);
		}
		
		/// <summary>
		/// Updates an existing entity.
		/// </summary>
		public override void op(String url, String soap) {
			String key = this.R.Cn(HJO.f);
			soap = HLv.l(this.R, key, "Update", url, false) + soap;
			Send("Update", url, soap);
		}
		
		/// <summary>
		/// This operation returns a collection of entities that hold the specified data.
		/// </summary>
		public override void oq(String url, String soap) {
			String key = this.R.Cn(HJO.f);
			soap = HLv.l(this.R, key, "RetrieveMultiple", url, false) + soap;
			Send("RetrieveMultiple", url, soap);
		}
		
		/// <summary>
		/// ExecuteMultiple operation executes multiple requests of any type.
		/// </summary>
		public override void oH(String url, String soap) {
			String key = this.R.Cn(HJO.f);
			// The true flag marks ExecuteMultiple; the wire action name is still Execute, as in
			// oV.
			soap = HLv.l(this.R, key, "Execute", url, true) + soap;
			Send("Execute", url, soap);
		}
		
		/// <summary>
		/// Sends the request and logs it.
		/// </summary>
		private void Send(String xmlns, String url, String soap) {
			String connectionId = this.R.Cn("connectionid");
			String format1 = "Decrypted Message [Connection:{0}][Request]\r\n{1}\r\n";
			try {
				// This path always uses the plain handler and passes no proxy, so responses are
				// never decoded here.
				HLG handle = new HLP(bpd);
				HLL.F(this.R, null, url, soap, null, handle, Q, bpe);
			} catch (JI jEx) {
				throw jEx;
			} finally {
				// The request is logged in finally, so it is written whether the send succeeds or
				// throws, but only at verbosity 3 or higher.
				if (!RO.wX(Q)) {
					if (bpe >= 3) {
						Ha.K(Q).A(3, RO.so(format1, new String[] { connectionId, soap }));
					}
				}
			}
		}
	}
}
