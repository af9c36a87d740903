/*
 * A connection that passes its alert, close, record, error, failure, data and text callbacks to
 * its ConnectionHandler, tagged with ConnectionId. It also stores the secure flag set through
 * SetSecure, and it can drop one record that arrives right after ResetEpoch.
 */
using System;
using System.Net.Sockets;

namespace JsonOperations
{
    internal sealed class SocketConnection2 : SocketConnectionBase, System.ICloneable
    {
        private ConnectionHandler handler = null;

        /// <summary>
        /// Set to 0x10 by ResetEpoch when rW() is true, otherwise 0; every received record clears
        /// it.
        /// </summary>
        private int skipFinishedFlag = 0;

        protected internal bool Established = false;

        protected internal string ConnectionId = null;

        private byte[] sessionData = ConnectionBase.f;

        internal SocketConnection2(ConnectionHandler handler, Socket socket, object state, string connectionId) : base(null, socket, state)
        {
            this.handler = handler;
            ConnectionId = connectionId;
        }

        public override void SetSecure(bool secure)
        {
            Established = secure;
        }

        public override bool IsSecure()
        {
            bool result = Established;
            return result;
        }

        public void Send(ConnectionMessage message)
        {
            this.HZ(message);
        }

        public override void ResetEpoch()
        {
            skipFinishedFlag = rW() ? 0x10 : 0;
        }

        public override void OnAlert(int code, String message)
        {
            this.handler.F(this.ConnectionId, code, message);
        }

        public override void OnClosed()
        {
            this.handler.q(this.ConnectionId);
        }

        public override void OnReceiveRecord(byte[] record, bool last)
        {
            // Only the first record after ResetEpoch can be dropped, and only when its first four
            // bytes match exactly; the flag is cleared either way, so a record that does not match
            // is delivered and later matching records are not dropped. When the flag is 0 the &&
            // stops before the record is indexed.
            bool skipRecord = skipFinishedFlag > 0 && record[0] == 0x14 && record[1] == 0 && record[2] == 0 && record[3] == 0xc;

            if (skipRecord)
            {
                skipFinishedFlag = 0;
            }
            else
            {
                skipFinishedFlag = 0;
                this.handler.N(this.ConnectionId, record, last);
            }
        }

        public override void OnError(int code, String message)
        {
            this.handler.v(this.ConnectionId, code, message);
        }

        public override void OnFailure(int code, String message)
        {
            this.handler.H(this.ConnectionId, code, message);
        }

        public override void OnDataReceived(byte[] data, String name, String value, String extra, bool[] flags)
        {
            this.handler.N(this.ConnectionId, data, name, value, extra, flags);
        }

        public override void OnTextReceived(String text)
        {
            this.handler.B(this.ConnectionId, text);
        }

        public object Clone()
        {
            // Every call throws with code 702, although the class declares ICloneable.
            throw new ConnectionException(702, "Clone is not supported by Connection.");
        }
    }
}
