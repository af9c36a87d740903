/*
 * Caches the result of one key request: the request bytes as token, the response bytes as secret,
 * an optional owner string, and the Clock.B() value taken at construction. IsValid compares that
 * stamp against LifetimeTicks, and IsOlderThan orders tickets by it. ToTokenText turns token bytes
 * into the text that GetTokenText returns and that TicketCache uses as its key.
 */
using App.DataProvider.EvdeFen;
using System;


using System.Security.Cryptography;

namespace App.DataProvider.EvdeFen
{
    /// <summary>对取 key 结果做的缓存 </summary>
    internal sealed class Ticket
    {
        /// <summary>构造函数 </summary>
        /// <param name="a">请求串行数据 </param>
        /// <param name="b">响应串行数据 </param>
        public Ticket(byte[] a, byte[] b)
        {
            // Keeps references to both arrays as passed; a null or empty token leaves the ticket
            // permanently invalid.
            this.token = a;
            this.secret = b;
            this.created = Clock.B();
        }


        public byte[] GetToken()
        {
            byte[] a = this.token;
            return a;
        }


        public byte[] GetSecret()
        {
            byte[] a = this.secret;
            return a;
        }


        public void SetOwner(string a)
        {
            this.owner = a;
        }


        public bool IsOwner(string a)
        {
            bool b;
            bool c = a == null;
            if (c)
            {
                b = false;
            }
            else
            {
                // An owner that was never set stays null, so no name matches it.
                b = a.Equals(this.owner);
            }
            return b;
        }


        public string GetTokenText()
        {
            string a = Ticket.ToTokenText(this.token);
            return a;
        }


        public bool IsValid()
        {
            bool result;
            bool flag = this.token != null && this.token.Length != 0;
            if (flag)
            {
                long num = Clock.B();
                // Valid only strictly before expiry: with created 1,000 and LifetimeTicks
                // 36,000,000, a Clock.B() of 36,000,999 passes and 36,001,000 fails.
                result = (num < this.created + Ticket.LifetimeTicks);
            }
            else
            {
                result = false;
            }
            return result;
        }


        public bool IsOlderThan(Ticket a)
        {
            // A null argument counts as newer than any ticket, and equal stamps return false.
            return a == null || this.created < a.created;
        }


        /// <summary>请求串行数据的 sha </summary>
        /// <param name="a"></param>
        public static string ToTokenText(byte[] a)
        {
            string b = TextEncoder.Bh(ByteEncoder.kY(a, true));
            return b;
        }


        /// <summary>缓存的数据是否和参数匹配 </summary>
        public bool MatchesToken(byte[] a)
        {
            bool b;
            // Different lengths fail at once; otherwise the first differing byte returns false,
            // and only a full match reaches true.
            bool c = a.Length != this.token.Length;
            if (c)
            {
                b = false;
            }
            else
            {
                for (int d = 0; d < a.Length; d++)
                {
                    c = (a[d] != this.token[d]);
                    if (c)
                    {
                        b = false;
                        return b;
                    }
                }
                b = true;
            }
            return b;
        }


        public static long LifetimeTicks = 36000000L;


        private byte[] token;


        private byte[] secret;


        private long created;


        private string owner;


    }
}
