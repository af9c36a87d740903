namespace brabetix {
	using System;

	/// <summary>
	/// Handler for common web requests.
	/// </summary>
	internal sealed class HLP : HLG {
		/// <summary>
		/// Response message buffer.
		/// </summary>
		private Jy response = null;
		
		/// <summary>
		/// Handler constructor.
		/// </summary>
		/// <param name="httpClient">HTTP Request Client.</param>
		public HLP(HFD httpClient) : base(httpClient) {
			// One buffer per handler, so a handler instance serves a single request.
			this.response = new Jy();
			this.K = null;
		}
		
		/// <summary>
		/// Response completes notification.
		/// </summary>
		/// <param name="connectCode">Connect code.</param>
		public override void m(Int32 connectCode) { }
		
		/// <summary>
		/// Disconnect cause.
		/// </summary>
		/// <param name="disconnectCode">Disconnect code.</param>
		public override void F(Int32 disconnectCode) { }

		/// <summary>
		/// Chunk data notification.
		/// </summary>
		/// <param name="chunkId">Chunk id being received.</param>
		/// <param name="offset">Chunk offset.</param>
		/// <param name="length">Chunk length.</param>
		/// <param name="chunk">Chunk data.</param>
		public override void D(Int32 chunkId, Int64 offset, Int32 length, Byte[] chunk) {
			// Only chunk id 1 is handled; other ids are ignored.
			if (chunkId == 1) {
				try {
					this.response.r(chunk);
					// The buffer is forwarded after every chunk, so Fk may see the accumulated
					// response several times.
					this.B.Fk(this.response.r());
				} catch (JI tEx) {
					this.K = tEx;
				}
			}
		}
	}
}
