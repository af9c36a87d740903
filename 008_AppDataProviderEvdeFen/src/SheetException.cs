/*
 * An exception that carries an integer error code alongside its message and optional inner
 * exception. The two-argument constructor passes a null inner exception, and GetMessage returns
 * Message.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    class SheetException : System.Exception
    {
        private int errorCode = 0;

        public SheetException(System.Exception inner, int errorCode, string message) : base(message, inner)
        {
            this.errorCode = errorCode;
        }

        public SheetException(int errorCode, string message) : this(null, errorCode, message)
        {
        }

        public virtual int GetErrorCode()
        {
            return errorCode;
        }

        public virtual string GetMessage()
        {
            return Message;
        }
    }
}
