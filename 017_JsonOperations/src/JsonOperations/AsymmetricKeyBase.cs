/*
 * Holds the public and private key handles that subclasses build from decoded key material, plus a
 * kind code, and supplies the CryptoProvider factory they all use. The handles stay null until a
 * subclass's build step sets them, and the accessors only return the fields.
 */
namespace JsonOperations
{
    internal abstract class AsymmetricKeyBase
    {
        protected internal PrivateKeyHandle PrivateKey = null;
        protected internal PublicKeyHandle PublicKey = null;

        /// <summary>
        /// Stays 0 here; the RSA, DSA and EC base constructors set it to 1, 2 and 3.
        /// </summary>
        protected internal int KeyKind = 0;

        protected AsymmetricKeyBase()
        {
        }

        public PrivateKeyHandle GetPrivateKey()
        {
            PrivateKeyHandle key = this.PrivateKey;
            return key;
        }

        public PublicKeyHandle GetPublicKey()
        {
            PublicKeyHandle key = this.PublicKey;
            return key;
        }

        public int GetKeyKind()
        {
            int kind = this.KeyKind;
            return kind;
        }

        protected internal static CryptoProvider CreateProvider(string algorithm, string options)
        {
            CryptoProvider key;
            // Null or zero-length options select CryptoProvider.o with the algorithm alone; any
            // other string goes to CryptoProvider.S together with the algorithm.
            bool flag = options == null || !(options.Length > 0);
            if (!flag)
            {
                key = CryptoProvider.S(algorithm, options);
            }
            else
            {
                key = CryptoProvider.o(algorithm);
            }
            return key;
        }

        public abstract int KeySize();
    }
}
