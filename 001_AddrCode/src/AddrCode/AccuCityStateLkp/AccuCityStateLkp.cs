using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AddrCode.DataLayout;

namespace AddrCode.AccuCityStateLkp
{
    /// <summary>
    /// Looks the parsed city/state/ZIP up in the city-state table and fills one
    /// ACCU_ZIPCODE_STRUCT per ZIP code (finance area) that may hold the address.
    /// The table (ctystate.dat in the national data folder) has one 55-byte line per ZIP and
    /// city name: ZIP(5), street table number(1 digit), offset of the finance area in that
    /// table(10 digits), last line key(6), city(28), state(2), city type(1: 'D' default name,
    /// 'N' non-mailing name) and the compress bits as hex(2; bit 0 = military ZIP).
    /// </summary>
    public static class AccuCityStateLkp
    {
        public const int RecLen = 55;
        private static List<byte[]> table = new List<byte[]>();

        /// <summary>Loads the table; a missing file leaves it empty so nothing is found.</summary>
        public static void Load(string path)
        {
            table.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                // Shorter lines are skipped and longer ones are cut at 55.
                if (line.Length < RecLen) continue;
                table.Add(Encoding.ASCII.GetBytes(line.Substring(0, RecLen)));
            }
        }

        /// <summary>
        /// Fills zipStruct with the entries whose ZIP is the input ZIP, or whose city and state
        /// are the input city and state. cnt is the number filled. The preferred city of the
        /// first hit goes to recData.sCity/sState.
        /// </summary>
        public static void AccuZ4CityState(byte[] city, byte[] state, byte[] zip, int start, ref DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] zipStruct, ref int cnt, ref DataLayout.DataLayout.RecordData recData, ref DataLayout.DataLayout.AccuInputData info)
        {
            cnt = 0;
            bool cityAndZip = false;
            string sCity = AccuCityStateParse.AccuCityStateParse.GetPrefixed(city);
            string sState = AccuCityStateParse.AccuCityStateParse.GetPrefixed(state);
            string sZip = Encoding.ASCII.GetString(zip).Trim('\0', ' ');
            AccuCityStateParse.AccuCityStateParse.cityZipCodeCount = 0;
            foreach (byte[] r in table)
            {
                string rZip = Encoding.ASCII.GetString(r, 0, 5);
                string rCity = Encoding.ASCII.GetString(r, 22, 28).Trim();
                string rState = Encoding.ASCII.GetString(r, 50, 2);
                // An empty input city is never a city hit.
                bool cityHit = sCity.Length > 0 && rCity == sCity && rState == sState;
                // At most 100 ZIPs are kept, the capacity of cityZipCode (4 * 100), and only the
                // first 4 bytes of each are copied.
                if (cityHit && AccuCityStateParse.AccuCityStateParse.cityZipCodeCount < 100)
                {
                    Array.Copy(r, 0, AccuCityStateParse.AccuCityStateParse.cityZipCode, 4 * AccuCityStateParse.AccuCityStateParse.cityZipCodeCount, 4);
                    AccuCityStateParse.AccuCityStateParse.cityZipCodeCount++;
                }
                // With an input ZIP only that ZIP's lines are stored, and city hits elsewhere only
                // feed cityZipCode. With no ZIP, the city hits are stored.
                if (!(rZip == sZip || (sZip.Length == 0 && cityHit))) continue;
                // Stops when zipStruct is full; cnt counts only the entries stored.
                if (start + cnt >= zipStruct.Length) break;
                bool dup = false;
                // A line with the same last line key and ZIP as a stored entry is skipped.
                for (int k = start; k < start + cnt; k++)
                    if (ACommon.CytaLixCommon.CompareBytes(zipStruct[k].output_prfdctyst, 0, r, 16, 6) == 0 && BitConverter.ToInt32(zipStruct[k].output_zipcode, 0) == int.Parse(rZip)) dup = true;
                if (dup) continue;
                DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT z = zipStruct[start + cnt];
                z.init();
                z.output_zipcode = BitConverter.GetBytes(int.Parse(rZip));
                // The table digit '3' becomes 3. A 0 here reads as the end of the list in
                // GetNextfinance.
                z.output_financenum[0] = (byte)(r[5] - '0');
                // "0000001234" becomes 1234, stored in bytes 1-4 in BitConverter (machine) byte
                // order.
                Array.Copy(BitConverter.GetBytes(uint.Parse(Encoding.ASCII.GetString(r, 6, 10))), 0, z.output_financenum, 1, 4);
                Array.Copy(r, 16, z.output_prfdctyst, 0, 6);
                Array.Copy(r, 22, z.output_cityst, 0, 28);
                                Array.Copy(r, 50, z.output_State, 0, 2);
                z.output_citytype = r[52];
                // "01" becomes 1, which is the military bit.
                z.output_compressbytes[0] = Convert.ToByte(Encoding.ASCII.GetString(r, 53, 2), 16);
                z.output_citylen = rCity.Length;
                z.InputCity_InputZipcode_PLL_SAME = cityHit ? 1 : 0;
                z.Input_City_Data = (byte)(cityHit ? 1 : 0);
                zipStruct[start + cnt] = z;
                if (cityHit && rZip == sZip) cityAndZip = true;
                // Only the first stored entry sets the preferred city, state and ZIP.
                if (cnt == 0)
                {
                    recData.sCity = rCity;
                    recData.sState = rState;
                    recData.sZipCode = rZip;
                }
                cnt++;
            }
            // last line match: 1 the input city and ZIP agree, 2 the ZIP's finance area holds
            // the city, 3 the city is in another finance area (or not given)
            if (cityAndZip) recData.sLLMId = 1;
            else if (cnt > 0 && sZip.Length > 0 && SameFinanceHoldsCity(sZip, sCity, sState)) recData.sLLMId = 2;
            else recData.sLLMId = 3;
        }

        /// <summary>
        /// True when a line of the ZIP shares bytes 5-15 (table number and offset) with a line
        /// holding the city and state. Each call scans the table twice over.
        /// </summary>
        private static bool SameFinanceHoldsCity(string zip, string city, string state)
        {
            foreach (byte[] a in table)
            {
                if (Encoding.ASCII.GetString(a, 0, 5) != zip) continue;
                foreach (byte[] b in table)
                    if (Encoding.ASCII.GetString(b, 5, 11) == Encoding.ASCII.GetString(a, 5, 11) &&
                        Encoding.ASCII.GetString(b, 22, 28).Trim() == city && Encoding.ASCII.GetString(b, 50, 2) == state)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Moves zipIndex to the next entry with another finance number; 0 when one is left,
        /// -1 at the end.
        /// </summary>
        public static int GetNextfinance(ref DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] zipStruct, ref int zipIndex)
        {
            int cur = zipIndex;
            for (int i = cur + 1; i < zipStruct.Length; i++)
            {
                // A slot that is unfilled (null, or table number 0) ends the list.
                if (zipStruct[i].output_financenum == null || zipStruct[i].output_financenum[0] == 0) return -1;
                // Entries with the same finance number as the current one are skipped, not
                // returned.
                if (ACommon.CytaLixCommon.CompareBytes(zipStruct[i].output_financenum, 0, zipStruct[cur].output_financenum, 0, 6) != 0)
                {
                    zipIndex = i;
                    return 0;
                }
            }
            return -1;
        }
    }
}
