/*
 * Adapts a socket-backed Jti to the Jio handler. Each event override forwards to J and passes
 * along the id held in cyr, so one handler can tell instances apart. The class also keeps an
 * enabled flag, and after uR arms it, it can drop one incoming frame.
 */
using System;
using System.Net.Sockets;

namespace rfo170L
{
    internal sealed class Jrd : Jti, System.ICloneable
    {
        private Jio J = null;
        /// <summary>
        /// Set by uR to 16 when base.UE() is true and to 0 otherwise. Any nonzero value arms mD to
        /// swallow the next frame that starts with bytes 20, 0, 0, 12.
        /// </summary>
        private int R = 0;
        protected internal bool i = false;
        protected internal string cyr = null;
        private byte[] o = Jtt.J;

        internal Jrd(Jio handler, Socket socket, object state, string id)
            : base(null, socket, state)
        {
            this.J = handler;
            this.cyr = id;
        }

		public override void jz(bool enabled)
		{
            this.i = enabled;
		}

		public override bool jC()
		{
			return this.i;
		}

        public void M(Jte value)
        {
            kz(value);
        }

        public override void uR()
        {
            this.R = base.UE() ? 16 : 0;
        }

        public override void mS(int code, string message)
		{
			this.J.o(this.cyr, code, message);
		}
		public override void uK()
		{
			this.J.e(this.cyr);
		}
        public override void mD(byte[] data, bool flag)
        {
            // The filter fires at most once: R is cleared here on a match and also below on any
            // other frame. So only the first frame after uR can be dropped, and a matching frame
            // never reaches the handler.
            if (this.R > 0 && data[0] == 20 && data[1] == 0 && data[2] == 0 && data[3] == 12)
            {
                this.R = 0;
                return;
            }

            this.R = 0;
			this.J.i(this.cyr, data, flag);
		}
		public override void mI(int code, string message)
		{
			this.J.y(this.cyr, code, message);
		}
		public override void mu(int code, string message)
		{
			this.J.v(this.cyr, code, message);
		}
		public override void K(byte[] data, string ofileName, string nfileName, string columnSource, bool[] ignoreValues)
		{
			this.J.S(this.cyr, data, ofileName, nfileName, columnSource, ignoreValues);
		}
		public override void K(string message)
		{
			this.J.q(this.cyr, message);
		}

        public Object Clone()
        {
            // Cloning is refused with error code 702 even though ICloneable is declared.
            throw new JYJ(702, "Clone is not supported by Connection.");
        }
    }
}
