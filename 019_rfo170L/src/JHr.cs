/*
 * AsymmetricAlgorithm base that makes subclasses export parameters as a JHG through jG and import
 * them through jQ.
 */
namespace rfo170L {
    using System.Security.Cryptography;

    internal abstract class JHr : AsymmetricAlgorithm {
    public abstract JHG jG(bool includePrivateParameters);
		
    public abstract void jQ(JHG parameters);

        protected JHr() {
        }
    }
}
