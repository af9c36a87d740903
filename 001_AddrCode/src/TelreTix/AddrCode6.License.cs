// Stand-in for the library licence check that gates RDI access. No licence can be had here, so
// it always refuses (returns -1); AZGetRDI then returns 69 without opening the RDI files.
namespace TelreTix
{
    public partial class AddrCode6 : iAddrCode6
    {
        /// <summary>Licence check for RDI access: always refused.</summary>
        private int checkRDIlicense(string rdiPath, int feature)
        {
            // Any negative result makes AZOpen close LACSLink slots 9 and 10 and clear Rdi.
            return -1;
        }
    }
}
