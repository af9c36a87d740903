/*
 * Keeps Ticket objects keyed by their token text, and each public method takes a Monitor lock on
 * syncRoot. Store adds a ticket and, while still holding the lock, calls EvictEntries when
 * StoreHelper.a on the entries exceeds capacity. Find looks a ticket up by its raw request bytes,
 * converting them with Ticket.ToTokenText, and clears any entry whose ticket is no longer valid.
 */
using App.DataProvider.EvdeFen;
using System.Collections;
using System.Threading;

namespace App.DataProvider.EvdeFen
{
    internal sealed class TicketCache
    {

        public void Store(Ticket a)
        {
            bool flag = false;
            object obj = null;
            try
            {
                Monitor.Enter(obj = this.syncRoot, ref flag);
                StoreHelper.p(this.entries, a.GetTokenText(), a);
                // Eviction runs only when StoreHelper.a exceeds capacity; a result of exactly 200
                // leaves the entries alone.
                bool flag2 = StoreHelper.a(this.entries) <= this.capacity;
                if (!flag2)
                {
                    this.EvictEntries();
                }
            }
            finally
            {
                bool flag3 = !flag;
                if (!flag3)
                {
                    Monitor.Exit(obj);
                }
            }
        }


        public Ticket Find(byte[] a)
        {
            object b = null;
            Ticket c;
            bool flag = false;
            bool flag2;
            Ticket result;
            try
            {
                Monitor.Enter(b = this.syncRoot, ref flag);
                string text = Ticket.ToTokenText(a);
                c = (Ticket)StoreHelper.e(this.entries, text);
                flag2 = (c != null);
                if (flag2)
                {
                    // An expired hit is set to null under its key and reported as not found, so
                    // callers get back only valid tickets.
                    flag2 = !c.IsValid();
                    if (flag2)
                    {
                        StoreHelper.p(this.entries, text, null);
                        c = null;
                    }
                }
                result = c;
            }
            finally
            {
                flag2 = !flag;
                if (!flag2)
                {
                    Monitor.Exit(b);
                }
            }
            return result;
        }


        /// <summary>
        /// Runs with the lock held from Store. One pass collects the keys of expired tickets and
        /// tracks the ticket with the smallest created stamp; the first ticket always beats the
        /// initial null, and on ties the one seen first is kept.
        /// </summary>
        private void EvictEntries()
        {
            Ticket a = null;
            IEnumerator enumerator = StoreHelper.Q((IDictionary)this.entries);
            RowBuffer expired = new RowBuffer();
            while (enumerator.MoveNext())
            {
                string text = (string)enumerator.Current;
                Ticket ticket = (Ticket)StoreHelper.e(this.entries, text);
                bool flag = !ticket.IsValid();
                if (flag)
                {
                    expired.Add(text);
                }
                flag = !ticket.IsOlderThan(a);
                if (!flag)
                {
                    a = ticket;
                }
            }
            bool flag2 = a != null;
            if (flag2)
            {
                StoreHelper.p(this.entries, a.GetTokenText(), null);
            }
            // Clearing happens after the loop so the entries do not change while the enumerator
            // walks them; the oldest ticket is cleared even if it is still valid.
            for (int i = 0; i < expired.B(); i++)
            {
                StoreHelper.p(this.entries, (string)expired.o(i), null);
            }
        }


        private ColumnProperties entries = new ColumnProperties();


        private object syncRoot = new object();


        private  int capacity = 200;


    }
}
