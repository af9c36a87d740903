using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace JsonOperations
{
	// What the socket layer (SocketConnection, TcpSocketConnection, SocketConnection2) calls from
	// its missing base and host, under their short names.

	/// <summary>
	/// The host a socket connection runs under: Id/Xd/U let other threads work while a call waits,
	/// J counts the bytes received, S keeps a trace of the data sent (0) and received (1), o/k are
	/// the UI culture and culture names for worker threads, byj the last resolve error, byp the
	/// thread that owns the host.
	/// </summary>
	internal class ConnectionContext
	{
		internal ConnectionException byj;
		internal Thread byp;
		internal long BytesReceived;
		internal readonly MemoryStream Sent = new MemoryStream();
		internal readonly MemoryStream Received = new MemoryStream();

		/// <summary>
		/// Id gives up the time slice for at least 1 ms; Xd ignores its count and only yields.
		/// </summary>
		public void Id() { Thread.Sleep(1); }
		public void Xd(int count) { Thread.Sleep(0); }
		public void U() { byj = null; }
		/// <summary>
		/// Interlocked keeps the total exact when several receiving threads add to it at once.
		/// </summary>
		public void J(int count) { Interlocked.Add(ref BytesReceived, count); }

		public void S(int direction, byte[] data, int offset, int count)
		{
			// Direction 0 is the sent trace; any other value goes to the received trace.
			MemoryStream trace = direction == 0 ? Sent : Received;
			// Each trace has its own lock, so sending and receiving threads do not block each
			// other.
			lock (trace)
				trace.Write(data, offset, count);
		}

		public string o() { return Thread.CurrentThread.CurrentUICulture.Name; }
		public string k() { return Thread.CurrentThread.CurrentCulture.Name; }
	}

	/// <summary>A filter over a connection's stream (e.g. a TLS layer): attached (nW(owner)), detached (nW()).</summary>
	internal interface IStreamHandler
	{
		void nW(IConnectionOwner owner);
		void nW();
		bool ne();
		void eh(byte[] buffer, int offset, int count, int tag);
		int bT(byte[] data, int offset, int length);
		void bK(byte[] buffer, int offset, int count);
	}

	/// <summary>A connection a stream handler is attached to.</summary>
	internal interface IConnectionOwner
	{
	}

	/// <summary>A TCP connection of the socket layer.</summary>
	internal interface ISocketConnection
	{
	}

	/// <summary>Monitor helpers: g wakes the waiters of a lock, R waits on it, I the current thread.</summary>
	internal static class LockHelper
	{
		public static void g(object sync)
		{
			// Monitor requires the lock to be held for PulseAll; this wakes every thread waiting
			// in R on the same object.
			lock (sync)
				Monitor.PulseAll(sync);
		}

		public static void R(object sync, int milliseconds)
		{
			// The wait releases the lock and returns on a pulse or after the timeout; the caller
			// cannot tell which one happened.
			lock (sync)
				Monitor.Wait(sync, milliseconds);
		}

		public static Thread I() { return Thread.CurrentThread; }
	}

	internal static class PlatformInfo
	{
		/// <summary>The major version of the operating system.</summary>
		public static int B() { return Environment.OSVersion.Version.Major; }
	}

	/// <summary>
	/// A record connection over TCP (the base of SocketConnection2): received data arrive as
	/// records (OnReceiveRecord), closing and errors as OnClosed/OnError/OnFailure; HZ sends a
	/// message's bytes. No TLS is negotiated here: SetSecure only records the state.
	/// </summary>
	internal abstract class SocketConnectionBase : TcpSocketConnection
	{
		private bool secure;

		/// <summary>
		/// A null context is replaced by a new one, so the base class never receives null.
		/// </summary>
		internal SocketConnectionBase(ConnectionContext context, Socket socket, object owner) : base(context ?? new ConnectionContext(), socket, owner)
		{
		}

		public virtual void SetSecure(bool value) { secure = value; }
		public virtual bool IsSecure() { return secure; }
		public virtual void ResetEpoch() { }
		public virtual void OnAlert(int code, string message) { }
		public virtual void OnClosed() { }
		public virtual void OnReceiveRecord(byte[] record, bool last) { }
		public virtual void OnError(int code, string message) { }
		public virtual void OnFailure(int code, string message) { }
		public virtual void OnDataReceived(byte[] data, string name, string value, string extra, bool[] flags) { }
		public virtual void OnTextReceived(string text) { }

		/// <summary>Whether the session runs secured.</summary>
		protected bool rW() { return IsSecure(); }

		protected void HZ(ConnectionMessage message)
		{
			// The whole message is buffered from the stream's current position and then sent in
			// one call.
			MemoryStream bytes = new MemoryStream();
			message.Stream.CopyTo(bytes);
			SendAll(bytes.ToArray());
		}

		public override void OnReceived(byte[] data, bool complete) { OnReceiveRecord(data, complete); }
		public override void OnClosed(ConnectionException error) { OnClosed(); }
		/// <summary>
		/// Expects a non-null error; its code and message are passed on to the string-based
		/// handler.
		/// </summary>
		public override void OnError(ConnectionException error) { OnError(error.Code, error.Message); }
		public override void OnFault(ConnectionException error) { OnFailure(error.Code, error.Message); }
	}
}
