using System;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.ACommon;
using AddrCode.Parser;

namespace AddrCode.Matcher
{
    /// <summary>
    /// Weighing of one candidate and the helpers GetMatchRecord uses.
    /// </summary>
    internal partial class Matcher
    {
        /// <summary>
        /// Weighs one candidate record from the street tables against the parsed input (street
        /// name, directionals, suffix, unit, last line) and, when its street name is accepted,
        /// puts it on the candidate stack of its record type.
        /// </summary>
        public static void Match(ref DataLayout.DataLayout.RecordData inputData, ref DataLayout.DataLayout.ACCU_ADDR_REC stack_record, short index, DataLayout.DataLayout.AccuInputData inDataInfo)
        {
            // A new Weights is used for each candidate, so one record's directional, suffix and
            // unit scores never carry into the next.
            Weights w = new Weights();
            w.Clear();
            // The Weigh* rules below read these input fields as strings, so null fields must be
            // replaced before any of them runs.
            InputRecConvertNulls(ref inputData);
            SetRecordDataWork(stack_record, index);
            // CalculateStreetWeights leaves its street score in PerCntMatch, which is read back
            // after the call, so it is zeroed first.
            CAccuParser.m_rAccuAddrRecord.PerCntMatch = 0;
            // A negative result means the street name is rejected; the record is then neither
            // weighed further nor stacked.
            if (CalculateStreetWeights(stack_record, index) < 0)
                return;
            stack_record.nAddrWeight = CAccuParser.m_rAccuAddrRecord.PerCntMatch;
            WeighPreDir(ref inputData, ref w, stack_record);
            WeighPstDir(ref inputData, ref w, stack_record);
            WeighSuffix(ref inputData, ref w, stack_record);
            WeighUnit(ref inputData, ref w, stack_record);
            stack_record.nPreDirWeight = w.nPreDirWeight;
            stack_record.nPostDirWeight = w.nPostDirWeight;
            stack_record.nSuffixWeight = w.nSuffixWeight;
            stack_record.nUnitWeigh = w.nUnitWeigh;
            stack_record.nComponentMatch = w.nComponentMatch;
            stack_record.index = index;
            // WeighLastLine is given the street and component weights, so those must be stored on
            // the record before this call.
            stack_record.nLastLineWeight = WeighLastLine(ref inputData, ref stack_record, stack_record.nAddrWeight, stack_record.nComponentMatch, index, inDataInfo);
            // Stacking comes last so the stacked record carries every weight and its index.
            RecordToStack(ref stack_record);
        }

        /// <summary>
        /// m_RecordDataWork holds the candidate's own fields as text, for the Weigh* rules and
        /// RecordToStack: directionals trimmed (a blank one as " "), the rest trimmed.
        /// </summary>
        private static void SetRecordDataWork(DataLayout.DataLayout.ACCU_ADDR_REC rec, short index)
        {
            m_RecordDataWork.Clear();
            // A blank type or directional becomes a single space rather than an empty string; all
            // other fields become empty.
            m_RecordDataWork.sRecType = Field(rec.rec_type, " ");
            m_RecordDataWork.sPreDir = Field(rec.pre_dir, " ");
            m_RecordDataWork.sPostDir = Field(rec.post_dir, " ");
            m_RecordDataWork.sSuffix = Field(rec.suffix, "");
            m_RecordDataWork.sUnit = Field(rec.unit, "");
            m_RecordDataWork.sStreetName = Field(rec.str_name, "");
            // The range fields are trimmed of both NUL padding and spaces, with no substitute when
            // nothing is left.
            m_RecordDataWork.sPrimaryLow = new string(rec.prim_low).Trim('\0', ' ');
            m_RecordDataWork.sPrimaryHigh = new string(rec.prim_high).Trim('\0', ' ');
            m_RecordDataWork.sSecondaryLow = new string(rec.sec_low).Trim('\0', ' ');
            m_RecordDataWork.sSecondaryHigh = new string(rec.sec_high).Trim('\0', ' ');
            m_RecordDataWork.sZipCode = Field(rec.zip_code, "");
            m_RecordDataWork.sFinance = Field(rec.finance, "");
            m_RecordDataWork.sFirmLine = Field(rec.sec_name, "");
            m_RecordDataWork.sUrb = Field(rec.urbanization, "");
            // State and city are taken only for an index inside the ZIP table with a state set;
            // otherwise they keep the values Clear gave them.
            if (index >= 0 && index < AddrMem.AddrMem.Get_ZipCode_Struct.Length && AddrMem.AddrMem.Get_ZipCode_Struct[index].output_State != null)
            {
                m_RecordDataWork.sState = Field(AddrMem.AddrMem.Get_ZipCode_Struct[index].output_State, "");
                m_RecordDataWork.sCity = Field(AddrMem.AddrMem.Get_ZipCode_Struct[index].output_cityst, "");
            }
            m_RecordDataWork.sLLMId = AddrMem.AddrMem.recData.sLLMId;
        }

        private static string Field(byte[] b, string empty)
        {
            // Fixed-width fields are padded with NULs or spaces, so both are trimmed before the
            // emptiness test.
            string t = Encoding.ASCII.GetString(b).Trim('\0', ' ');
            return t.Length == 0 ? empty : t;
        }

        /// <summary>Word score of a firm name: the share (0-110) of the input words found in the record name.</summary>
        public static int CompareFirmNames(byte[] inFirm, byte[] recFirm)
        {
            string a = Encoding.ASCII.GetString(inFirm).Trim('\0', ' ').ToUpperInvariant();
            string b = Encoding.ASCII.GetString(recFirm).Trim('\0', ' ').ToUpperInvariant();
            if (a.Length == 0 || b.Length == 0) return 0;
            // An exact match scores 110, above the 100 that a full word match can reach, so it
            // always ranks first.
            if (a == b) return 110;
            string[] words = a.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] recWords = b.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int hits = 0;
            foreach (string x in words) if (Array.IndexOf(recWords, x) >= 0) hits++;
            // Integer share of input words found; for example, an input of 3 words with 2 in the
            // record name gives 66. A repeated input word counts each time. words is never empty
            // here, because a is non-empty and trimmed.
            return hits * 100 / words.Length;
        }

        /// <summary>
        /// After the street's records are loaded: when the input had a secondary number and no
        /// high-rise record carries it, the search is flagged as a SuiteLink candidate.
        /// </summary>
        public static void SuiteLinkSearchData()
        {
            // A first byte that is neither NUL nor space means a secondary number was parsed. At
            // least one firm record must also be stacked. The flag is only set here, never
            // cleared.
            if (CAccuParser.m_rAccuAddrRecord.psnumA[0] != 0 && CAccuParser.m_rAccuAddrRecord.psnumA[0] != ' ' && m_RecordStack_2.HighriseCount == 0 && m_RecordStack_2.FirmCount > 0)
                CAccuParser.m_rAccuAddrRecord.searchingSuiteLink = true;
        }

        /// <summary>Percentage score of a word of length len at edit distance levn.</summary>
        public static int WeightCalc(double len, double levn)
        {
            // Guards the division; an empty word scores 0.
            if (len <= 0) return 0;
            // For example, length 8 at distance 2 gives (8 - 2) / 8 * 100 = 75.
            double v = (len - levn) / len * 100.0;
            // A distance longer than the word would go negative, so it is held at 0; other values
            // are truncated.
            return v < 0 ? 0 : (int)v;
        }

        /// <summary>True when all candidates carry the same street name, range and add-on.</summary>
        public static bool CheckSameAddress(Weights[] tpWeights, int sumOfRecords)
        {
            DataLayout.DataLayout.ACCU_ADDR_REC a = new DataLayout.DataLayout.ACCU_ADDR_REC(), b = new DataLayout.DataLayout.ACCU_ADDR_REC();
            a.Init(); b.Init();
            // Each candidate is compared with candidate 0; with one record or none the loop does
            // not run and the result is true.
            for (int i = 1; i < sumOfRecords; i++)
            {
                // A candidate whose record cannot be fetched makes the set count as different.
                if (!GetMatchRecordFromWeight(tpWeights[0], ref a) || !GetMatchRecordFromWeight(tpWeights[i], ref b)) return false;
                // Compares 28 bytes of street name, 5 of ZIP and 4 of add-on low.
                if (CytaLixCommon.CompareBytes(a.str_name, 0, b.str_name, 0, 28) != 0 ||
                    CytaLixCommon.CompareBytes(a.zip_code, 0, b.zip_code, 0, 5) != 0 ||
                    CytaLixCommon.CompareBytes(a.addon_low, 0, b.addon_low, 0, 4) != 0)
                    return false;
            }
            return true;
        }

        /// <summary>True when candidates i and j carry the same urbanization name.</summary>
        public static bool GetUbranName(Weights[] tpWeights, int i, int j)
        {
            DataLayout.DataLayout.ACCU_ADDR_REC a = new DataLayout.DataLayout.ACCU_ADDR_REC(), b = new DataLayout.DataLayout.ACCU_ADDR_REC();
            a.Init(); b.Init();
            if (!GetMatchRecordFromWeight(tpWeights[i], ref a) || !GetMatchRecordFromWeight(tpWeights[j], ref b)) return false;
            return CytaLixCommon.CompareBytes(a.urbanization, 0, b.urbanization, 0, a.urbanization.Length) == 0;
        }

        /// <summary>
        /// Puerto Rico: the street name weight of the stacked records of one type is taken again
        /// with the urbanization name in front of the street name ignored.
        /// </summary>
        public static void ReCalcLVDistance(char type)
        {
            DataLayout.DataLayout.ACCU_ADDR_REC[] stack;
            int count;
            // Any type other than F, H or D selects the street stack.
            switch (type)
            {
                case 'F': stack = m_RecordStack_2.Firm; count = m_RecordStack_2.FirmCount; break;
                case 'H': stack = m_RecordStack_2.Highrise; count = m_RecordStack_2.HighriseCount; break;
                case 'D': stack = m_RecordStack_2.HightDflt; count = m_RecordStack_2.HightDfltCount; break;
                default: stack = m_RecordStack_2.Street; count = m_RecordStack_2.StreetCount; break;
            }
            for (int i = 0; i < count; i++)
            {
                // Reset for each record, since the score is read from PerCntMatch after the call.
                CAccuParser.m_rAccuAddrRecord.PerCntMatch = 0;
                // A rejected record keeps the street weight it already had.
                if (CalculateStreetWeights(stack[i], stack[i].index) >= 0)
                    stack[i].nAddrWeight = CAccuParser.m_rAccuAddrRecord.PerCntMatch;
            }
        }

        /// <summary>Drops the md entry (26 bytes in m_DataInfo) of the record's finance and add-on.</summary>
        public static void Removemdinfo(DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            // The scan stops at the first entry whose type byte is zero.
            for (int p = 0; p + 26 <= m_DataInfo.Length && m_DataInfo[p] != 0; p += 26)
            {
                if (CytaLixCommon.CompareBytes(rec.finance, 0, m_DataInfo, p + 1, 6) == 0 &&
                    CytaLixCommon.CompareBytes(rec.addon_low, 0, m_DataInfo, p + 13, 4) == 0)
                {
                    // Later entries move down one slot to close the gap, and the freed last slot
                    // is zeroed so the list stays terminated.
                    Array.Copy(m_DataInfo, p + 26, m_DataInfo, p, m_DataInfo.Length - p - 26);
                    Array.Clear(m_DataInfo, m_DataInfo.Length - 26, 26);
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the record's md entry (type, finance, last line, add-on low/high, ZIP) to
        /// m_DataInfo unless one with the same finance and add-on is there. Returns its slot,
        /// -1 when the table is full.
        /// </summary>
        public static short Updatemdinfo(DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            short slot = 0;
            int p = 0;
            for (; p + 26 <= m_DataInfo.Length && m_DataInfo[p] != 0; p += 26, slot++)
            {
                if (CytaLixCommon.CompareBytes(rec.finance, 0, m_DataInfo, p + 1, 6) == 0 &&
                    CytaLixCommon.CompareBytes(rec.addon_low, 0, m_DataInfo, p + 13, 4) == 0)
                    return slot;
            }
            // The last 26 bytes are never filled, so a zero type byte always follows the last
            // entry. With a 260-byte buffer, for example, entries fit at offsets 0 to 208 (9
            // entries), and offset 234 gives -1.
            if (p + 26 > m_DataInfo.Length - 26) return -1;
            // A zero type byte would end the list, so an unset type is stored as 'S'.
            m_DataInfo[p] = rec.rec_type[0] == 0 ? (byte)'S' : rec.rec_type[0];
            Array.Copy(rec.finance, 0, m_DataInfo, p + 1, 6);
            Array.Copy(rec.last_line, 0, m_DataInfo, p + 7, 6);
            Array.Copy(rec.addon_low, 0, m_DataInfo, p + 13, 4);
            Array.Copy(rec.addon_high, 0, m_DataInfo, p + 17, 4);
            Array.Copy(rec.zip_code, 0, m_DataInfo, p + 21, 5);
            // mdiSize is left at the end of the newest entry.
            mdiSize = (short)(p + 26);
            return slot;
        }

        /// <summary>Takes the DPV flags of candidate i's weights into the record.</summary>
        public static void UpdateDPVData(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, Weights[] tpWeights, int i)
        {
            // DPV 1 gives 'Y' and 2 gives 'S'; any other value leaves DPVA1 as it was.
            rec.DPVA1 = tpWeights[i].DPV == 1 ? 'Y' : tpWeights[i].DPV == 2 ? 'S' : rec.DPVA1;
        }

        /// <summary>
        /// Puerto Rico: a street name found in more than one urbanization needs the input
        /// urbanization to pick one; true when the record's urbanization is the input one or the
        /// street is unique.
        /// </summary>
        public static bool ValidatePuertoRicoAddress(byte[] strName, Weights[] tpWeights, int i, int sumOfRecords, short streetCount, byte[] urbanization)
        {
            // With one street record or none, no urbanization is needed to choose.
            if (streetCount <= 1) return true;
            string urb = AddrMem.AddrMem.recData.sUrb == null ? "" : AddrMem.AddrMem.recData.sUrb.Trim();
            // Several streets and no input urbanization cannot be resolved.
            if (urb.Length == 0) return false;
            // The record's urbanization only has to begin with the input one, ignoring case.
            return Encoding.ASCII.GetString(urbanization).Trim('\0', ' ').StartsWith(urb, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when the record's street name is the parsed one (or a kept variant of it).</summary>
        public static bool CompareStreetName(byte[] strName, DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            // The first 28 bytes are compared against both ppnam and ppnam8; either one matching
            // is enough.
            return CytaLixCommon.CompareStreetData(CAccuParser.m_rAccuAddrRecord.ppnam, 0, strName, 0, 28) == 0 ||
                   CytaLixCommon.CompareStreetData(CAccuParser.m_rAccuAddrRecord.ppnam8, 0, strName, 0, 28) == 0;
        }
    }
}
