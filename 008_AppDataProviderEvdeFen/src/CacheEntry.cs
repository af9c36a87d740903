/*
 * Records the Clock.B value when a cached table entry is created and answers age checks against
 * it. The check uses either the expiry given at construction or a limit the caller supplies, and
 * -1 turns either check off.
 */
namespace App.DataProvider.EvdeFen
{
    internal class CacheEntry
    {
        private long createdAt;

        private int expirySeconds;

        public CacheEntry(int expirySeconds)
        {
            this.createdAt = Clock.B();
            this.expirySeconds = expirySeconds;
        }

        public bool IsExpired()
        {
            // -1 means the entry never expires. For example, with expirySeconds 30 the entry
            // expires once Clock.B has moved more than 30000 past createdAt.
            bool flag = this.expirySeconds == -1;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                long num = Clock.B();
                result = (num - this.createdAt > (long)(this.expirySeconds * 1000));
            }
            return result;
        }

        public bool IsStale(int maxAge)
        {
            bool flag = maxAge == -1;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                long num = Clock.B();
                result = (num - this.createdAt > (long)(maxAge * 1000));
            }
            return result;
        }
    }
}
