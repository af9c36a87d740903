/*
 * Exception carrying an integer error code beside its message and optional inner exception; j
 * returns the code and N the message.
 */
namespace rxo180C {
    using System;
    internal class CIt : Exception {
        private int code = 0;

        public CIt(Exception inner, int errorCode, string message) : base(message, inner) {
            this.code = errorCode;
        }
        public CIt(int errorCode, string message) : this(null, errorCode, message) {}
        public virtual int j() {
            int d = code;
            return d;
        }
        public virtual string N() {
            string c = Message;
            return c;
        }
    }
}
