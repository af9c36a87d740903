/*
 * Keeps one ValueProvider per key in a static map shared by every registry instance. GetProvider
 * returns the cached provider or builds one from the context's "file" value: a Stream gives a
 * StreamValueProvider, and anything else gives a FileValueProvider on the context's "file" text.
 * Release resets the provider for a key and does nothing for an unknown key.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class ProviderRegistry
    {
        private static readonly KeyValueMap<string, ValueProvider> providers = new KeyValueMap<string, ValueProvider>();

        public ValueProvider GetProvider(string key, IQueryContext context)
        {
            if (providers.ContainsKey(key))
            {
                return providers.d(key);
            }
            ValueProvider provider;
            object file = context.Ic("file");
            if (file is System.IO.Stream)
            {
                provider = new StreamValueProvider((StreamSource)(System.IO.Stream)file);
            }
            else
            {
                provider = new FileValueProvider(context.II("file"));
            }
            providers.o(key, provider);
            return provider;
        }

        public void Release(string key)
        {
            if (!providers.ContainsKey(key))
            {
                return;
            }
            ValueProvider provider = providers.S(key);
            provider.Reset();
        }
    }
}
