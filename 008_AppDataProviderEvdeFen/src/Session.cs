/*
 * Holds per-session state around a CipherSuite: the Message field, an int counter, a ready flag
 * and a long sequence number. Write, Process, Receive and Read pass keys and IVs straight to
 * Message, so one of the two setters must assign it before those calls. The ready flag starts
 * false and only Reset turns it on, which also rewinds the sequence.
 */
using App.DataProvider.EvdeFen;


using System.Security.Cryptography;

namespace App.DataProvider.EvdeFen
{
    internal sealed class Session
    {

        public void SetMessageFromCode(int a)
        {
            this.Message = CipherSuite.CreateByCode(a);
        }


        public void SetMessage(CipherSuite a)
        {
            this.Message = a.Clone();
        }


        public int GetCounter()
        {
            int a = this.counter;
            return a;
        }


        public void SetCounter(int a)
        {
            this.counter = a;
        }


        public void Reset()
        {
            this.ready = true;
            this.sequence = 0L;
        }


        public bool IsReady()
        {
            bool a = this.ready;
            return a;
        }


        /// <summary>
        /// Post-increment: returns the value before adding one, so after Reset the first call gives
        /// 0 and the next gives 1.
        /// </summary>
        public long NextSequence()
        {
            long a;
            long b = this.sequence;
            this.sequence = b + 1L;
            a = b;
            return a;
        }


        public void Write(byte[] a)
        {
            this.Message.SetMacKey(a);
        }


        public void Process(byte[] a, byte[] b)
        {
            this.Message.SetKeyAndIv(a, b);
        }


        public void Receive(byte[] a)
        {
            this.Message.SetIv(a);
        }


        public byte[] Read()
        {
            byte[] a = this.Message.GetIv();
            return a;
        }


        public CipherSuite Message;


        private bool ready = false;


        private long sequence = 0L;


        private int counter;


    }
}
