/*
 * Implements a TCP connection on System.Net.Sockets, with every piece of shared state guarded by
 * the lock byl. Endpoint setters store host names and ports while no socket exists, and turn a
 * non-literal host name into an IPAddress with a DNS lookup on a thread-pool thread. Socket
 * options are stored in fields and pushed to a live socket when one is connected;
 * ApplySocketOptions pushes them again once a connect succeeds. OnBeforeConnect creates or reuses
 * a socket and runs ConnectWorker on the pool, which ends in OnConnected. Receives go through
 * BeginReceive and OnReceive. DoSend writes synchronously and, on a would-block error, hands the
 * wait to WaitWritable through SendState and the sendReady flag.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Globalization;
using System.Diagnostics;

namespace JsonOperations
{
  internal class TcpSocketConnection : SocketConnection, ISocketConnection
  {
    /// <summary>
    /// Returns the address of the live socket's remote endpoint when one exists, otherwise the
    /// configured remoteHost string. Any failure while reading the endpoint is rethrown wrapped in
    /// ConnectionException.
    /// </summary>
    public string GetRemoteHost()
    {
      lock (byl)
      {
        try
        {
          if (socket != null && socket.RemoteEndPoint != null)
            return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }
        catch (Exception ex)
        {
          throw new ConnectionException(ex);
        }
        return remoteHost;
      }
    }
    /// <summary>
    /// Rejected with code 101 while a socket exists. Null is stored as empty, and empty leaves
    /// remoteAddress null. An IP literal is used as it is; any other string is resolved by
    /// ResolveRemoteHost, and the caller stays in the loop below until it finishes.
    /// </summary>
    public void SetRemoteHost(string value)
    {
      lock (byl)
      {
        if (socket != null)
          throw new ConnectionException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");

        remoteHost = (value != null) ? value : "";
        // Cleared first so that an empty, unparsable or unresolved host leaves remoteAddress null,
        // which OnBeforeConnect rejects with code 102.
        remoteAddress = null;

        if (remoteHost.Length == 0)
          return;

        if (IPAddress.TryParse(remoteHost, out remoteAddress))
        {
          // With ipVersion 2 the address family of the literal decides useIPv6. For example, "::1"
          // sets useIPv6 to true and drops a localAddress from the IPv4 family, so the two
          // endpoints never mix families.
          if (ipVersion == 2)
          {
            useIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
            if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily)
              localAddress = null;
          }

          return;
        }

        // Set to null again so the wait loop below starts with its exit condition false.
        remoteAddress = null;

        // Each lookup gets a fresh token so that a late callback from an older lookup is ignored.
        // This loop waits for remoteAddress or for an error in host.byj, as the local lookup does.
        remoteResolveToken = new Object();
        try
        {
          host.U();
          ThreadPool.QueueUserWorkItem(resolveRemoteCallback, remoteResolveToken);

          while (remoteAddress == null && host.byj == null)
          {
            host.Id();
          }
        }
        finally
        {
          // After the wait, a lookup that has not yet entered its lock no longer matches the token
          // and returns without touching remoteAddress.
          remoteResolveToken = null;
        }
      }
    }
    public int GetRemotePort()
    {
      lock (byl)
      {
        if (socket != null && socket.RemoteEndPoint != null)
        {
          try
          {
            return ((IPEndPoint)socket.RemoteEndPoint).Port;
          }
          catch (Exception ex)
          {
            throw new ConnectionException(ex);
          }
        }

        return remotePort;
      }
    }
    /// <summary>
    /// Falls back in order: the live socket's local address, then the configured localHost, then
    /// the machine's own name from Dns.GetHostName.
    /// </summary>
    public string GetLocalHost()
    {
      lock (byl)
      {
        if (socket != null && socket.LocalEndPoint != null)
        {
          try
          {
            return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
          }
          catch (Exception ex)
          {
            throw new ConnectionException(ex);
          }
        }

        if (localHost.Length > 0)
          return localHost;

        return Dns.GetHostName();
      }
    }

    /// <summary>
    /// Works like SetRemoteHost, with error code 1119 and ResolveLocalHost as the lookup. Unlike
    /// the remote setter, an IP literal here does not change useIPv6.
    /// </summary>
    public void SetLocalHost(string value)
    {
      lock (byl)
      {
        if (socket != null)
        {
          string message = "Cannot change the LocalHost at this time. A connection is in progress.";
          throw new ConnectionException(1119, message);
        }

        if (value == null)
          value = "";

        localHost = value;
        // Cleared so that an empty host leaves localAddress null, and OnBeforeConnect then binds
        // to the wildcard address.
        localAddress = null;
        if (localHost.Length == 0)
          return;

        if (IPAddress.TryParse(localHost, out localAddress))
          return;

        localResolveToken = new Object();
        try
        {
          host.U();
          ThreadPool.QueueUserWorkItem(resolveLocalCallback, localResolveToken);

          while (localAddress == null && host.byj == null)
          {
            host.Id();
          }
        }
        finally
        {
          localResolveToken = null;
        }
      }
    }
    public int GetLocalPort()
    {
      lock (byl)
      {
        if (socket != null && socket.LocalEndPoint != null)
        {
          try
          {
            return ((IPEndPoint)socket.LocalEndPoint).Port;
          }
          catch (Exception ex)
          {
            throw new ConnectionException(ex);
          }
        }

        return localPort;
      }
    }

    /// <summary>
    /// Both port setters only store a value while no socket exists, failing with codes 100 and 106
    /// otherwise. Port 0 for the local side lets ConnectWorker choose how to bind.
    /// </summary>
    public void SetRemotePort(int value)
    {
      lock (byl)
      {
        if (socket == null)
          this.remotePort = value;
        else
        {
          string message = "Cannot change the RemotePort at this time. A connection is in progress.";
          throw new ConnectionException(100, message);
        }
      }
    }
    public void SetLocalPort(int value)
    {
      lock (byl)
      {
        if (socket != null)
        {
          string message = "Cannot change the LocalPort at this time. A connection is in progress.";
          throw new ConnectionException(106, message);
        }

        this.localPort = value;
      }
    }
    /// <summary>
    /// Maps true to ipVersion 1 and false to 0. Mode 2 can only be reached through SetIPVersion.
    /// Neither field is written under the lock here.
    /// </summary>
    public void SetUseIPv6(bool value)
    {
      this.useIPv6 = value;
      this.ipVersion = (value) ? 1 : 0;
    }
    public bool GetUseIPv6()
    {
      return this.useIPv6;
    }
    /// <summary>
    /// Accepts 0 to 2 and throws a plain Exception outside that range. Modes 1 and 2 both start
    /// with useIPv6 true. In mode 2, SetRemoteHost and ResolveRemoteHost later replace that value
    /// with the family of the remote address.
    /// </summary>
    public void SetIPVersion(int value)
    {
      if (value < 0 || value > 2)
        throw new Exception("Invalid IPVersion value.");

      this.ipVersion = value;
      this.useIPv6 = (value == 1 || value == 2);
    }
    public int GetIPVersion()
    {
      return this.ipVersion;
    }

    /// <summary>
    /// Gives the length of the allocated array, which can differ from receiveBufferSize after
    /// SetReceiveBufferOption.
    /// </summary>
    public int GetReceiveBufferLength()
    {
      lock (byl)
      {
        return this.receiveBuffer.Length;
      }
    }
    /// <summary>
    /// Rejected only while the socket is connected. It reallocates both receiveBuffer and
    /// tempBuffer at the new size, so any bytes already held in them are lost. These two arrays are
    /// the ones OnStateChanged hands to BeginReceive.
    /// </summary>
    public void SetReceiveBufferSize(int value)
    {
      lock (byl)
      {
        if (socket != null && socket.Connected)
          throw new ConnectionException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");

        if (socket != null)
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);

        this.receiveBufferSize = value;
        receiveBuffer = new byte[value];
        this.tempBuffer = new byte[value];
      }
    }
    /// <summary>
    /// Unlike SetReceiveBufferSize, this leaves the arrays as they are and only sets the OS option.
    /// A value of 2048 or less is stored but never sent to the socket, and failures are ignored.
    /// </summary>
    public void SetReceiveBufferOption(int value)
    {
      lock (byl)
      {
        if (socket != null && socket.Connected)
        {
          try
          {
            if (value > 2048)
              socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
          }
          catch { }
        }
        this.receiveBufferSize = value;
      }
    }
    public int GetReceiveBufferSize()
    {
      lock (byl)
      {
        return this.receiveBufferSize;
      }
    }
    /// <summary>
    /// Values above 2048 are applied at once to a connected socket, with failures ignored;
    /// ApplySocketOptions applies the stored value after the next connect.
    /// </summary>
    public void SetSendBufferSize(int value)
    {
      lock (byl)
      {
        if (socket != null && socket.Connected)
        {
          try
          {
            if (value > 2048)
              socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
          }
          catch { }
        }
        this.sendBufferSize = value;
      }
    }
    public int GetSendBufferSize()
    {
      lock (byl)
      {
        return this.sendBufferSize;
      }
    }

    /// <summary>
    /// Takes effect only while base.IsReadingState() holds. In any other state the call is ignored
    /// and nothing is stored, so GetOutOfBandInline returns false.
    /// </summary>
    public void SetOutOfBandInline(bool value)
    {
      lock (byl)
      {
        if (base.IsReadingState())
        {
          try
          {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, (value) ? 1 : 0);
          }
          catch (Exception ex)
          {
            string message = "Could not set OutOfBand: " + ex.Message;
            throw new ConnectionException(202, message);
          }
        }
      }
    }
    public bool GetOutOfBandInline()
    {
      lock (byl)
      {
        if (base.IsReadingState())
        {
          return ((int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline) != 0);
        }

        return false;
      }
    }
    /// <summary>
    /// The flag is mapped to a LingerOption. Enabled with lingerTime 0 turns lingering off, so
    /// Close returns at once. Enabled with a time lingers that many seconds. Disabled uses linger
    /// on with timeout 0, which makes Close reset the connection. ApplySocketOptions uses the same
    /// mapping.
    /// </summary>
    public void SetLingerEnabled(bool value)
    {
      lock (byl)
      {
        if (socket != null && socket.Connected)
        {
          try
          {
            LingerOption linger = null;
            if (value)
            {
              if (lingerTime == 0)
                linger = new LingerOption(false, 0);
              else
                linger = new LingerOption(true, lingerTime);
            }
            else
            {
              linger = new LingerOption(true, 0);
            }

            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, linger);
          }
          catch { }
        }
        this.lingerEnabled = value;
      }
    }
    public bool GetLingerEnabled()
    {
      bool result = false;
      lock (byl)
      {
        result = this.lingerEnabled;
      }
      return result;
    }
    /// <summary>
    /// Reapplies the current linger flag so that a new time reaches a connected socket at once.
    /// </summary>
    public void SetLingerTime(int value)
    {
      this.lingerTime = value;
      this.SetLingerEnabled(this.lingerEnabled);
    }
    public int GetLingerTime()
    {
      lock (byl)
      {
        return this.lingerTime;
      }
    }

    /// <summary>
    /// When keep-alive is on and a custom time or interval is set, builds the 12-byte value for
    /// IOControlCode.KeepAliveValues: three uint32 fields for on/off, idle time in ms and probe
    /// interval in ms. Unset values default to 7200000 and 1000. For example, time 30000 with
    /// interval 0 gives 1, 30000, 1000. Otherwise only the plain KeepAlive option is set. Socket
    /// errors are ignored, and the flag is stored either way.
    /// </summary>
    public void ApplyKeepAlive(bool value)
    {
      lock (byl)
      {
        if (socket != null && socket.Connected)
        {
          try
          {
            if (value && (keepAliveTime > 0 || this.keepAliveInterval > 0))
            {
              byte[] values = new byte[12];
              BitConverter.GetBytes((uint)((value) ? 1 : 0)).CopyTo(values, 0);
              BitConverter.GetBytes((uint)((keepAliveTime > 0) ? keepAliveTime : 7200000)).CopyTo(values, 4);
              BitConverter.GetBytes((uint)((this.keepAliveInterval > 0) ? keepAliveInterval : 1000)).CopyTo(values, 8);

              socket.IOControl(IOControlCode.KeepAliveValues, values, null);
            }
            else
              socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, (value) ? 1 : 0);
          }
          catch { }
        }
        this.keepAliveEnabled = value;
      }
    }
    public bool GetKeepAliveEnabled()
    {
      lock (byl)
      {
        return this.keepAliveEnabled;
      }
    }
    /// <summary>
    /// Keep-alive ends up enabled whenever the time or the interval is positive, or it was already
    /// on. For example, enabled false, interval 0 and value 5000 calls ApplyKeepAlive(true).
    /// Setting 0 never turns an enabled keep-alive off.
    /// </summary>
    public void SetKeepAliveTime(int value)
    {
      lock (byl)
      {
        this.keepAliveTime = value;
        this.ApplyKeepAlive((value > 0 || this.keepAliveInterval > 0 || this.keepAliveEnabled));
      }
    }
    public int GetKeepAliveTime()
    {
      lock (byl)
      {
        return this.keepAliveTime;
      }
    }
    public void SetKeepAliveInterval(int value)
    {
      lock (byl)
      {
        this.keepAliveInterval = value;
        this.ApplyKeepAlive((this.keepAliveTime > 0 || value > 0 || this.keepAliveEnabled));
      }
    }
    public int GetKeepAliveInterval()
    {
      lock (byl)
      {
        return this.keepAliveInterval;
      }
    }

    /// <summary>
    /// Sets the option at the TCP level on a connected socket, ignoring failures. The flag is
    /// stored for ApplySocketOptions either way.
    /// </summary>
    public void SetDebugEnabled(bool value)
    {
      lock (byl)
      {
        if (socket != null && socket.Connected)
        {
          try
          {
            socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
          }
          catch { }
        }
        this.debugEnabled = value;
      }
    }
    public bool GetDebugEnabled()
    {
      lock (byl)
      {
        return this.debugEnabled;
      }
    }
    /// <summary>
    /// The live socket changes only in the reading state, but blockingMode is always stored, and
    /// ApplySocketOptions copies it onto each new connection.
    /// </summary>
    public void SetBlocking(bool value)
    {
      lock (byl)
      {
        if (base.IsReadingState())
        {
          socket.Blocking = value;
        }
        this.blockingMode = value;
      }
    }
    public bool GetBlocking()
    {
      lock (byl)
      {
        if (socket != null)
          return socket.Blocking;
        return blockingMode;
      }
    }
    /// <summary>
    /// Answers from the base class's HasUnreadData. OnStateChanged uses it to decide whether a
    /// requested close is deferred.
    /// </summary>
    public bool CanWrite()
    {
      return this.HasUnreadData();
    }

    /// <summary>
    /// Starts the next receive. hasReceivedData is cleared before any receive begins, so further
    /// calls return at once until OnConnected, the stream-handler branch below or other code sets
    /// it again. Nothing starts when GetFreeSpace reports no room.
    /// </summary>
    public override void OnStateChanged()
    {
      if (hasReceivedData == false)
        return;

      int length = GetFreeSpace();
      if (length <= 0)
        return;

      hasReceivedData = false;

      byte[] data = receiveBuffer;
      int offset = writeOffset;

      if (streamHandler != null)
      {
        // When streamHandler.ne() is true, no socket read happens here. The count returned by
        // streamHandler.bT for receiveBuffer at writeOffset is passed to host.S and added to
        // writeOffset through WrapIndex. The flag is then set again, and ProcessPending continues
        // the cycle.
        if (streamHandler.ne())
        {
          int ret = streamHandler.bT(data, offset, length);
          this.host.S(1, data, offset, ret);
          writeOffset = WrapIndex(writeOffset, ret);
          hasReceivedData = true;
          ProcessPending();
          return;
        }

        // With a stream handler, socket data is read into the whole of tempBuffer from offset 0
        // instead of into the receive buffer.
        data = tempBuffer;
        offset = 0;
        length = tempBuffer.Length;
      }

      try
      {
        socket.BeginReceive(data, offset, length, SocketFlags.None, receiveCallback, socket);
      }
      catch (Exception ex)
      {
        // A failed BeginReceive is reported through OnFault. The connection is then shut down at
        // once, unless a close was requested while unread data remains; in that case only
        // closePending is set. Errors from this cleanup are swallowed.
        OnFault(new ConnectionException(ex));

        try
        {
          if (closeRequested && CanWrite())
            closePending = true;
          else
            Shutdown(false, false);
        }
        catch { }
      }
    }

    /// <summary>
    /// Sends the bytes with SocketFlags.OutOfBand, but only in the reading state. Null or empty
    /// input does nothing, and send errors are rethrown as ConnectionException code 0.
    /// </summary>
    public void SendUrgentData(byte[] value)
    {
      if (value != null && value.Length > 0 && base.IsReadingState())
      {
        try
        {
          socket.Send(value, 0, value.Length, SocketFlags.OutOfBand);
        }
        catch (Exception ex)
        {
          string message = "Error sending TCP urgent data: " + ex.Message;
          throw new ConnectionException(0, message);
        }
      }
    }

    /// <summary>
    /// Sends until length is used up, or once when block is false. pendingTag ends up as the total
    /// bytes sent by this call. While it runs, isDisposed is true and workerThread holds the
    /// sending thread; OnClosing reads both to wait for a send on another thread.
    /// </summary>
    public override void DoSend(byte[] buffer, int offset, int length, int mode, bool block)
    {
      pendingTag = 0;
      try
      {
        this.isDisposed = true;
        this.workerThread = LockHelper.I();

        Socket currentSocket = socket;

        while (length > 0)
        {
          lock (byl)
          {
            // In blocking mode, polls for writability in 1 ms steps, calling host.Id() between
            // polls. It stops early on a stored error, or if the socket is closed or replaced
            // since the call began.
            while (lastError == null && block && socket != null && currentSocket == socket)
            {
              if (socket.Poll(1000, SelectMode.SelectWrite))
                break;

              host.Id();
            }

            if (lastError != null)
              throw lastError;

            WaitForIdle();

            // currentSocket was captured at the start, so a reconnect in the middle of the call
            // stops it with code 1117 rather than writing to a different connection.
            if (!(currentSocket == socket && socket != null))
              throw new ConnectionException(1117, "Action impossible while not connected.");
          }

          try
          {
            // The write runs outside the lock. ret can be smaller than length, and the loop then
            // sends the rest from the advanced offset.
            int ret = socket.Send(buffer, offset, length, SocketFlags.None);
            host.J(ret);

            if (mode != 1)
            {
              byte[] data = null;
              // OnTagged gets a copy of only the bytes sent when ret is smaller than the buffer.
              // For example, a 100-byte buffer with ret 60 passes a 60-byte copy; a full send
              // passes the buffer itself.
              if (ret < buffer.Length)
                data = ByteUtilities.F(buffer, offset, ret);
              else
                data = buffer;

              OnTagged(ret, data);
            }

            pendingTag += ret;
            offset += ret;
            length -= ret;

            lock (byl)
            {
              this.lastCheckTime = ArrayCopier.nP();
              this.bytesInWindow += ret;
            }

            if (!block)
              break;
          }
          catch (Exception ex)
          {
            // Any error other than a SocketException with code 10035 ends the connection:
            // isDisposed is cleared, OnClosing and OnClosed run if the socket is still connected,
            // and the error is rethrown.
            if (!(ex is SocketException && ConnectionException.t(ex) == 10035))
            {
              ConnectionException error = new ConnectionException(ex);

              lock (byl)
              {
                this.isDisposed = false;
                if (socket != null && socket.Connected)
                {
                  OnClosing();
                  OnClosed(error);
                }
              }
              throw error;
            }

            lock (byl)
            {
              // On would-block, WaitWritable polls on a pool thread. A non-blocking caller is told
              // through OnBlocked and gets code 135. A blocking caller waits until WaitWritable
              // sets sendReady, then clears the flag for the next round.
              TcpSocketConnection.SendState sendState = new TcpSocketConnection.SendState(socket, block);

              ThreadPool.QueueUserWorkItem(waitWritableCallback, sendState);

              if (!block)
              {
                this.OnBlocked();
                throw new ConnectionException(135, "Operation would block.");
              }
              else
              {
                while (!sendReady)
                {
                  try
                  {
                    host.Id();
                  }
                  catch (Exception waitError)
                  {
                    // If the wait itself throws, IsBlocking is cleared so that WaitWritable takes
                    // the non-blocking path and calls OnSendReady.
                    sendState.IsBlocking = false;
                    throw waitError;
                  }
                }
                sendReady = false;
              }
            }
          }
        }

        // Left true after a full send, so the next DoSend or WaitWritable does not wait for
        // writability that was already seen.
        this.sendReady = true;
      }
      finally
      {
        this.isDisposed = false;
        this.workerThread = null;
      }
    }
    
    /// <summary>
    /// Resets the read and write offsets and the state before each connect. A missing remoteAddress
    /// fails with 102. With no local address, the wildcard of the chosen family is used.
    /// </summary>
    protected override void OnBeforeConnect()
    {
      host.byj = null;
      readOffset = 0;
      writeOffset = 0;
      scanPosition = 0;
      connectionState = 0;

      if (remoteAddress == null)
        throw new ConnectionException(102, "The RemoteHost address is invalid.");

      if (localAddress == null)
        localAddress = (useIPv6) ? IPAddress.IPv6Any : IPAddress.Any;

      // A socket already placed in pendingSocket is used in place of a new one. If it is already
      // connected, OnConnected runs at once; otherwise the connect runs on the thread pool.
      if (pendingSocket != null)
      {
        socket = pendingSocket;
        pendingSocket = null;
      }
      else
      {
        socket = new Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

        if (this.IsReading())
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
      }

      if (!socket.Connected)
      {
        System.Threading.ThreadPool.QueueUserWorkItem(connectCallback, socket);
      }
      else
        this.OnConnected(socket);
    }

    /// <summary>
    /// Runs on a pool thread and returns if the socket was replaced since it was queued. Bind and
    /// connect errors are stored in lastError rather than thrown, and OnConnected always runs at
    /// the end to report success or that error.
    /// </summary>
    private void ConnectWorker(object target)
    {
      lock (byl)
      {
        Socket s = target as Socket;
        if (s != socket)
          return;

        connecting = true;
      }

      try
      {
        if (!socket.Connected)
        {
          // With no local port and IsSuspended() true, tries ports upward from 512 plus
          // ArrayCopier.nP() modulo 300, stopping below 1000. For example, a remainder of 250
          // tries 762 to 999, and code 5001 is stored if all of them fail.
          if (this.localPort == 0 && this.IsSuspended())
          {
            bool bound = false;
            int RBPort = 512 + (int)(ArrayCopier.nP() % 300);

            while (!bound && RBPort < 1000)
            {
              try
              {
                socket.Bind(new IPEndPoint(localAddress, RBPort));
                bound = true;
              }
              catch (SocketException) { this.host.J(0); }

              ++RBPort;
            }

            if (!bound)
              lastError = new ConnectionException(5001, "All addresses are in use at this moment.");
          }
          else
          {
            try
            {
              socket.Bind(new IPEndPoint(localAddress, localPort));
            }
            catch (Exception ex)
            {
              // A failed bind to port 0 is ignored when ConnectionBase.B() is true. The connect
              // then goes ahead without an explicit bind.
              if (!ConnectionBase.B() || localPort != 0)
              {
                if (localPort == 0)
                  lastError = new ConnectionException(ex, 5001, "Could not bind to LocalAddress.");
                else
                  lastError = new ConnectionException(ex, 5001, "Could not bind to LocalAddress or LocalPort.");
              }
            }
          }

          if (lastError == null)
          {
            try
            {
              socket.Connect(new IPEndPoint(remoteAddress, remotePort));
            }
            catch (Exception ex)
            {
              lastError = new ConnectionException(ex, 700, "Connection failed: " + ex.Message);
            }
          }
        }

        OnConnected(socket);
      }
      catch { }
    }

    /// <summary>
    /// Pushes the stored settings onto the new socket. When a setting fails, the socket's actual
    /// value is read back into the field where possible, so the getters report what really applies.
    /// Buffer sizes of 2048 or less are left at the OS default.
    /// </summary>
    private void ApplySocketOptions()
    {
      socket.Blocking = this.blockingMode;

      try
      {
        socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, (debugEnabled) ? 1 : 0);
      }
      catch
      {
        try
        {
          this.debugEnabled = ((int)socket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1);
        }
        catch { }
      }

      try
      {
        this.ApplyKeepAlive(this.keepAliveEnabled);
      }
      catch
      {
        try
        {
          this.keepAliveEnabled = ((int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1);
        }
        catch { }
      }
      try
      {
        if (receiveBufferSize > 2048)
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, receiveBufferSize);
      }
      catch
      {
        try
        {
          receiveBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
        }
        catch { }
      }
      try
      {
        if (sendBufferSize > 2048)
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, sendBufferSize);
      }
      catch
      {
        try
        {
          sendBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
        }
        catch { }
      }

      LingerOption linger = null;
      try
      {
        if (this.lingerEnabled)
        {
          if (this.lingerTime == 0)
            linger = new LingerOption(false, 0);
          else
            linger = new LingerOption(true, lingerTime);
        }
        else
        {
          linger = new LingerOption(true, 0);
        }
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, linger);
      }
      catch { }
    }
    
    /// <summary>
    /// Stops the receive cycle, then shuts down receive and send and closes the socket. The
    /// shutdowns are skipped while a connect is still in progress on an unconnected socket. Every
    /// failure goes to OnFault and is not thrown, and the socket is always nulled.
    /// </summary>
    protected override void OnClosing()
    {
      hasReceivedData = autoProcess = false;
      
      if (socket != null)
      {
        if (!(this.connecting && !socket.Connected))
        {
          try
          {
            socket.Shutdown(SocketShutdown.Receive);
          }
          catch (Exception ex)
          {
            OnFault(new ConnectionException(ex));
          }

          // Waits while DoSend runs on another thread and connectionState is neither 0 nor 2. The
          // workerThread check keeps a sending thread from waiting on itself.
          while (isDisposed && connectionState != 0 && connectionState != 2 && workerThread != LockHelper.I())
          {
            host.Id();
          }

          try
          {
            socket.Shutdown(SocketShutdown.Send);
          }
          catch (Exception ex)
          {
            OnFault(new ConnectionException(ex));
          }
        }

        try
        {
          socket.Close();
        }
        catch (Exception ex)
        {
          OnFault(new ConnectionException(ex));
        }

        socket = null;
      }
      
      readOffset = 0;
      writeOffset = 0;
      scanPosition = 0;
      connectionState = 0;
    }
    /// <summary>
    /// Runs on a pool thread and does nothing if its token is stale. It takes the first address of
    /// the family chosen by useIPv6, or the first address when none matches. For example, [IPv6,
    /// IPv4] with useIPv6 false gives the IPv4 entry. Failures, including an empty address list,
    /// are stored in host.byj, which ends the caller's wait.
    /// </summary>
    private void ResolveLocalHost(object token)
    {
      lock (byl)
      {
        if (token != this.localResolveToken)
          return;

        try
        {
          IPHostEntry ip = Dns.GetHostEntry(localHost);
          localAddress = ip.AddressList[0];

          for (int i = 0; i < ip.AddressList.Length; ++i)
          {
            if (ip.AddressList[i].AddressFamily == ((useIPv6) ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
            {
              localAddress = ip.AddressList[i];
              break;
            }
          }
        }
        catch (Exception ex)
        {
          host.byj = new ConnectionException(ex);
        }

        localResolveToken = null;
        LockHelper.g(byl);
      }
    }
    /// <summary>
    /// Chooses the address the same way as ResolveLocalHost. In ipVersion 2 mode it also makes
    /// useIPv6 follow the result and drops a local address of the other family. Unlike the local
    /// lookup, it leaves clearing the token to SetRemoteHost.
    /// </summary>
    private void ResolveRemoteHost(object token)
    {
      lock (byl)
      {
        if (token != this.remoteResolveToken)
          return;

        try
        {
          IPHostEntry ip = Dns.GetHostEntry(remoteHost);
          remoteAddress = ip.AddressList[0];

          for (int i = 0; i < ip.AddressList.Length; ++i)
          {
            if (ip.AddressList[i].AddressFamily == ((useIPv6) ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
            {
              remoteAddress = ip.AddressList[i];
              break;
            }
          }

          if (ipVersion == 2)
          {
            useIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
            if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily)
              localAddress = null;
          }
        }
        catch (Exception ex)
        {
          host.byj = new ConnectionException(ex);
        }

        LockHelper.g(byl);
      }
    }

    /// <summary>
    /// Completion of BeginReceive. Culture setup failures are ignored, and a completion for a
    /// socket that is no longer current is dropped.
    /// </summary>
    private void OnReceive(IAsyncResult ar)
    {
      lock (byl)
      {
        try
        {
          if (!ByteUtilities.id(host.o()))
          {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(host.o());
          }
          if (!ByteUtilities.id(host.k()))
          {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(host.k());
          }
        }
        catch { }

        if (ar.AsyncState != socket)
          return;

        Int32 bytesRead = 0;

        try
        {
          bytesRead = socket.EndReceive(ar);
        }
        catch (Exception ex)
        {
          // While IsRunning() holds and isDisposed is false, the listed socket codes are dropped
          // instead of stored. The receive then ends with bytesRead 0 and no lastError.
          if (this.IsRunning())
          {
            if (ex is SocketException)
            {
              switch (ConnectionException.t(ex))
              {
                case 995:
                case 10052:
                case 10053:
                case 10054:
                  {
                    if (!isDisposed)
                      ex = null;
                  } break;
              }
            }
          }

          if (ex != null)
            lastError = new ConnectionException(ex);
        }

        // Runs on every current completion, including 0 bytes or a failure.
        CommitWrite(bytesRead);
      }
    }
    /// <summary>
    /// Pool-thread side of a would-block send. It polls in 1 ms steps, calling LockHelper.R(byl,
    /// 10) between polls, and gives up silently if the socket is closed or replaced. Once writable,
    /// it sets sendReady, and when the sender is not blocking it raises OnSendReady.
    /// </summary>
    private void WaitWritable(object state)
    {
      lock (byl)
      {
        TcpSocketConnection.SendState sendState = state as TcpSocketConnection.SendState;
        object target = sendState.Socket;

        while (!sendReady)
        {
          if (socket == null || target != socket)
            return;

          try
          {
            sendReady = socket.Poll(1000, SelectMode.SelectWrite);
            LockHelper.R(byl, 10);
            if (!sendState.IsBlocking)
              host.Xd(1);
          }
          catch (Exception) { }
        }

        if (target != socket)
          return;

        this.sendReady = true;

        if (!sendState.IsBlocking)
        {
          this.OnSendReady();
        }

        LockHelper.g(byl);
      }
    }

    /// <summary>
    /// On success: applies the options, sets connectionState to 1 and marks send and receive as
    /// ready, which lets OnStateChanged start the first receive. It then calls CompleteConnect, and
    /// ProcessPending runs only if the socket was not replaced meanwhile. On failure it resets the
    /// handler and reports lastError through FailConnect, then clears it. Exceptions are swallowed.
    /// </summary>
    private void OnConnected(object target)
    {
      try
      {
        lock (byl)
        {
          this.connecting = false;
          if (socket != null && socket.Connected)
          {
            this.ApplySocketOptions();

            this.connectionState = 1;
            this.sendReady = this.hasReceivedData = true;

            this.CompleteConnect();

            if (target != this.socket)
              return;

            ProcessPending();
          }
          else
          {
            ResetHandler();
            FailConnect(lastError);
            lastError = null;
          }
          LockHelper.g(byl);
        }
      }
      catch { }
    }

    /// <summary>
    /// Each lookup stores a fresh object here; the resolve methods compare identity, so a lookup
    /// that has been replaced or finished cannot overwrite the address.
    /// </summary>
    private object remoteResolveToken = null;
    private IPAddress remoteAddress = null;
    private object localResolveToken = null;
    private IPAddress localAddress = null;
    private string remoteHost = "";
    private int remotePort = 0;
    private bool useIPv6 = false;
    private int ipVersion = 0;
    private string localHost = "";
    private int localPort = 0;
    /// <summary>
    /// Defaults depend on PlatformInfo.B(): 64 KiB for both buffers below 6, otherwise 1 MiB to
    /// receive and 256 KiB to send.
    /// </summary>
    private int receiveBufferSize = (PlatformInfo.B() < 6) ? 65536 : 1048576;
    private int sendBufferSize = (PlatformInfo.B() < 6) ? 65536 : 262144;
    /// <summary>
    /// With linger enabled and time 0, the default maps to LingerOption(false, 0).
    /// </summary>
    private bool lingerEnabled = true;
    private int lingerTime = 0;
    private bool debugEnabled = false;
    private bool keepAliveEnabled = false;
    private int keepAliveTime = 0;
    private int keepAliveInterval = 0;
    private bool connecting = false;


    /// <summary>
    /// The constructor creates these delegates once, so every receive, lookup, wait and connect
    /// reuses the same instance.
    /// </summary>
    private AsyncCallback receiveCallback = null;
    private WaitCallback resolveRemoteCallback = null;
    private WaitCallback resolveLocalCallback = null;
    private WaitCallback waitWritableCallback = null;
    private WaitCallback connectCallback = null;

    internal TcpSocketConnection(ConnectionContext context, Socket acceptedSocket, Object owner) : base(context, acceptedSocket, owner)
    {
      this.receiveCallback = new AsyncCallback(OnReceive);
      this.resolveLocalCallback = new WaitCallback(ResolveLocalHost);
      this.resolveRemoteCallback = new WaitCallback(ResolveRemoteHost);
      this.waitWritableCallback = new WaitCallback(WaitWritable);
      this.connectCallback = new WaitCallback(ConnectWorker);
    }

    /// <summary>
    /// Passed to WaitWritable. It holds the socket that was current when the send would block, so a
    /// later socket is not signalled, and whether the sender is waiting. IsBlocking is cleared if
    /// that wait fails.
    /// </summary>
    private sealed class SendState
    {
      public object Socket = null;
      public bool IsBlocking = false;

      public SendState(object socket, bool isBlocking)
      {
        this.Socket = socket;
        this.IsBlocking = isBlocking;
      }
    }

  }
}
