/*
 * Turns a parsed street name into a Soundex-style ID and uses it to pull candidate street data
 * from the address tables. RetrieveSoundxData drives the search. GetSoundxID builds the ID from a
 * lead character and a three-digit code made by SoundxData with Transform, and checks it against
 * IDs already recorded in preSndxID. GetStdSndxData is then called with that ID, and when it
 * reports success GetComData is called, with retries on variants such as an added or dropped S or
 * closed-up spaces. The methods share static state (CAccuParser.m_rAccuAddrRecord, the DataLayout
 * info records and preSndxID), so the name in ppnam is swapped in and restored around GetComData
 * calls. GetFinanceData reads a record header and its Soundex data block from an open table
 * stream, and CheckStreetName separately rejects names with a digit early on.
 */
using System;
using System.Text;
using System.IO;


using AddrCode;
using AddrCode.Matcher;
using AddrCode.DataLayout;
using AddrCode.Scorer;
using AddrCode.ACommon;
using AddrCode.Parser;
using AddrCode.CSort;
using AddrCode.CAccuTools;
using AddrCode.CStateProvince;
using AddrCode.AddrMem;
using log4net;

namespace AddrCode.DataDecom
{
    public static partial class DataDecom
    {

        #region Property

        /// <summary>
        /// pre soundx all ID
        /// </summary>

        #endregion Property

        #region Methods

        public static bool CheckStreetName()
        {
            bool ret = true;

            // Scans only the first 10 characters of the shared record's street name; the first
            // ASCII digit '0'-'9' returns false. So '5TH AVE' fails, while a name whose first
            // digit sits at position 10 or later passes.
            for (short i = 0; i < 10; i++)
            {
                if ((CAccuParser.m_rAccuAddrRecord.ppnam[i] >= 0x30) && (CAccuParser.m_rAccuAddrRecord.ppnam[i] <= 0x39))
                {
                    return false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks up street candidates for ppname by its Soundex-style ID and hands each hit to
        /// GetComData, trying spelling variants when the plain lookup fails. With indexCnt 0 it
        /// runs three passes (lkpType 0, 1, 2); otherwise it runs only the lkpType 0 pass. ret is
        /// never set to true, so leaving the loop always returns false, and only a direct
        /// single-pass success returns true. Results reach callers through the shared records that
        /// GetComData fills. streetInfo.PerfectStreetNameIsFound is cleared on entry and on each
        /// exit.
        /// </summary>
        public static bool RetrieveSoundxData(char[] ppname, int indexCnt, DataLayout.DataLayout.AccuInputData inDataInfo, short index)
        {
            byte[] ppOldname = new byte[50];
            byte[] ppNewName = new byte[50];
            byte[] sndxNumber = new byte[10];
            byte[] aAz_nl = new byte[] { 13, 10 };
            // The 19 characters written as the debug header for this routine.
            char[] aString = new char[] { 'R', 'e', 't', 'r', 'i', 'e', 'v', 'e', 'S', 'o', 'u', 'n', 'd', 'x', 'D', 'a', 't', 'a', ' ' };
            short lkpType = 0;
            short charInVal = 0;
            short ndxsndx = 0;
            short loopsndx = 1;
            bool ret = false;
            byte i = 0;

            if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
            {
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(aString, 0, 19);
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(aAz_nl, 0, 2);
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(ppname, 0, 28);
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(aAz_nl, 0, 2);
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(aAz_nl, 0, 2);
            }

            // Only the first 28 characters are used, so ppname must hold at least that many.
            // ppOldname becomes a 28-byte array, and the later index scans over positions 0 to 27
            // stay within it.
            ppOldname = Encoding.ASCII.GetBytes(ppname, 0, 28);

            // With indexCnt 0 the loop also runs the lkpType 1 and 2 fallback passes. Any other
            // value restricts it to the first pass, which then returns on its first outcome.
            if (indexCnt == 0)
                loopsndx = 3;
            else loopsndx = 1;

            // Cleared so a perfect-match flag left by an earlier call cannot end this search
            // early.
            DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound = 0;

            while (lkpType < loopsndx)
            {
                // GetSoundxID fills sndxNumber with a lead byte and two code bytes. It returns
                // false for a name not starting with A-Z or 0-9, or for an ID already seen under
                // the wrong conditions. On a single pass that false ends the method; on three
                // passes the next lkpType is tried.
                if (GetSoundxID(ppOldname, ref sndxNumber, indexCnt, inDataInfo, lkpType))
                {
                    if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                    {
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(sndxNumber, 0, 3);
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(aAz_nl, 0, 2);
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[index].output_cityst, 0, (int)AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[index].output_citylen);
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(aAz_nl, 0, 2);
                    }

                    // No standard record matched and no perfect street was flagged. Only the
                    // lkpType 0 pass then retries, with the trailing S of the first word added or
                    // removed.
                    if (!(GetStdSndxData(ref sndxNumber, ppOldname, inDataInfo, lkpType)) && DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound == 0)
                    {
                        ret = false;
                        if (lkpType == 0)
                        {
                            // Finds the last character of the first word: the scan stops at the
                            // first space or NUL and steps back one. For example, 'MAIN ST' stops
                            // at index 4 and leaves charInVal at 3 ('N'). A name starting with a
                            // blank leaves 0.
                            charInVal = 0;
                            for (; charInVal <= 27; charInVal++)
                            {
                                if (ppOldname[charInVal] == 32 || ppOldname[charInVal] == 0x00)
                                {
                                    if (charInVal > 0)
                                    {
                                        charInVal--;
                                    }
                                    break;
                                }
                            }

                            // First word not ending in S: build a plural variant. For 'MAIN ST',
                            // ppNewName receives 'MAIN', then 'S' at index 4, then the rest of the
                            // old name from its index 4 onward, giving 'MAINS ST'.
                            if ((charInVal < 27) && (ppOldname[charInVal] != (byte)'S'))
                            {
                                // ppNewName is reset to 28 spaces from Accuspaces so bytes from an
                                // earlier variant don't carry over.
                                Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, ppNewName, 0);
                                charInVal++;
                                Array.Copy(ppOldname, 0, ppNewName, 0, charInVal);
                                // A name that is exactly 'BO' followed by NUL only gets a space
                                // appended and is not looked up.
                                if (ppOldname[0] == 'B' && ppOldname[1] == 'O' && ppOldname[2] == 0x00)
                                {
                                    ppNewName[charInVal++] = (byte)' ';
                                }
                                else
                                {
                                    ppNewName[charInVal++] = (byte)'S';

                                    // The copy starts at the byte right after the first word, so
                                    // the rest of the name shifts right by one and its last byte
                                    // is dropped. 27 - charInVal bytes fill the variant up to
                                    // index 26.
                                    if (27 - charInVal >= 0)
                                        Array.Copy(ppOldname, charInVal - 1, ppNewName, charInVal, 27 - charInVal);

                                    // The variant gets its own ID, and its return value is
                                    // ignored. sndxNumber is overwritten, so later steps in this
                                    // call see the variant's ID.
                                    GetSoundxID(ppNewName, ref sndxNumber, indexCnt, inDataInfo, lkpType);

                                    if (GetStdSndxData(ref sndxNumber, ppNewName, inDataInfo, lkpType))
                                    {
                                        // GetComData works from the shared record, so the variant
                                        // is placed in ppnam for that call and the original name
                                        // is put back right after. Only 27 bytes are swapped each
                                        // way.
                                        Encoding.ASCII.GetChars(ppNewName, 0, 27, CAccuParser.m_rAccuAddrRecord.ppnam, 0);
                                        GetComData(inDataInfo, index);

                                        Encoding.ASCII.GetChars(ppOldname, 0, 27, CAccuParser.m_rAccuAddrRecord.ppnam, 0);
                                        // A perfect street found through the variant during a
                                        // three-pass search ends the search with false.
                                        if (DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound == 1 && loopsndx == 3)
                                            return false;
                                    }

                                }

                                charInVal = 0;
                            }
                            else if (ppOldname[charInVal] == (byte)'S')
                            {
                                // First word already ends in S: the singular is looked up by
                                // cutting the name at that S with a NUL, so 'MAINS ST' becomes
                                // 'MAIN' plus NUL. The S is then restored so later passes see the
                                // original name.
                                ppOldname[charInVal] = (byte)'\0';
                                GetSoundxID(ppOldname, ref sndxNumber, indexCnt, inDataInfo, lkpType);
                                if (GetStdSndxData(ref sndxNumber, ppOldname, inDataInfo, lkpType))
                                {
                                    GetComData(inDataInfo, index);
                                }

                                if (charInVal < 27)
                                    ppOldname[charInVal] = (byte)'S'; ;
                            }
                        }
                    }
                    else if (lkpType == 0 && loopsndx == 3)
                    {
                        // The standard lookup succeeded on the first of three passes, so its
                        // result is collected first. For Puerto Rico, each extra compressed block
                        // whose offset and length were stored in cmoffset/cmlength is then
                        // replayed.
                        if ((GetComData(inDataInfo, index) == true))
                        {
                            if (CAccuParser.PuertoRico == true)
                            {
                                if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                {
                                    // Each stored pair is loaded into comOffset/compresslength
                                    // before GetComData, and a pair of zeros ends the list early.
                                    // The first 10 entries and the counter are cleared afterwards
                                    // so the next lookup starts empty.
                                    for (i = 0; i < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; i++)
                                    {
                                        DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[i];
                                        DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[i];

                                        if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                            break;
                                        GetComData(inDataInfo, index);
                                    }
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                    DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                }
                            }
                        }

                        // Unless the address record already holds a perfect street name, the same
                        // add-or-drop-S variant is tried as after a failed lookup. This checks the
                        // record's own PerfectStreetNameFound flag, not streetInfo's.
                        if (CAccuParser.m_rAccuAddrRecord.PerfectStreetNameFound == 0)
                        {
                            charInVal = 0;
                            for (; charInVal <= 27; charInVal++)
                            {
                                if (ppOldname[charInVal] == 32 || ppOldname[charInVal] == 0x00)
                                {
                                    if (charInVal > 0) charInVal--;
                                    break;
                                }
                            }
                            if ((charInVal < 27) && (ppOldname[charInVal] != (byte)'S'))
                            {
                                Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, ppNewName, 0);
                                charInVal++;
                                Array.Copy(ppOldname, 0, ppNewName, 0, charInVal);
                                if (ppOldname[0] == 'B' && ppOldname[1] == 'O' && ppOldname[2] == 0x00)
                                {
                                    ppNewName[charInVal++] = (byte)' ';
                                }
                                else
                                {
                                    ppNewName[charInVal++] = (byte)'S';

                                    if (27 - charInVal >= 0) Array.Copy(ppOldname, charInVal - 1, ppNewName, charInVal, 27 - charInVal);

                                    GetSoundxID(ppNewName, ref sndxNumber, indexCnt, inDataInfo, lkpType);

                                    if (GetStdSndxData(ref sndxNumber, ppNewName, inDataInfo, lkpType))
                                    {
                                        Encoding.ASCII.GetChars(ppNewName, 0, 27, CAccuParser.m_rAccuAddrRecord.ppnam, 0);
                                        GetComData(inDataInfo, index);

                                        Encoding.ASCII.GetChars(ppOldname, 0, 27, CAccuParser.m_rAccuAddrRecord.ppnam, 0);
                                        if (DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound == 1 && loopsndx == 3)
                                            return false;
                                    }

                                }

                                charInVal = 0;
                            }
                            else if (ppOldname[charInVal] == (byte)'S')
                            {
                                ppOldname[charInVal] = (byte)'\0';
                                GetSoundxID(ppOldname, ref sndxNumber, indexCnt, inDataInfo, lkpType);
                                if (GetStdSndxData(ref sndxNumber, ppOldname, inDataInfo, lkpType))
                                {
                                    GetComData(inDataInfo, index);
                                }

                                if (charInVal < 27)
                                    ppOldname[charInVal] = (byte)'S';
                            }
                        }
                        else if (DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound == 1 && loopsndx == 3)
                            return false;
                    }
                    else if (lkpType >= 1)
                    {
                        // Fallback passes (lkpType 1 and 2, only in a three-pass search). ndxsndx
                        // is 0 only on the first fallback pass, because the copying below leaves
                        // it positive for any name with a non-space byte. So the space-free
                        // retries normally run once per call.
                        i = 0;
                        if (ndxsndx == 0)
                        {
                            charInVal = 0;
                            // Copies every non-space byte of the 28 into ppNewName, closing up the
                            // gaps, and counts the spaces in i. For example, 'MAIN ST' plus
                            // padding becomes 'MAINST'. Bytes of ppNewName past the copied ones
                            // keep what earlier variants left there.
                            for (; charInVal <= 27; charInVal++)
                            {
                                if (ppOldname[charInVal] == 32)
                                    i++;
                                else
                                    ppNewName[ndxsndx++] = ppOldname[charInVal];
                            }
                            if (i > 0)
                            {
                                // The joined name is looked up with a lkpType 0 ID (its own first
                                // letter plus code), and only for non-military input. sndxNumber
                                // is then recomputed for the original name at the current lkpType
                                // so the steps that follow use it.
                                GetSoundxID(ppNewName, ref sndxNumber, indexCnt, inDataInfo, 0);
                                if (inDataInfo.custMilitaryZP == 0)
                                {
                                    if (GetStdSndxData(ref sndxNumber, ppNewName, inDataInfo, lkpType))
                                    {
                                        GetComData(inDataInfo, index);
                                    }
                                }
                                GetSoundxID(ppOldname, ref sndxNumber, indexCnt, inDataInfo, lkpType);
                            }


                            // Second pass over the name: i becomes 1 only if two spaces are
                            // adjacent, and non-space bytes are copied again, up to and including
                            // the first NUL. So a name with a doubled space, such as 'MAIN  ST',
                            // gets a retry as 'MAINST'.
                            i = 0; ndxsndx = 0; charInVal = 0;
                            for (; charInVal <= 27; charInVal++)
                            {
                                if (charInVal > 0 && i == 0 && ppOldname[charInVal - 1] == ppOldname[charInVal] && ppOldname[charInVal] == 32)
                                    i++;
                                else
                                    if (ppOldname[charInVal] != 32)
                                    ppNewName[ndxsndx++] = ppOldname[charInVal];
                                if (ppOldname[charInVal] == 0x00)
                                {
                                    break;
                                }
                            }
                            if (i > 0)
                            {
                                GetSoundxID(ppNewName, ref sndxNumber, indexCnt, inDataInfo, 0);
                                if (inDataInfo.custMilitaryZP == 0)
                                {
                                    if (GetStdSndxData(ref sndxNumber, ppNewName, inDataInfo, lkpType))
                                    {
                                        // For this retry, removetypochar is raised and the
                                        // record's ppnam is parked in ppnam8 while the joined name
                                        // stands in for it during GetComData. Afterwards the flag
                                        // is dropped, the name restored and ppnam8 cleared.
                                        CAccuParser.m_rAccuAddrRecord.removetypochar = 1;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam, 0, CAccuParser.m_rAccuAddrRecord.ppnam8, 0, 28);
                                        Encoding.ASCII.GetChars(ppNewName, 0, 28, CAccuParser.m_rAccuAddrRecord.ppnam, 0);
                                        GetComData(inDataInfo, index);
                                        CAccuParser.m_rAccuAddrRecord.removetypochar = 0;
                                        Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam8, 0, CAccuParser.m_rAccuAddrRecord.ppnam, 0, 28);
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                }
                                GetSoundxID(ppOldname, ref sndxNumber, indexCnt, inDataInfo, lkpType);
                            }
                        }
                        charInVal = 0;
                        // For lkpType 1 and 2, GetSoundxID put 'A' in sndxNumber[0].
                        // dropingFirstChar is therefore set for every name not starting with 'A',
                        // stays set through the GetComData calls below, and is cleared at the end
                        // of the pass.
                        if (ppOldname[0] != sndxNumber[0])
                            CAccuParser.m_rAccuAddrRecord.dropingFirstChar = 1;
                        // Applies when GetComData succeeds on non-military input with no perfect
                        // street and no match yet, and the name's characters at positions 1 to 6
                        // are all non-blank. Each further record for which GetStdSndxData returns
                        // true with the same ID is then handed to GetComData, until it returns
                        // false.
                        if (GetComData(inDataInfo, index) == true)
                        {
                            if ((inDataInfo.custMilitaryZP == 0) && (DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound == 0)
                            && (Matcher.Matcher.m_match == 0))
                            {
                                if ((CAccuParser.m_rAccuAddrRecord.ppnam[1] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[1] != '\0')
                                && (CAccuParser.m_rAccuAddrRecord.ppnam[2] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[2] != '\0')
                                && (CAccuParser.m_rAccuAddrRecord.ppnam[3] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[3] != '\0')
                                && (CAccuParser.m_rAccuAddrRecord.ppnam[4] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[4] != '\0')
                                && (CAccuParser.m_rAccuAddrRecord.ppnam[5] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[5] != '\0')
                                && (CAccuParser.m_rAccuAddrRecord.ppnam[6] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[6] != '\0'))
                                {
                                    while (GetStdSndxData(ref sndxNumber, ppOldname, inDataInfo, lkpType))
                                    {
                                        CAccuParser.m_rAccuAddrRecord.dropingFirstChar = 1;
                                        GetComData(inDataInfo, index);
                                    }
                                }
                            }
                        }
                        CAccuParser.m_rAccuAddrRecord.dropingFirstChar = 0;
                    }
                    else if (loopsndx == 1)
                    {
                        // Single-pass search where the standard lookup succeeded or a perfect
                        // street was flagged: reports success at once.
                        DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound = 0;
                        return true;
                    }
                }
                else if (loopsndx == 1)
                {
                    // Single pass with no usable ID: fails without any lookup.
                    DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound = 0;
                    return false;
                }
                lkpType++;
            }
            DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound = 0;
            return ret;
        }


        /// <summary>
        /// get soundx id from the original name soundx 
        /// ppnamesndx, 
        ///             return: ppOutsndx                      
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sndxData"></param>
        /// <param name="indexCnt"></param>
        /// <param name="lkpType">0 match / 1 return</param>
        /// <returns></returns>
        public static bool GetSoundxID(byte[] data, ref byte[] sndxData, int indexCnt, DataLayout.DataLayout.AccuInputData inDataInfo, int lkpType)
        {
            int val = 0, i = 0;
            byte[] sdata = new byte[28];
            byte[] temp = new byte[5];
            byte[] outdata = new byte[4];

            // Builds a 3-byte ID in sndxData: byte 0 is a lead character and bytes 1-2 hold the
            // numeric code. lkpType 1 only sets the lead to 'A' and returns true, skipping the
            // code and the seen-ID check, so bytes 1-2 keep what the caller left. lkpType 2 uses
            // lead 'A' with a code that covers the first letter too.
            if (lkpType >= 1)
            {
                sndxData[0] = (byte)'A';
                if (lkpType == 1)
                    return true;
            }
            // Names not starting with an uppercase letter or a digit get no ID and false.
            if ((data[0] >= 'A' && data[0] <= 'Z') || (data[0] >= '0' && data[0] <= '9'))
            {
                // lkpType 0 keeps the first character as the lead and codes from position 1 on.
                // For example, 'MAIN ST' gives lead 'M' and code 523.
                if (lkpType == 0)
                {
                    sndxData[0] = (byte)data[0];
                    SoundxData(data, ref val, 1, 28, ref temp);
                }
                else
                {
                    SoundxData(data, ref val, 0, 28, ref temp);
                }
                // A code of 120 from a P-name that is not 'PO BOX' becomes 119, and 564 from a
                // G-name that is not 'GENERAL DELIVERY' becomes 563. Thus, among names with those
                // first letters, only those two names keep those codes.
                if ((val == 120) && (data[0] == 'P' && (data[1] != 'O' || data[2] != ' ' || data[3] != 'B' || data[4] != 'O' || data[5] != 'X')))
                    val = 119;
                else if ((val == 564) && (data[0] == 'G' && (data[1] != 'E' || data[2] != 'N' || data[3] != 'E' || data[4] != 'R' || data[5] != 'A' || data[6] != 'L' || data[7] != ' ' || data[8] != 'D' || data[9] != 'E' || data[10] != 'L'
                        || data[11] != 'I' || data[12] != 'V' || data[13] != 'E' || data[14] != 'R' || data[15] != 'Y')))
                    val = 563;

                // The code's two low bytes, in BitConverter's machine byte order (low byte first
                // on little-endian), go into sndxData[1..2]. For example, 523 = 0x020B gives 0x0B,
                // 0x02.
                outdata = BitConverter.GetBytes(val);
                Array.Copy(outdata, 0, sndxData, 1, 2);

                // preSndxID is scanned in 8-byte slots whose first 4 bytes hold an earlier ID; the
                // compare includes sndxData[3], which this method never writes. A repeat returns
                // true only if the street name has a suffix or indexCnt is at least 3. The first
                // empty slot (leading 0) stores the new ID and its offset goes into preSndxNdx. A
                // full table returns true.
                i = 0;
                while (i + 8 <= preSndxID.Length)
                {
                    if (CytaLixCommon.CompareBytes(preSndxID, i, sndxData, 0, 4) == 0)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.streetNameHasSuffix == 1)
                        {
                            return true;
                        }
                        if (indexCnt >= 3)
                        {
                            return true;
                        }
                        else return false;
                    }

                    if (preSndxID[i] == 0)
                    {
                        Array.Copy(sndxData, 0, preSndxID, i, 4);
                        preSndxNdx = (short)i;
                        return true;
                    }
                    i += 8;
                }

                return true;
            }
            else return false;
        }


        /// <summary>
        /// <para>descript: soundx data</para>
        /// </summary>
        /// <date>Dec 2013</date>
        public static void SoundxData(byte[] data, ref int val, short pos, short len, ref byte[] outdata)
        {
            // Computes a three-digit code for data into outdata and val. The digit branch reads up
            // to 28 bytes and the letter branch up to len, so data must be at least that long.
            byte[] val1 = new byte[3];
            byte[] ttmp = new byte[28];
            short jj = 0, k = 0;
            short t = 0;
            val1[0] = 0; val1[1] = 0; val1[2] = 0;
            // outdata starts as three spaces so unfilled positions can later become '0'.
            outdata[0] = 32; outdata[1] = 32; outdata[2] = 32;

            // A leading digit switches to numeric coding and ignores pos. The first three digits
            // found anywhere in the 28 bytes form the value, written zero-padded: '12TH ST' gives
            // 12 and '012', while '1234 RD' gives 123.
            if (data[0] >= '0' && data[0] <= '9')
            {
                Array.Clear(ttmp, 0, ttmp.Length);
                k = 0; t = 0;
                for (; t < 28; t++)

                {
                    if (data[t] >= '0' && data[t] <= '9')
                    {
                        ttmp[k++] = data[t];

                        if (k == 3)
                        {
                            break;
                        }

                    }
                }
                if (k > 0)
                    val = Int32.Parse(Encoding.ASCII.GetString(ttmp, 0, k));
                else val = 0;
                val1 = BitConverter.GetBytes(val);
                string s = String.Format("{0,-3:D3}", val);
                Encoding.ASCII.GetBytes(s, 0, 3, outdata, 0);
            }
            else
            {
                // Letter branch: a byte is skipped only when it equals the byte before it, differs
                // from the byte after it, and is neither at pos nor at len-1. So the LL in 'BELL'
                // yields one digit. Vowels, H, W, Y and spaces emit nothing but don't stop the
                // scan, which crosses word boundaries and ends after three digits; 'BELL RD' from
                // pos 1 gives 463.
                for (k = pos; k < len; k++)
                {
                    if (k + 1 < len && data[k] != data[k + 1])
                    {
                        if (k > pos && data[k - 1] != data[k])
                            Transform(data[k], outdata, ref jj);
                        else if (k == pos)
                            Transform(data[k], outdata, ref jj);
                    }
                    else
                    {
                        Transform(data[k], outdata, ref jj);
                    }

                    if (jj == 3)
                    { break; }

                }

                // No digits gives 0. Otherwise blanks become '0' and the three characters are
                // parsed, so 'BELL' followed by spaces from pos 1 gives '4  ', then '400', then
                // 400.
                if (jj == 0)
                    val = 0;
                else
                {
                    for (jj = 0; jj < 3; jj++)
                    {
                        if (outdata[jj] == ' ') outdata[jj] = (byte)'0';
                    }
                    val = Convert.ToInt16(Encoding.ASCII.GetString(outdata, 0, 3));

                }
            }
        }


        /// <summary>
        /// <para>descript: Check unique Street Name</para>
        /// </summary>
        /// <date>Dec 2013</date>
        private static bool UniqueStreetName(byte[] data, short pos, ref int val)
        {
            // Sets val to 999 and returns true when the bytes from pos read 'O BOX' or 'ENERAL
            // DEL', or when the byte before pos and pos itself read 'HC' or 'RR' followed by a
            // space. Otherwise val is untouched and false is returned. It may read up to pos+9.
            if (data[pos] == 'O' && data[pos + 1] == ' ' && data[pos + 2] == 'B' && data[pos + 3] == 'O' && data[pos + 4] == 'X')
            {
                val = 999;
                return true;
            }
            else if (data[pos] == 'E' && data[pos + 1] == 'N' && data[pos + 2] == 'E' && data[pos + 3] == 'R' && data[pos + 4] == 'A' && data[pos + 5] == 'L' && data[pos + 6] == ' ' && data[pos + 7] == 'D' && data[pos + 8] == 'E' && data[pos + 9] == 'L')
            {
                val = 999;
                return true;
            }
            else if (pos > 0 && (data[pos - 1] == 'H' && data[pos] == 'C' && data[pos + 1] == ' '))
            {
                val = 999;
                return true;
            }
            else if (pos > 0 && (data[pos - 1] == 'R' && data[pos] == 'R' && data[pos + 1] == ' '))
            {
                val = 999;
                return true;
            }
            else return false;

        }


        /// <summary>
        /// Maps one uppercase letter to its Soundex digit character: '1' for B F P V, '2' for C G J
        /// K Q S X Z, '3' for D T, '4' for L, '5' for M N and '6' for R. It stores the digit at
        /// outdata[index] and advances index. Vowels, H, W, Y and any other byte leave both
        /// unchanged, so callers must keep index below outdata's length.
        /// </summary>
        public static void Transform(byte aString, byte[] outdata, ref short index)
        {
            short j = 0;
            switch (aString)
            {
                case (byte)'A':
                case (byte)'E':
                case (byte)'I':
                case (byte)'O':
                case (byte)'U':
                case (byte)'Y':
                    break;
                case (byte)'H':
                case (byte)'W':
                    break;
                case (byte)'B':
                case (byte)'F':
                case (byte)'P':
                case (byte)'V':
                    outdata[j = index++] = 0x31;
                    break;
                case (byte)'C':
                case (byte)'G':
                case (byte)'J':
                case (byte)'K':
                case (byte)'Q':
                case (byte)'S':
                case (byte)'X':
                case (byte)'Z':
                    outdata[j = index++] = 0x32;
                    break;
                case (byte)'D':
                case (byte)'T':
                    outdata[j = index++] = 0x33;
                    break;
                case (byte)'L':
                    outdata[j = index++] = 0x34;
                    break;
                case (byte)'M':
                case (byte)'N':
                    outdata[j = index++] = 0x35;
                    break;
                case (byte)'R':
                    outdata[j = index++] = 0x36;
                    break;
            }
        }


        /// <summary>
        /// <para>descript:GetFinanceData</para>
        /// </summary>
        /// <date>5/16/2014</date>
        public static bool GetFinanceData(DataLayout.DataLayout.AccuInputData inDataInfo)
        {
            // Reads the record at sndxInfo.sndxOffset in table tblNum in this order: a 3-byte
            // finance number, a 2-byte length, a 4-byte compressed length, a 120-byte index table,
            // then the Soundex data block. The values fill sndxInfo and sndxTblInfo.
            byte[] TmpBytes = new byte[4];
            #region  seek
            // Seeks by the gap between the target offset and the current position, which lands on
            // sndxOffset. The reads through iAZCFr for the same tblNum are expected to continue
            // from there.
            AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.sndxOffset - AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position, SeekOrigin.Current);

            //seek and read financeNumber of sndx data
            AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(TmpBytes, 0, 3);
            // Three bytes are read into a zeroed four-byte buffer, so the top byte stays 0 and the
            // value fits 24 bits, read in machine byte order.
            DataLayout.DataLayout.sndxInfo.financeNumber = BitConverter.ToUInt32(TmpBytes, 0);

            //format the finance number as six digits
            string fn = String.Format("{0,-6:D6}", DataLayout.DataLayout.sndxInfo.financeNumber);
            // The finance number is kept as six zero-padded ASCII digits in finNum, so 1234
            // becomes '001234'.
            Encoding.ASCII.GetBytes(fn, 0, 6, DataLayout.DataLayout.sndxInfo.finNum, 0);

            Array.Clear(TmpBytes, 0, TmpBytes.Length);

            DataLayout.DataLayout.sndxInfo.howManyUniqueLastTwoDigit = 0;
            Array.Clear(TmpBytes, 0, TmpBytes.Length);
            //seek and read sndxData lenth
            AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(TmpBytes, 0, 2);
            // Two-byte length of the Soundex data, followed by the four-byte compressed length,
            // which is also kept as financelength.
            DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len = BitConverter.ToUInt16(TmpBytes, 0);
            Array.Clear(TmpBytes, 0, TmpBytes.Length);
            AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(TmpBytes, 0, 4);
            DataLayout.DataLayout.sndxInfo.compresslength = BitConverter.ToUInt32(TmpBytes, 0);
            DataLayout.DataLayout.sndxInfo.financelength = DataLayout.DataLayout.sndxInfo.compresslength;

            DataLayout.DataLayout.sndxTblInfo.indexTbl = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(120);

            #endregion
            // For non-military input the length field includes the 120-byte index table. The
            // remainder counts 6-byte entries: nSndxLen gets the remainder times 6 in bytes, and
            // sndxtbl_sndxData_len keeps the entry count, so 150 gives 30 entries and 180 bytes. A
            // remainder of 0 returns false before any data is read. Military input subtracts 120
            // and uses the rest directly as a byte count.
            if (inDataInfo.custMilitaryZP == 0)
            {
                if (DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len > 0)
                {
                    DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len = (ushort)(DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len - (120));
                    if (DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len <= 0)
                        return false;
                    DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len = (ushort)(DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len * 6);
                    DataLayout.DataLayout.sndxTblInfo.nSndxLen = DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len;
                    DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len = (ushort)(DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len / 6);
                }
            }
            else
            {
                DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len = (ushort)(DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len - (120));
                DataLayout.DataLayout.sndxTblInfo.nSndxLen = DataLayout.DataLayout.sndxTblInfo.sndxtbl_sndxData_len;
            }

            DataLayout.DataLayout.sndxTblInfo.sndxData = new byte[DataLayout.DataLayout.sndxTblInfo.nSndxLen];

            // sndxData takes the nSndxLen bytes that follow the index table, replacing the array
            // allocated just before.
            DataLayout.DataLayout.sndxTblInfo.sndxData = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(DataLayout.DataLayout.sndxTblInfo.nSndxLen);

            return true;
        }




        #endregion Methods
    }
}
