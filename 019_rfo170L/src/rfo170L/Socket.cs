using System;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace rfo170L {
	/// <summary>
	/// A connection over a socket that reports its events to the subclass: mD data received, mS/mI/mu status codes,
	/// uK closed, K transfer notes; jz/jC a subclass flag, uR runs before a connection starts, UE whether a tunnel
	/// (TLS) is set on it (kz sets it).
	/// </summary>
	internal class Jti {
		protected internal Socket socket;
		protected internal object state;
		private Jte tunnel;

		/// <summary>
		/// owner is not kept.
		/// </summary>
		protected Jti(object owner, Socket socket, object state) { this.socket = socket; this.state = state; }
		public virtual void jz(bool enabled) {}
		public virtual bool jC() { return false; }
		public virtual void uR() {}
		/// <summary>
		/// True only after kz has set a non-null tunnel.
		/// </summary>
		public bool UE() { return tunnel != null; }
		/// <summary>
		/// Passing null clears the tunnel, so UE turns false again.
		/// </summary>
		protected void kz(Jte value) { tunnel = value; }
		public virtual void mS(int code, string message) {}
		public virtual void uK() {}
		public virtual void mD(byte[] data, bool flag) {}
		public virtual void mI(int code, string message) {}
		public virtual void mu(int code, string message) {}
		public virtual void K(byte[] data, string ofileName, string nfileName, string columnSource, bool[] ignoreValues) {}
		public virtual void K(string message) {}
	}

	/// <summary>The tunnel (TLS session) a Jti runs through.</summary>
	internal class Jte {}

	/// <summary>Receives a connection's (Jrd) events by its id.</summary>
	internal interface Jio {
		void o(string id, int code, string message);
		void e(string id);
		void i(string id, byte[] data, bool flag);
		void y(string id, int code, string message);
		void v(string id, int code, string message);
		void S(string id, byte[] data, string ofileName, string nfileName, string columnSource, bool[] ignoreValues);
		void q(string id, string message);
	}

	/// <summary>A DSA signer: jX signs a hash, mW verifies, jT exports and jm imports the parameters.</summary>
	internal abstract class JHS : AsymmetricAlgorithm {
		public abstract byte[] jX(byte[] rgbHash);
		public abstract bool mW(byte[] rgbHash, byte[] rgbSignature);
		public abstract DSAParameters jT(bool includePrivateParameters);
		public abstract void jm(DSAParameters parameters);
	}
}
