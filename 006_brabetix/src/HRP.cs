/*
 * Same entity lookup as HRG, with the helper built by HLL.i.
 */
namespace brabetix {
    internal class HRP : HRG, CJ, HHC {
        protected internal override HLL Va(HFD crmParams) {
            HLL crm = HLL.i(s, crmParams);
            return crm;
        }
    }
}
