/*
 * Periodically sweeps one TableCache for expired entries. StartMonitor creates a timer that fires
 * at once and then every 15000 ms. Each tick copies the cache's entry names and calls Invalidate
 * for those whose CacheEntry reports expiry. StopMonitor disposes the timer and nulls it, so a
 * later StartMonitor builds a new one.
 */
using System.Threading;

namespace App.DataProvider.EvdeFen
{
    internal sealed class CacheExpiryMonitor
    {
        private TableCache cache;

        private Timer timer = null;

        public CacheExpiryMonitor(TableCache cache)
        {
            this.cache = cache;
        }

        public void StartMonitor()
        {
            bool flag = this.timer != null;
            if (!flag)
            {
                this.timer = new Timer(new TimerCallback(this.OnTimer), null, 0, 15000);
            }
        }

        private void RemoveExpiredEntries()
        {
            string[] array = this.cache.GetEntryNames();
            string[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                string text = array2[i];
                CacheEntry entry = this.cache.GetEntry(text);
                // Skipping a null entry keeps a name that has no CacheEntry from being
                // dereferenced.
                bool flag = entry != null && entry.IsExpired();
                if (flag)
                {
                    this.cache.Invalidate(text);
                }
            }
        }

        public void StopMonitor()
        {
            bool flag = this.timer != null;
            if (flag)
            {
                this.timer.Dispose();
            }
            this.timer = null;
        }

        private void OnTimer(object state)
        {
            this.RemoveExpiredEntries();
        }
    }
}
