/*
 * Keeps one string-to-string store per instance, plus a static map from string keys to further
 * string stores.
 */
namespace FacebookConnector
{
    internal partial class TwoLevelCache
    {
        /// <summary>
        /// Static, so every instance shares it; it has no initializer here, so it is null until
        /// assigned.
        /// </summary>
        private static KeyValueStore<string, KeyValueStore<string, string>> sharedStores;

        private KeyValueStore<string, string> entries = new KeyValueStore<string, string>();

        /// <summary>
        /// Private, so instances can be created only from code inside this class.
        /// </summary>
        private TwoLevelCache()
        {
        }
    }
}
