/*
 * Contract for per-address lookups: four yes/no flags and two byte codes read from one address
 * record, plus status and cleanup calls.
 */
using AddrCode.DataLayout;

namespace TelreTix.records
{
    public interface ExtraHashTableInterface
    {
        bool doorNotAccessibleFlag(ref DataLayout.ACCU_ADDR_REC rec);
        bool nonDeliveryDaysFlag(ref DataLayout.ACCU_ADDR_REC rec);
        bool nonSecureLocationFlag(ref DataLayout.ACCU_ADDR_REC rec);
        bool poBoxThrowBackFlag(ref DataLayout.ACCU_ADDR_REC rec);
        /// <summary>
        /// Returns a byte code rather than a yes/no flag.
        /// </summary>
        byte noStatsReasonCode(ref DataLayout.ACCU_ADDR_REC rec);
        byte nonDeliveryDays(ref DataLayout.ACCU_ADDR_REC rec);

        bool isActive();
        void closeResources();
    }
}
