namespace brabetix {
	using System;

	/// <summary>
	/// Handler for SOAP requests.
	/// </summary>
	internal sealed class HLD : HLG {
		/// <summary>
		/// Security proxy that decodes the response.
		/// </summary>
		private HHx Proxy;

		/// <summary>
		/// Response message buffer.
		/// </summary>
		private CDN response;

		/// <summary>
		/// Constructor.
		/// </summary>
		public HLD(HHx proxy, HFD httpClient) : base(httpClient) {
			this.Proxy = proxy;
			this.B = httpClient;
			this.K = null;
			this.response = new CDN();
		}

		/// <summary>
		/// Response completes notification.
		/// </summary>
		/// <param name="connectCode">Connect code.</param>
		public override void m(Int32 connectCode) {
			// Decoding waits for completion code 1; on any other code the buffered bytes are
			// dropped and Fk is never called.
			if (connectCode == 1) {
				try {
					// The whole body is read as UTF-8 before the proxy decodes it.
					String xml = RO.DU(this.response.J(), "utf-8");
					String soap = this.Proxy.Q(xml);
					this.B.Fk(soap);
				} catch (JI jEx) {
					this.K = jEx;
				}
			}
		}

		/// <summary>
		/// Disconnect cause.
		/// </summary>
		/// <param name="disconnectCode">Disconnect code.</param>
		public override void F(Int32 disconnectCode) {

		}
		
		/// <summary>
		/// Chunk data notification.
		/// </summary>
		/// <param name="chunkId">Chunk id being received.</param>
		/// <param name="offset">Chunk offset.</param>
		/// <param name="length">Chunk length.</param>
		/// <param name="chunk">Chunk data.</param>
		public override void D(Int32 chunkId, Int64 offset, Int32 length, Byte[] chunk) {
			// Chunks are only collected here; decoding is deferred to m.
			if (chunkId == 1) {
				try {
					this.response.Cj(chunk);
				} catch (System.Exception ex) {
					// Any buffering failure is wrapped as JI with an empty code, so callers see
					// one error type.
					this.K = new JI("", CKN.K(ex));
				}
			}
		}
	}
}
