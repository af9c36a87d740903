namespace brabetix {
	using System;

	/// <summary>
	/// Handler for web request response.
	/// </summary>
	internal abstract class HLG : CO, z {
		/// <summary>
		/// Client that receives the finished response text through Fk.
		/// </summary>
		protected internal HFD B;
		/// <summary>
		/// Error captured inside a callback. Callbacks swallow their own failures, so the caller
		/// must inspect this after the request.
		/// </summary>
		protected internal JI K;
		
		/// <summary>
		/// Handler constructor.
		/// </summary>
		/// <param name="httpClient">HTTP Request Client.</param>
		protected internal HLG(HFD httpClient) {
			// Subclasses may set B again, but it must already point at the client that Fk reports
			// to.
			this.B = httpClient;
		}
		
		/// <summary>
		/// Response completes notification.
		/// </summary>
		/// <param name="connectCode">Connect code.</param>
		public abstract void m(Int32 connectCode);

		/// <summary>
		/// Disconnect cause.
		/// </summary>
		/// <param name="disconnectCode">Disconnect code.</param>
		public abstract void F(Int32 disconnectCode);
		
		/// <summary>
		/// Chunk data notification.
		/// </summary>
		/// <param name="chunkId">Chunk id being received.</param>
		/// <param name="offset">Chunk offset.</param>
		/// <param name="length">Chunk length.</param>
		/// <param name="chunk">Chunk data.</param>
		public abstract void D(Int32 chunkId, Int64 offset, Int32 length, Byte[] chunk);

		#region not used

		/// <summary>
		/// Chunk mode notification.
		/// </summary>
		/// <param name="chunkId">Chunk id within the packet.</param>
		/// <param name="status">Chunk status.</param>
		public void X(Int32 chunkId, String status) { }

		/// <summary>
		/// Cookie received notification callback.
		/// </summary>
		public void j(String url, Int32 size, String cookie) { }

		/// <summary>
		/// On header event notification.
		/// </summary>
		public void C(Int32 connectionId, String line) { }

		/// <summary>
		/// Data available notification at any data source.
		/// </summary>
		public void m(Int32 connId, String sourceid) { }

		/// <summary>
		/// Event log listener.
		/// </summary>
		public void V(String logType, String logText) { }

		/// <summary>
		/// SSL server authentication event.
		/// This callback tells the server certificate details one by one.
		/// Among the certificate data given are the certificate validation results,
		/// performed just prior to this call.
		/// </summary>
		public void F(String sslServerCert, Boolean[] acceptCert) { }

		/// <summary>
		/// On end of header event notification callback.
		/// </summary>
		public void D(String httpHeader, String stsStatus, String fcmdStatus, String urlStatus, String logText, Boolean stop) { }

		/// <summary>
		/// Client certificate request event.
		/// </summary>
		public void D(Byte[] issuersList, String sslServerCert, String sslClientCert, String sslClientCertSubject, Boolean[] accepted) { }
		
		/// <summary>
		/// Firewall error reporting event.
		/// </summary>
		public void V(String firewallError) { }
		
		/// <summary>
		/// RST packet received.
		/// </summary>
		public void o(String address, Int32 port, String remark) { }
		
		/// <summary>
		/// Exception occurred in the calling thread.
		/// </summary>
		public void W(Int32 errorCode, String errorMessage, String helpUrl) { }
		#endregion not used
	}
}
