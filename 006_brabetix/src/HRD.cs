/*
 * Reuses HRG's entity lookup, building its helper with HLL.i.
 */
namespace brabetix {
    internal class HRD : HRG, CJ, HHC {
        protected internal override HLL Va(HFD crmParams) {
            HLL crm = HLL.i(s, crmParams);
            return crm;
        }
    }
}
