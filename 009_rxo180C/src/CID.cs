/*
 * Keeps CII sources in a static table keyed by name, so every CID instance shares them: m returns
 * the stored source for a key or builds one from the "file" setting and stores it, and T calls F
 * on a stored source.
 */
namespace rxo180C {
    internal sealed class CID {
        private static readonly NCD<string, CII> sources = new NCD<string, CII>();

        public CII m(string key, NRa settings) {
            CII source;
            if (sources.ContainsKey(key)){
                return sources.w(key);
            }

            object file = settings.ex("file");
            if (file is System.IO.Stream) {
                source = new CIR((System.IO.Stream)file);
            }
            else {
                source = new CIu(settings.eg("file"));
            }
            sources.o(key, source);
            return source;
        }
        public void T(string key) {
            if (!sources.ContainsKey(key)){
                return;
            }
            CII source = sources.V(key);
            source.F();
        }
    }
}
