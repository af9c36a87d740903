/*
 * Compares a matched address record with a buffer of previously gathered match entries to decide
 * whether the data switched. It also looks up an Elot sequence, tests a ZIP flag, resets per-match
 * state and blanks null input strings. Getmdinfo walks m_DataInfo, a shared static byte buffer of
 * 26-byte entries, through the static offset mdiSize, which it resets to zero and leaves at the
 * last entry it examined. InitMatch must run before each match so the buffer, mdiSize, weight
 * list, record stack and alias flag start empty. A zeroed buffer is what lets Getmdinfo stop at
 * the first zero type byte.
 */
namespace AddrCode.Matcher
{
    using System;
    using System.Text;
    using AccuAliasRecordLookup;
    using AccuCityStateParse;
    using ACommon;
    using DataLayout;
    using DeliveryPoint;
    using ElotClass;
    using Lacs;
    using Ncoa;

    internal partial class Matcher
    {
        /// <summary>
        /// Returns 1 when a stored entry with the same finance number disagrees with MatchRecord,
        /// and 0 otherwise. Each entry holds byte 0 type, bytes 1-6 finance, 7-12 last line, 13-16
        /// addon low, 17-20 addon high and 21-25 ZIP, so entry k starts at k*26. For k = 2 the
        /// finance bytes are 53 to 58 and the ZIP bytes 73 to 77. The loops leave only through a
        /// return, so a zero type byte must follow the used entries.
        /// </summary>
        public static short Getmdinfo(DataLayout.ACCU_ADDR_REC MatchRecord, DataLayout.RecordData inputData)
        {
            bool
                f = false;
            // Counts entries passed over because their finance number differed; in single line
            // mode any nonzero count turns a clean end of the list into 1.
            short mdiNum = 0;
            mdiSize = 0;
            // Mode 3 is single line search, which also compares the ZIP and reports a switch at
            // the end when entries with other finance numbers were seen. Other modes compare no
            // ZIP and stop with 0 at the first differing finance number after a match.
            if (inputData.sLLMId == (short) 3)
            {
                //Do this if search mode is single line
                while (!(f == true))
                {
                    // The first entry whose finance bytes equal MatchRecord's opens the inner
                    // loop, which tests that same entry again before comparing its other fields.
                    if ((MatchRecord.finance[0] == m_DataInfo[mdiSize + 1]) &&
                        (MatchRecord.finance[1] == m_DataInfo[mdiSize + 2]) &&
                        (MatchRecord.finance[2] == m_DataInfo[mdiSize + 3]) &&
                        (MatchRecord.finance[3] == m_DataInfo[mdiSize + 4]) &&
                        (MatchRecord.finance[4] == m_DataInfo[mdiSize + 5]) &&
                        (MatchRecord.finance[5] == m_DataInfo[mdiSize + 6]))
                        //If finance numbers match
                    {
                        while (!(f == true))
                        {
                            if ((MatchRecord.finance[0] != m_DataInfo[mdiSize + 1]) ||
                                (MatchRecord.finance[1] != m_DataInfo[mdiSize + 2]) ||
                                (MatchRecord.finance[2] != m_DataInfo[mdiSize + 3]) ||
                                (MatchRecord.finance[3] != m_DataInfo[mdiSize + 4]) ||
                                (MatchRecord.finance[4] != m_DataInfo[mdiSize + 5]) ||
                                (MatchRecord.finance[5] != m_DataInfo[mdiSize + 6]))
                                //If not same finance numbers
                            {
                                // After a match, an entry with another finance number is skipped
                                // and counted, so later entries with the matching finance number
                                // are still compared.
                                mdiNum += 1;
                                mdiSize += 26;
                            }
                                //If not same finance numbers
                            else
                            {
                                // The first mismatch among last line, ZIP or addon range returns 1
                                // at once; the later fields are not compared.
                                if ((MatchRecord.last_line[0] != m_DataInfo[mdiSize + 7]) ||
                                    (MatchRecord.last_line[1] != m_DataInfo[mdiSize + 8]) ||
                                    (MatchRecord.last_line[2] != m_DataInfo[mdiSize + 9]) ||
                                    (MatchRecord.last_line[3] != m_DataInfo[mdiSize + 10]) ||
                                    (MatchRecord.last_line[4] != m_DataInfo[mdiSize + 11]) ||
                                    (MatchRecord.last_line[5] != m_DataInfo[mdiSize + 12]))
                                    //If not Same Last Line
                                {
                                    return (1);
                                    //Data switched;
                                }
                                else if ((MatchRecord.zip_code[0] != (m_DataInfo[mdiSize + 21])) ||
                                         (MatchRecord.zip_code[1] != (m_DataInfo[mdiSize + 22])) ||
                                         (MatchRecord.zip_code[2] != (m_DataInfo[mdiSize + 23])) ||
                                         (MatchRecord.zip_code[3] != (m_DataInfo[mdiSize + 24])) ||
                                         (MatchRecord.zip_code[4] != (m_DataInfo[mdiSize + 25])))
                                    //If not same zipcode
                                {
                                    return (1);
                                    //Data switched;
                                }
                                else if (((MatchRecord.rec_type[0] == 80) || (MatchRecord.rec_type[0] == 82) ||
                                          (MatchRecord.rec_type[0] == 71)) &&
                                         ((MatchRecord.addon_low[0] != m_DataInfo[mdiSize + 13]) ||
                                          (MatchRecord.addon_low[1] != m_DataInfo[mdiSize + 14]) ||
                                          (MatchRecord.addon_low[2] != m_DataInfo[mdiSize + 15]) ||
                                          (MatchRecord.addon_low[3] != m_DataInfo[mdiSize + 16]) ||
                                          (MatchRecord.addon_high[0] != m_DataInfo[mdiSize + 17]) ||
                                          (MatchRecord.addon_high[1] != m_DataInfo[mdiSize + 18]) ||
                                          (MatchRecord.addon_high[2] != m_DataInfo[mdiSize + 19]) ||
                                          (MatchRecord.addon_high[3] != m_DataInfo[mdiSize + 20])))
                                    //Check if address has ZIP+4 for P,R,G records
                                {
                                    return (1);
                                    //Data switched;
                                }
                                else
                                {
                                    // A zero type byte on an entry that passed every check ends
                                    // the list: with mdiNum = 2 the result is 1, with mdiNum = 0
                                    // it is 0.
                                    if (m_DataInfo[mdiSize] == 0)
                                    {
                                        if (mdiNum > 0)
                                        {
                                            return (1);
                                            //Data switched;
                                        }
                                        return (0);
                                    }
                                    else
                                    {
                                        mdiSize += 26;
                                    }
                                }
                            }
                            // Checked after each advance, so a zero type byte at the new offset
                            // ends the scan before that entry is compared.
                            if (m_DataInfo[mdiSize] == 0)
                            {
                                if (mdiNum > 0)
                                {
                                    return (1);
                                    //Data switched;
                                }
                                return (0);
                            }
                        }
                    }
                        //If finance numbers match
                    else
                    {
                        // A different finance number before any match counts as a skipped entry
                        // and moves on; a zero type byte here ends the list unmatched.
                        if (m_DataInfo[mdiSize] == 0)
                        {
                            return (0);
                        }
                        mdiSize += 26;
                        mdiNum += 1;
                    }
                }
            }
                //Single Line
            else
            {
                while (!(f == true))
                {
                    if ((MatchRecord.finance[0] == m_DataInfo[mdiSize + 1]) &&
                        (MatchRecord.finance[1] == m_DataInfo[mdiSize + 2]) &&
                        (MatchRecord.finance[2] == m_DataInfo[mdiSize + 3]) &&
                        (MatchRecord.finance[3] == m_DataInfo[mdiSize + 4]) &&
                        (MatchRecord.finance[4] == m_DataInfo[mdiSize + 5]) &&
                        (MatchRecord.finance[5] == m_DataInfo[mdiSize + 6]))
                        //If finance numbers match
                    {
                        while (!(f == true))
                        {
                            // Outside single line mode, the first entry with another finance
                            // number after a match ends the scan with 0, and no entries are
                            // counted.
                            if ((MatchRecord.finance[0] != m_DataInfo[mdiSize + 1]) ||
                                (MatchRecord.finance[1] != m_DataInfo[mdiSize + 2]) ||
                                (MatchRecord.finance[2] != m_DataInfo[mdiSize + 3]) ||
                                (MatchRecord.finance[3] != m_DataInfo[mdiSize + 4]) ||
                                (MatchRecord.finance[4] != m_DataInfo[mdiSize + 5]) ||
                                (MatchRecord.finance[5] != m_DataInfo[mdiSize + 6]))
                                //If not same finance numbers
                            {
                                return (0);
                            }
                                //If not same finance numbers
                            else
                            {
                                // A differing last line counts as switched only when the entry's
                                // type byte equals MatchRecord's record type, so on an entry of
                                // another type it is passed over.
                                if (((MatchRecord.last_line[0] != m_DataInfo[mdiSize + 7]) ||
                                     (MatchRecord.last_line[1] != m_DataInfo[mdiSize + 8]) ||
                                     (MatchRecord.last_line[2] != m_DataInfo[mdiSize + 9]) ||
                                     (MatchRecord.last_line[3] != m_DataInfo[mdiSize + 10]) ||
                                     (MatchRecord.last_line[4] != m_DataInfo[mdiSize + 11]) ||
                                     (MatchRecord.last_line[5] != m_DataInfo[mdiSize + 12])) &&
                                    ((MatchRecord.rec_type[0]) == m_DataInfo[mdiSize]))
                                    //If not Same Last Line
                                {
                                    return (1);
                                    //Data switched;
                                }
                                else if (((MatchRecord.rec_type[0]) ==
                                          80 || (MatchRecord.rec_type[0]) == 82 ||
                                          (MatchRecord.rec_type[0])
                                          == 71) &&
                                         ((MatchRecord.addon_low[0] != m_DataInfo[mdiSize + 13]) ||
                                          (MatchRecord.addon_low[1] != m_DataInfo[mdiSize + 14]) ||
                                          (MatchRecord.addon_low[2] != m_DataInfo[mdiSize + 15]) ||
                                          (MatchRecord.addon_low[3] != m_DataInfo[mdiSize + 16]) ||
                                          (MatchRecord.addon_high[0] != m_DataInfo[mdiSize + 17]) ||
                                          (MatchRecord.addon_high[1] != m_DataInfo[mdiSize + 18]) ||
                                          (MatchRecord.addon_high[2] != m_DataInfo[mdiSize + 19]) ||
                                          (MatchRecord.addon_high[3] != m_DataInfo[mdiSize + 20])))
                                    //Check if address has ZIP+4 for P,R,G records
                                {
                                    return (1);
                                    //Data switched;
                                }
                                else if (m_DataInfo[mdiSize] == 0)
                                {
                                    return (0);
                                }
                                else
                                {
                                    mdiSize += 26;
                                }
                            }
                            if (m_DataInfo[mdiSize] == 0)
                            {
                                return (0);
                            }
                        }
                    }

                        //If finance numbers match
                    else
                    {
                        // A non-matching entry is skipped uncounted; the check below then stops at
                        // the next entry if its type byte is zero.
                        mdiSize += 26;
                    }

                    if (m_DataInfo[mdiSize] == 0)
                    {
                        return (0);
                    }
                }
            }
            //Not single line
            return (0);
        }

        /// <summary>
        /// Looks up the five-digit ZIP at the start of zpcode in AccuCityStateParse.cityZipCode, a
        /// table of 4-byte entries whose first three bytes are compared with the ZIP number. It
        /// returns what BitIsOn reports, with argument 3, for the fourth byte of the first matching
        /// entry. A ZIP not in the table gives false.
        /// </summary>
        public static bool FindZipClassification(byte[] zpcode)
        {
            byte[] zip = new byte[4];
            // int.Parse throws on non-digit characters. BitConverter yields bytes in machine
            // order, little-endian on common platforms. For example, 12345 is 0x3039, giving 39 30
            // 00 00, and the largest ZIP, 99999 = 0x01869F, still fits in the three bytes
            // compared.
            zip = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(zpcode, 0, 5)));
            for (short i = 0; i < AccuCityStateParse.cityZipCodeCount; i++)
            {
                if (CytaLixCommon.CompareBytes(zip, 0, AccuCityStateParse.cityZipCode, i * 4, 3) == 0)
                {
                    // The entry's fourth byte is copied over zip[0] so BitIsOn can test it from
                    // the same array.
                    zip[0] = AccuCityStateParse.cityZipCode[i * 4 + 3];
                    if (CytaLixCommon.BitIsOn(zip, 3))
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills MatchRecord.elot with five ASCII bytes. They are the first five characters of the
        /// Elot sequence returned for the record's ZIP, addon low, carrier route and DPB, or
        /// "0000D" when the sequence is shorter than five characters.
        /// </summary>
        public static void FindElot(ref DataLayout.ACCU_ADDR_REC MatchRecord)
        {
            ElotClass.TElotInquiryData inquiryData = new ElotClass.TElotInquiryData();

            // DPDecomp gets the record by ref and runs before DPB is read, so the inquiry uses the
            // record as DPDecomp leaves it.
            DeliveryPoint.DPDecomp(ref MatchRecord, MatchRecord.rec_type[0]);
            inquiryData.sZip5 = Encoding.ASCII.GetString(MatchRecord.zip_code, 0, 5);
            inquiryData.sZip4 = Encoding.ASCII.GetString(MatchRecord.addon_low, 0, 4);
            inquiryData.sRoute = Encoding.ASCII.GetString(MatchRecord.carr_rt, 0, 4);
            inquiryData.sDp = Encoding.ASCII.GetString(MatchRecord.DPB, 0, 2);

            elot.QueryElot(inquiryData);
            // Only the first five characters are copied, matching the five bytes written at index
            // 0 of elot in either branch.
            if (inquiryData.sSequence.Length >= 5)
                Encoding.ASCII.GetBytes(inquiryData.sSequence, 0, 5, MatchRecord.elot, 0);
            else
            {
                MatchRecord.elot[0] = (byte) '0';
                MatchRecord.elot[1] = (byte) '0';
                MatchRecord.elot[2] = (byte) '0';
                MatchRecord.elot[3] = (byte) '0';
                MatchRecord.elot[4] = (byte) 'D';
            }
        }

        /// <summary>
        /// Resets the static match state shared by this class. It must run before Getmdinfo's
        /// buffer is filled for a new record, since stale entries or a nonzero mdiSize would be
        /// read as part of the new list.
        /// </summary>
        public static void InitMatch()
        {
            //initializes variables before routine is called
            m_BestAddrWeight.Clear();
            m_RecordStack_2.Clear();
            m_match = 0;

            // Zeroing the whole buffer makes every unused entry's type byte 0, the end marker
            // Getmdinfo stops on.
            Array.Clear(m_DataInfo, 0, m_DataInfo.Length);
            mdiSize = 0;
            multiRecord = 0;

            // Cleared so an alias result from the previous record does not carry into this match.
            AccuAliasRecordLookup.aliasRecordFound = false;
        }

        /// <summary>
        /// Replaces each null string field of inputData with an empty string, so later code can
        /// take lengths and call string methods without null checks. Fields already set, including
        /// empty ones, are left unchanged. The record is taken by ref so the replacements reach the
        /// caller's copy.
        /// </summary>
        private static void InputRecConvertNulls(ref DataLayout.RecordData inputData)
        {
            if (inputData.sCity == null) { inputData.sCity = string.Empty; }

            if (inputData.sFinance == null) { inputData.sFinance = string.Empty; }

            if (inputData.sFirmLine == null) { inputData.sFirmLine = string.Empty; }

            if (inputData.sPostDir == null) { inputData.sPostDir = string.Empty; }

            if (inputData.sPreDir == null) { inputData.sPreDir = string.Empty; }

            if (inputData.sPrimaryHigh == null) { inputData.sPrimaryHigh = string.Empty; }

            if (inputData.sPrimaryLow == null) { inputData.sPrimaryLow = string.Empty; }

            if (inputData.sRecType == null) { inputData.sRecType = string.Empty; }

            if (inputData.sSecondaryHigh == null) { inputData.sSecondaryHigh = string.Empty; }

            if (inputData.sSecondaryLow == null) { inputData.sSecondaryLow = string.Empty; }

            if (inputData.sState == null) { inputData.sState = string.Empty; }

            if (inputData.sStreetName == null) { inputData.sStreetName = string.Empty; }

            if (inputData.sSuffix == null) { inputData.sSuffix = string.Empty; }

            if (inputData.sUnit == null) { inputData.sUnit = string.Empty; }

            if (inputData.sUrb == null) { inputData.sUrb = string.Empty; }

            if (inputData.sZipCode == null) { inputData.sZipCode = string.Empty; }
        }
    }
}
