/*
 * Buffers bytes received on a socket in a circular array and cuts them into chunks for OnReceived,
 * and passes outgoing bytes to DoSend or to an attached stream handler. Incoming bytes enter
 * through CommitWrite or Write, which advance writeOffset and call ProcessPending. ProcessBuffer
 * then takes lines, terminator-delimited chunks or size-limited blocks out of the range between
 * readOffset and writeOffset, with scanPosition marking how far scanning has reached. Several
 * members lock byl, and the setters that change chunking rules rerun processing so bytes already
 * buffered are judged by the new rules. Connecting, closing, state changes and sending call
 * virtual hooks whose base versions of OnBeforeConnect, OnClosing, OnStateChanged and DoSend throw
 * NotSupportedException, so a subclass must override them.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace JsonOperations
{
	/// <summary>
	/// Socket based data provider.
	/// </summary>
	internal abstract class SocketConnection : ConnectionBase, IConnectionOwner
	{
#region Private fields
		
		protected ConnectionContext host = null;
		protected Socket socket = null;
		protected Socket pendingSocket = null;
		protected bool sendReady = false;
		protected bool blockingMode = true;
		protected int pendingTag = 0;
		protected bool autoProcess = true;
		/// <summary>
		/// Circular receive store: bytes from readOffset up to writeOffset, wrapping past the end,
		/// are unread, and equal offsets mean empty, which is why GetFreeSpace keeps one slot
		/// unused.
		/// </summary>
		protected byte[] receiveBuffer = null;
		protected int readOffset = 0;
		/// <summary>
		/// Next index to examine while searching for a line end or terminator; it lies between
		/// readOffset and writeOffset and becomes the new readOffset once a chunk is taken.
		/// </summary>
		protected int scanPosition = 0;
		protected int writeOffset = 0;
		/// <summary>
		/// Takes the values 0, 1 and 2 here: IsReadingState tests for 1, and CommitWrite sets 2
		/// when a non-positive count arrives while the state is not 0.
		/// </summary>
		protected int connectionState = 0;
		protected bool hasReceivedData = false;
		protected bool isDisposed = false;
		protected Thread workerThread = null;
		protected ConnectionException lastError = null;
		protected bool closeRequested = false;
		protected bool closePending = false;
		protected bool isReading = false;
		protected bool isRunning = true;
		int connectMode;
		bool isSuspended = false;
		bool isPriority = false;
		bool isAsync = false;
		int maxReceiveSize = 2048;
		/// <summary>
		/// Zero means no extra cap; a positive value lowers the chunk limit taken from
		/// maxReceiveSize.
		/// </summary>
		int maxSendSize = 0;
		/// <summary>
		/// -1 when no line end is pending; otherwise the byte (LF or CR) that ended the last line,
		/// so ProcessBuffer can skip the LF of a CR/LF pair.
		/// </summary>
		int lastLineTerminator = -1;
		protected long bytesInWindow = 0L;
		long idleTimeout = 0L;
		long windowStart = 0L;
		protected long lastCheckTime = 0L;
		bool isProcessing = false;
		byte[] terminator = ConnectionBase.f;
		bool keepOpenOnClose = false;
		bool drainable = false;
		protected bool discardPending = false;
		protected bool usesTempBuffer = false;
		protected IStreamHandler streamHandler = null;
		protected byte[] tempBuffer = null;
		bool keepAlive;

#endregion

#region Constructor
		
		public SocketConnection(ConnectionContext context, Socket clientSocket, Object owner) : base(owner)
		{
			this.host = context;
			this.pendingSocket = clientSocket;
			// 65537 bytes lets a full 65536-byte chunk fit while one slot stays unused.
			this.receiveBuffer = new byte[65537];
		}
		
#endregion
		
#region public functions
		
		/// <summary>
		/// Sets the socket handle to be used by this instance.
		/// A connection currently in use is closed first.
		/// </summary>
		/// <param name="newSocket">
		/// Socket handle to be used by this instance.
		/// </param>
		public void ReplaceSocket(Object newSocket)
		{
			// Runs the close path first, so OnClosed fires for the current socket before the
			// reference is dropped; the new handle waits in pendingSocket.
			this.Shutdown(false, false);
			this.socket = (Socket)null;
			this.pendingSocket = (Socket)newSocket;
		}
		
		/// <summary>
		/// Gets the socket handle this instance is using.
		/// <returns>
		/// The socket handle this instance is using.
		/// </returns>
		/// </summary>
		public Object GetSocket()
		{
			Object result = this.socket;
			return result;
		}

		/// <summary>
		/// Enables or disables automatic processing of received data.
		/// </summary>
		/// <param name="enabled">
		/// {@code true} to enable, otherwise, {@code false}.
		/// </param>
		public void SetAutoProcess(bool enabled)
		{
			object sync = this.byl;

			lock (sync)
			{
				this.autoProcess = enabled;

				// Rerunning processing lets bytes that arrived while automatic processing was off
				// be delivered now.
				if (enabled)
					this.ProcessPending();
			}
		}
	
		public bool IsSuspended()
		{
			bool result = this.isSuspended;
			return result;
		}

		public void SetSuspended(bool value)
		{
			this.isSuspended = value;
		}
	
		public bool IsPriority()
		{
			bool result = this.isPriority;
			return result;
		}

		public void SetPriority(bool value)
		{
			this.isPriority = value;
		}
	
		public bool IsAsync()
		{
			bool result = this.isAsync;
			return result;
		}

		public void SetAsync(bool value)
		{
			object sync = this.byl;

			lock (sync)
			{
				this.isAsync = value;

				if (this.autoProcess)
					this.ProcessPending();
			}
		}
	
		/// <summary>
		/// Gets the byte sequence that terminates a received chunk.
		/// <returns>
		/// The terminator bytes.
		/// </returns>
		/// </summary>
		public byte[] GetTerminator()
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this.byl, ref lockTaken);
				
				return this.terminator;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this.byl);
			}
		}

		/// <summary>
		/// Sets the byte sequence that terminates a received chunk.
		/// </summary>
		/// <param name="value">
		/// The terminator bytes.
		/// </param>
		public void SetTerminator(byte[] value)
		{
			object sync = this.byl;

			lock (sync)
			{
				this.terminator = value;

				if (this.autoProcess)
					this.ProcessPending();
			}
		}
	
		/// <summary>
		/// Gets the maximum size of a received chunk.
		/// <returns>
		/// The size in bytes.
		/// </returns>
		/// </summary>
		public int GetMaxReceiveSize()
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this.byl, ref lockTaken);

				return maxReceiveSize;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this.byl);
			}
		}

		/// <summary>
		/// Sets the maximum size of a received chunk.
		/// </summary>
		/// <param name="size">
		/// Size to be used.
		/// </param>
		public void SetMaxReceiveSize(int size)
		{
			object sync = this.byl;

			lock (sync)
			{
				// A chunk must fit in the ring with its unused slot, so for example a request of
				// 70000 becomes 65537 - 1 = 65536.
				if (size >= this.receiveBuffer.Length)
					size = this.receiveBuffer.Length - 1;

				this.maxReceiveSize = size;

				if (this.autoProcess)
					this.ProcessPending();
			}
		}
	
		public int GetMaxSendSize()
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(this.byl, ref lockTaken);
				
				return maxSendSize;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(this.byl);
			}
		}

		public void SetMaxSendSize(int size)
		{
			object sync = this.byl;

			lock (sync)
			{
				this.maxSendSize = size;
				
				if (this.autoProcess)
					this.ProcessPending();
			}
		}
	
		public bool IsCloseRequested()
		{
			bool result = this.closeRequested;
			return result;
		}

		public void RequestClose(bool value)
		{
			// ProcessBuffer's finally block shuts down only when closeRequested and closePending
			// are both set and the buffer is drained.
			this.closePending = false;		// reset state
			this.closeRequested = value;
		}

		public bool IsReading()
		{
			bool result = this.isReading;
			return result;
		}

		public void SetReading(bool value)
		{
			this.isReading = value;
		}
	
		public int GetPendingTag()
		{
			int result = this.pendingTag;
			return result;
		}

		public bool IsKeepAlive()
		{
			bool result = this.keepAlive;
			return result;
		}

		public void SetKeepAlive(bool value)
		{
			this.keepAlive = value;
		}

		public long GetIdleTimeout()
		{
			long result = this.idleTimeout;
			return result;
		}

		public void SetIdleTimeout(long value)
		{
			this.idleTimeout = value;
		}

		public bool IsRunning()
		{
			bool result = this.isRunning;
			return result;
		}

		public void SetRunning(bool value)
		{
			this.isRunning = value;
		}
	
		public void ProcessPending()
		{
			this.ProcessBuffer(true);
		}

		public void Shutdown(bool connect, bool wait)
		{
			if (connect)
			{
				// Mode 0 (wait) makes the loop below poll until the reading state is reached;
				// CompleteConnect and FailConnect also test this mode.
				this.connectMode = wait ? 0 : 1;
				this.sendReady = false;

				try
				{
					this.OnBeforeConnect();

					if (this.connectMode == 0)
					{
						// Polls through host.Id until connectionState becomes 1, failing with 1120
						// if the socket reference is cleared meanwhile.
						while (!this.IsReadingState())
						{
							if (this.socket == null)
								throw new ConnectionException(1120, "Connection dropped by remote host.");

							this.host.Id();
						}
					}				
				}
				catch (ConnectionException e)
				{
					// Checked before ResetHandler, so OnClosed is raised only when the connection
					// had reached state 2 with bytes still unread; the exception is then rethrown
					// to the caller.
					bool flag = (this.connectionState == 2) && this.HasUnreadData();
				
					this.ResetHandler();

					if (flag)
						this.OnClosed(this.lastError);
					
					throw e;
				}				
			}
			else
			{
				// Runs at most once: ResetHandler and OnClosed fire for a live socket, then the
				// break exits.
				while (this.socket != null)
				{
					this.ResetHandler();
					this.OnClosed(this.lastError);
					break;
				}
			}
		}

		public void SendAll(byte[] data)
		{
			this.SendBytes(data, 0, data.Length);
		}

		public void SendBytes(byte[] buffer, int offset, int count)
		{
			object sync = this.byl;

			lock (sync)
			{
				if (this.socket == null)
					throw new ConnectionException(1117, "Action impossible while not connected.");
			}

			// Plain sends use tag 1 and force only in blocking mode, so in non-blocking mode they
			// fail unless sendReady is set.
			this.SendInternal(buffer, offset, count, 1, this.blockingMode);
		}

		public void SendBuffered(byte[] buffer, int offset, int count, int tag)
		{
			this.SendInternal(buffer, offset, count, tag, true);
		}

		public void SendInternal(byte[] buffer, int offset, int count, int tag, bool force)
		{
			object sync = this.byl;

			lock (sync)
			{
				// Without force, a send needs sendReady; it is consumed on every send, so each
				// non-forced send needs sendReady set again.
				if (!this.sendReady && !force)
				{
					this.OnBlocked();
					throw new ConnectionException(135, "Operation would block.");
				}

				this.sendReady = false;
			}

			this.host.S(0, buffer, offset, count);
			
			// An attached stream handler takes over the outgoing bytes; otherwise the subclass's
			// DoSend sends them.
			if (this.streamHandler != null)
				this.streamHandler.eh(buffer, offset, count, tag);
			else
				this.DoSend(buffer, offset, count, tag, force);
		}
#endregion

#region protected functions

		protected void CopyFromBuffer(byte[] destination, int count)
		{
			// Copies count unread bytes starting at readOffset; only when the unread range wraps
			// and the copy crosses the array end is it split in two.
			if (this.writeOffset > this.readOffset)
				Array.Copy(this.receiveBuffer, this.readOffset, destination, 0, count);
			else if (this.readOffset + count <= this.receiveBuffer.Length)
				Array.Copy(this.receiveBuffer, this.readOffset, destination, 0, count);
			else
			{
				// Example with length 65537, readOffset 65530 and count 10: 7 bytes come from the
				// tail, then the remaining 3 from index 0 into destination offset 7.
				Array.Copy(this.receiveBuffer, this.readOffset, destination, 0, this.receiveBuffer.Length - this.readOffset);																			
				int remaining = count - (this.receiveBuffer.Length - this.readOffset);
				Array.Copy(this.receiveBuffer, 0, destination, this.receiveBuffer.Length - this.readOffset, remaining);																			
			}
		}

		protected byte[] ReadUntilTerminator(byte[] delimiter, ref bool found)
		{
			int next = this.scanPosition;
			int step = 0;
			int delimiterLength = delimiter.Length;
			byte[] result = null;
			int limit = this.GetMaxReceiveSize();

			// The effective limit is the smaller of both sizes when maxSendSize is positive; a
			// limit of 0 disables size-based cutting.
			if (this.GetMaxSendSize() > 0)
				limit = System.Math.Min(this.GetMaxSendSize(), limit);

			// The first pass uses step 0 so the current scanPosition is rechecked; later passes
			// advance one byte, and the loop ends once fewer than delimiterLength bytes remain
			// before writeOffset.
			while ((next = this.TryAdvanceIndex(this.scanPosition, step, delimiterLength)) != -1)
			{
				this.scanPosition = next;

				// When the scanned distance from readOffset reaches the limit, a block of exactly
				// limit bytes is returned with found left false.
				if (limit > 0 && this.WrapIndex(this.scanPosition, -this.readOffset) == limit)
				{
					result = new byte[limit];
					this.CopyFromBuffer(result, limit);
					break;
				}
				else
				{
					int position = this.scanPosition;
					int matched;

					// Compares the delimiter byte by byte from the scan index, wrapping at the
					// array end.
					for (matched = 0; matched < delimiterLength && this.receiveBuffer[position] == delimiter[matched]; matched++)
						position = this.WrapIndex(position, 1);

					if (matched == delimiterLength)
					{
						// Example: readOffset 0, buffered "ab\r\n", delimiter "\r\n": the match
						// starts at 2, position ends at 4, length is 4 - 2 = 2, giving "ab", and
						// scanPosition 4 drops the delimiter.
						int length = this.WrapIndex(position, -this.readOffset) - delimiterLength;
						result = new byte[length];
						this.CopyFromBuffer(result, length);
						this.scanPosition = position;
						found = true;
						break;
					}
				}

				step = 1;
			}

			return result;
		}

		/// <summary>
		/// Returns index plus step (wrapped) only if at least required unread bytes start there;
		/// e.g. writeOffset 10, next 8, required 2 gives 2 &gt;= 2, so 8 is returned.
		/// </summary>
		protected int TryAdvanceIndex(int index, int step, int required)
		{
			int next = this.WrapIndex(index, step);
			int result = this.WrapIndex(this.writeOffset, -next) >= required ? next : -1;
			return result;
		}

		/// <summary>
		/// Folds the sum back into the array only once, so delta must lie within one buffer length
		/// of the valid range.
		/// </summary>
		protected int WrapIndex(int index, int delta)
		{
			int wrapped = index + delta;

			if (wrapped < 0)
				wrapped += this.receiveBuffer.Length;
			else if (wrapped >= this.receiveBuffer.Length)
				wrapped -= this.receiveBuffer.Length;
	
			int result = wrapped;
			return result;
		}
		
		protected byte[] ReadLine()
		{
			int next = this.scanPosition;
			int step = 0;
			byte[] line = null;

			while ((next = this.TryAdvanceIndex(this.scanPosition, step, 1)) != -1)
			{
				this.scanPosition = next;
				int value = this.receiveBuffer[this.scanPosition];

				// A line ends at LF (10) or CR; the terminator is dropped, e.g. "hi\r" from
				// readOffset 0 moves scanPosition to 3 and yields length 3 - 1 = 2.
				if (value == 10 || value == '\r')
				{
					this.scanPosition = this.WrapIndex(this.scanPosition, 1);
					int length = this.WrapIndex(this.scanPosition, -this.readOffset) - 1;
					line = new byte[length];
					this.CopyFromBuffer(line, length);
					this.lastLineTerminator = value;
					break;
				}
				
				step = 1;
			}

			return line;
		}

		protected byte[] ReadAvailable()
		{
			byte[] data;
			int limit = this.GetMaxReceiveSize();

			if (this.GetMaxSendSize() > 0)
				limit = System.Math.Min(this.GetMaxSendSize(), limit);

			// Used when no delimiter matched: a full limit-sized block is released first, and with
			// an empty terminator all buffered bytes go out at once; otherwise null waits for more
			// data.
			if (limit > 0 && this.WrapIndex(this.writeOffset, -this.readOffset) >= limit)
			{
				data = new byte[limit];
				this.CopyFromBuffer(data, limit);
				this.scanPosition = this.WrapIndex(this.readOffset, limit);
				return data;
			}
			else if (this.terminator.Length == 0)
			{
				int length = this.WrapIndex(this.writeOffset, -this.readOffset);
				data = new byte[length];
				this.CopyFromBuffer(data, length);
				this.scanPosition = this.writeOffset;
				return data;
			}
			else
				return null;
		}

		protected int GetFreeSpace()
		{
			int free;

			// Counts only contiguous free space up to the array end, so Write may store fewer
			// bytes than offered, e.g. readOffset 100 and writeOffset 50 give 100 - 50 - 1 = 49.
			if (this.writeOffset >= this.readOffset)
			{
				free = this.receiveBuffer.Length - this.writeOffset;

				if (this.readOffset == 0)
					free--;
			}
			else
				free = this.readOffset - this.writeOffset - 1;

			int result = free;
			return result;
		}

		protected bool HasUnreadData()
		{
			bool result = this.readOffset != this.writeOffset;
			return result;
		}

		protected bool IsReadingState()
		{
			object sync = this.byl;

			lock (sync)
			{
				return this.connectionState == 1;
			}
		}

		protected void ResetHandler()
		{
			object sync = this.byl;

			lock (sync)
			{
				if (this.streamHandler != null)
				{
					// The handler's nW() is called only when the state is neither 0 nor 2; the
					// handler and temp buffer are dropped either way, and OnClosing always runs.
					if (this.connectionState != 0 && this.connectionState != 2)
						this.streamHandler.nW();
					
					this.streamHandler = (IStreamHandler)null;
					this.tempBuffer = (byte[])null;
					this.usesTempBuffer = this.discardPending = false;
				}

				this.OnClosing();
			}
		}
		
#endregion

#region protected connection functions
		
		protected void CompleteConnect()
		{
			// In wait mode (0), LockHelper.g is called on byl first; OnError(null) then passes no
			// error, and OnSendReady fires only if the socket is still set.
			if (this.connectMode == 0)
				LockHelper.g(this.byl);

			this.host.J(0);
			this.OnError((ConnectionException)null);
	
			if (this.socket != null)
				this.OnSendReady();
		}

		protected void FailConnect(ConnectionException error)
		{
			// Only the first error is stored in host.byj, and only in wait mode.
			if (this.connectMode == 0 && this.host.byj == null)
				this.host.byj = error;
						
			this.OnError(error);
			LockHelper.g(this.byl);
		}

		protected void WaitForIdle()
		{
			long rate = this.GetTransferRate();

			if (rate < 0)
				return;

			// A negative rate means idleTimeout is not positive and there is nothing to wait for;
			// otherwise host.Id is polled until the rate is no greater than idleTimeout.
			while (rate > this.idleTimeout)
			{
				this.host.Id();
				rate = this.GetTransferRate();
			}
		}

		protected void CommitWrite(int count)
		{
			try
			{
				// A non-positive count does not add bytes; it moves a non-zero state to 2, which
				// ProcessBuffer then treats as the end of input.
				if (count > 0)
				{
					if (this.streamHandler != null)
					{
						if (this.discardPending)
						{
							this.streamHandler.bK(this.receiveBuffer, this.readOffset, count);
							this.discardPending = false;
						}
						else
							this.streamHandler.bK(this.tempBuffer, 0, count);

						// Bytes handed to the stream handler do not enter the ring, so count drops
						// to 0 and writeOffset stays put, yet hasReceivedData is still set.
						count = 0;
					}

					// In temp-buffer mode the bytes in tempBuffer are copied into the ring at
					// writeOffset, and the mode and handler are cleared afterwards.
					if (this.usesTempBuffer)
					{
						if (this.tempBuffer != null)
							Array.Copy(this.tempBuffer, 0, this.receiveBuffer, this.writeOffset, count);
						else
							count = 0;

						this.usesTempBuffer = false;
						this.streamHandler = (IStreamHandler)null;
						this.tempBuffer = (byte[])null;
					}

					if (this.streamHandler == null)
						this.host.S(1, this.receiveBuffer, writeOffset, count);

					this.writeOffset = this.WrapIndex(this.writeOffset, count);
					this.hasReceivedData = true;
				}
				else if (this.connectionState != 0)
					this.connectionState = 2;

				ProcessPending();
			}
			catch
			{}
		}
		
#endregion

#region private function

		void ProcessBuffer(bool fromReceive)
		{
			// Processing tied to receiving is skipped in state 0.
			if (fromReceive && (this.connectionState == 0))
				return;

			// Re-entry, or a call from a thread other than host.byp when that is set, calls
			// LockHelper.g on byl and returns without processing.
			if (this.isProcessing || (this.host.byp != null && Thread.CurrentThread != this.host.byp))
			{
				LockHelper.g(this.byl);
				return;
			}

			this.isProcessing = true;

			try
			{
				Object currentSocket = this.socket;
				
				// The loop stops if the socket is replaced during a callback, so bytes of the old
				// connection are not cut further.
				while (this.socket == currentSocket)
				{
					if (this.lastLineTerminator != -1)
					{
						if (!this.HasUnreadData())
							break;

						// After a CR line end, a following LF is consumed so a CR/LF pair yields
						// one line and no empty second line.
						if (this.lastLineTerminator == '\r' && this.receiveBuffer[this.scanPosition] == 10)	// CR/LF - skip the line feed.
							this.readOffset = this.scanPosition = this.TryAdvanceIndex(this.scanPosition, 1, 0);
						
						this.lastLineTerminator = -1;
					}

					if (!this.autoProcess)
						break;
					
					if (this.HasUnreadData())
					{
						byte[] data;

						// Order of preference: lines when IsAsync, then terminator chunks, then
						// size-limited or unterminated blocks; each success moves readOffset to
						// scanPosition and loops again.
						if (this.IsAsync() && ((data = this.ReadLine()) != null))
						{
							this.readOffset = this.scanPosition;
							this.host.J(data.Length);
							this.OnReceived(data, true);
							continue;
						}

						if (this.terminator.Length != 0)
						{
							bool found = false;

							if ((data = this.ReadUntilTerminator(this.terminator, ref found)) != null)
							{
								this.readOffset = this.scanPosition;
								this.host.J(data.Length);
								this.OnReceived(data, found);
								continue;
							}
						}

						if ((data = this.ReadAvailable()) != null)
						{
							this.readOffset = this.scanPosition;
							this.host.J(data.Length);
							this.OnReceived(data, false);
							continue;
						}
					}
					
					// In state 2, bytes that no rule could take are discarded by collapsing both
					// offsets onto writeOffset.
					if (fromReceive && this.connectionState == 2)
						this.readOffset = this.scanPosition = this.writeOffset;

					break;
				}	
			}
			finally
			{
				this.isProcessing = false;
			
				// Shutdown is deferred until all buffered data has been delivered.
				if (this.closeRequested && this.closePending && !this.HasUnreadData())
				{
					this.closePending = false;
					this.Shutdown(false, false);
				}
			}
			
			// In state 2, once the buffer is empty, the connection is torn down, OnClosed gets the
			// last error, and the error is cleared so it is reported once.
			if (fromReceive && this.connectionState == 2 && !this.HasUnreadData())
			{
				this.ResetHandler();
				this.OnClosed(this.lastError);
				this.lastError = (ConnectionException)null;
			}

			// Reaching state 1 through receiving raises OnStateChanged.
			if (fromReceive && this.connectionState == 1)
				this.OnStateChanged();
		}

		long GetTransferRate()
		{
			object sync = this.byl;
			
			lock (sync)
			{
				long now = ArrayCopier.nP();
				
				// More than 60000 clock units since the last check start a new measuring window
				// with a zero byte count.
				if ((now - this.lastCheckTime) > 60000L)
				{
					this.lastCheckTime = this.windowStart = now;
					this.bytesInWindow = 0L;
				}
				
				if (this.idleTimeout <= 0)
					return -1;
				
				if ((now - this.windowStart) <= 0)
					return 0;
				
				if (this.bytesInWindow < 0)
					this.bytesInWindow = 0L;
				
				// Bytes per second over the window, e.g. 5000 bytes over 2000 elapsed units gives
				// 5000 / 2 = 2500.
				return (long)((double)this.bytesInWindow / ((double)(now - this.windowStart) / 1000d));
			}
		}

#endregion

#region overridable functions

		protected virtual bool ShouldReconnect()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The base versions of these hooks throw, so any path that calls them (Shutdown,
		/// ResetHandler, ProcessBuffer, SendInternal) fails unless a subclass overrides them.
		/// </summary>
		protected virtual void OnBeforeConnect()
		{
			throw new NotSupportedException();
		}

		protected virtual void OnClosing()
		{
			throw new NotSupportedException();
		}

		virtual public void OnStateChanged()
		{
			throw new NotSupportedException();
		}

		virtual public void DoSend(byte[] buffer, int offset, int count, int tag, bool force)
		{
			throw new NotSupportedException();
		}
#endregion

#region virtual methods

		virtual public void OnError(ConnectionException error)
		{
		}
		
		virtual public void OnClosed(ConnectionException error)
		{
		}

		virtual public void OnReceived(byte[] data, bool complete)
		{
		}

		virtual public void OnFault(ConnectionException error)
		{
		}

		virtual public void OnSendReady()
		{
		}

		virtual public void OnBlocked()
		{
		}

		virtual public void OnTagged(int tag, byte[] data)
		{
		}
		
#endregion

#region additional public functions

		public int Write(byte[] buffer, int offset, int count)
		{
			// Returns how many bytes were stored; the caller must offer the rest again, e.g. 300
			// bytes with 100 free stores 100 and returns 100.
			int copied = System.Math.Min(count, GetFreeSpace());
			Array.Copy(buffer, offset, receiveBuffer, writeOffset, copied);
			
			this.host.S(1, buffer, offset, copied);
			writeOffset = this.WrapIndex(writeOffset, copied);
			
			ProcessPending();
			int result = copied;
			return result;
		}

		public void SendWithTag(byte[] buffer, int offset, int count, int tag, int newTag)
		{
			// Sends with force, then records newTag so SendTagged passes it to OnTagged.
			this.DoSend(buffer, offset, count, tag, true);
			this.pendingTag = newTag;
		}

		public void SendTagged(byte[] data)
		{
			this.OnTagged(this.pendingTag, data);
		}

		public void OnFatal(ConnectionException error)
		{
		}

		public void OnIdle()
		{
		}

		public void Reset(bool close)
		{
			object sync = this.byl;

			lock (sync)
			{
				// Switches to temp-buffer mode, so CommitWrite next copies tempBuffer into the
				// ring and clears the handler state.
				this.usesTempBuffer = true;
				this.discardPending = false;
				this.streamHandler = (IStreamHandler)null;
				LockHelper.g(this.byl);
			}

			// With keepOpenOnClose set, a close request only moves the state to 2, leaving
			// teardown to ProcessBuffer once the buffer drains.
			if (close && this.keepOpenOnClose)
				this.connectionState = 2;
		}

		public void Poll()
		{
			this.host.Id();
		}

		public IStreamHandler GetStreamHandler()
		{
			IStreamHandler result = this.streamHandler;
			return result;
		}

		public void SetKeepOpenOnClose(bool value)
		{
			this.keepOpenOnClose = value;
		}

		public bool IsKeepOpenOnClose()
		{
			bool result = keepOpenOnClose;
			return result;
		}

		public void SetDrainable(bool value)
		{
			this.drainable = value;
		}

		public bool IsDrainable()
		{
			bool result = this.drainable;
			return result;
		}

		public void AttachStreamHandler(IStreamHandler handler)
		{
			this.socket.Blocking = true;
			this.tempBuffer = new byte[20480];
			// If nothing has been received yet, discardPending makes the first CommitWrite pass
			// the handler bytes from receiveBuffer at readOffset instead of tempBuffer.
			this.discardPending = !this.hasReceivedData;			
			this.usesTempBuffer = false;
			this.streamHandler = handler;
			this.streamHandler.nW((IConnectionOwner)this);

			// With data already received, the re-entry guard is cleared so OnStateChanged can run
			// processing at once.
			if (this.hasReceivedData)
			{
				this.isProcessing = false;
				this.OnStateChanged();
			}
		}

		public void DetachStreamHandler()
		{
			object sync = this.byl;

			lock (sync)
			{
				if (this.streamHandler != null)
				{
					// A drainable handler gets nW() and stays attached; otherwise it is dropped at
					// once and temp-buffer mode resumes.
					if (this.drainable)
						this.streamHandler.nW();
					else
					{
						this.streamHandler = (IStreamHandler)null;
						this.usesTempBuffer = true;
						this.discardPending = false;
					}
				}
			
				// Polls host.Id while holding the lock on byl until streamHandler is null, so in
				// drainable mode this waits for the handler to be cleared elsewhere.
				while (this.streamHandler != null)
				{
					this.host.Id();
				}			
			}

			// The handler forced the socket into blocking mode, so the configured mode is
			// restored.
			if (this.socket != null)
				this.socket.Blocking = this.blockingMode;
		}
	
		public bool HasReceivedData()
		{
			bool result = this.hasReceivedData;
			return result;
		}

		public void SetHasReceivedData(bool value)
		{
			this.hasReceivedData = value;
		}
#endregion
	}
}
