/*
 * Decides whether a record's five-digit ZIP is a small town by testing that ZIP's bit in the
 * shared gd_bit_hdr table, then in gp_bit_hdr. A hit in either table sets outData.smallTownMatch
 * to 1 and returns true. An empty ZIP, a non-digit ZIP or a miss in both tables returns false and
 * leaves outData unchanged.
 */
using AddrCode.AddrMem;
using AddrCode.DataLayout;
using System.Text;
using AddrCode.ACommon;

namespace AddrCode.Matching.CaltetoSmallTownDefault
{
    public static class CaltetoSmallTownDefault
    {

        public static bool smallTownDefault(DataLayout.DataLayout.ACCU_INREC inData, ref DataLayout.DataLayout.AccuMatchingData outData)
        {
            if (inData.izipcLen > 0)
            {
                int as_zip = 0;
                int ti_index = 0;
                int ti_bit = 0;
                byte[] t_bits = new byte[4];

                // Only the first five ZIP bytes are checked, and any non-digit returns false, so
                // the int.Parse below cannot throw.
                for (short i = 0; i < 5; ++i)
                {
                    if (inData.izipc[i] < '0' || inData.izipc[i] > '9')
                     return false;                   
                }
                as_zip = (int.Parse(Encoding.ASCII.GetString(inData.izipc, 0, 5)));
                // Each table byte covers eight ZIPs: for 90210, the index is 11276 and the bit is
                // 2.
                ti_index = as_zip / 8;
                ti_bit = as_zip - ti_index * 8;

                t_bits[0] = AddrMem.AddrMem.gd_bit_hdr[ti_index];
                if (CytaLixCommon.BitIsOn(t_bits, ti_bit))
                {
                    outData.smallTownMatch = 1;
                    return true;
                }
                else
                {

                    // This table is read only when the first table's bit is off.
                    t_bits[0] = AddrMem.AddrMem.gp_bit_hdr[ti_index];
                    if (CytaLixCommon.BitIsOn(t_bits, ti_bit))
                    {
                        outData.smallTownMatch = 1;
                        return true;
                    }
                    else
                        return false;

                }
            }
            else
                return false;

        }
    }
}
