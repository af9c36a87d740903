/*
 * Searches the loaded street blocks for an alternate record for the input address. Each 8-byte
 * entry is decoded into a candidate record. The first candidate that passes all of the following
 * is copied into inStack and reported with true: its ZIP and add-on equal the nine digits in rv,
 * it passes the primary, secondary, street-name, firm-name and DPV checks, and it meets an
 * acceptance rule. Static members carry shared state: the parser's m_rAccuAddrRecord numbers,
 * DataLayout.streetInfo block data, AddressInfo range results and the class's recPos offset. Input
 * numbers are snapshotted so exits can restore them, and AlternateRecordProcessing is 1 from entry
 * until every return.
 */
using AddrCode.Parser;
using AddrCode.CAccuTools;
using System;
using System.Collections.Generic;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.AddrMem;
using AddrCode.ACommon;

namespace AddrCode.DataDecom
{
    public static partial class DataDecom
    {
         
        /// <summary>
        /// Returns true only from an acceptance rule, with inStack holding the candidate,
        /// pri_range_match set to 1 and GETDPBC applied. Each false return comes from one of these:
        /// a failed block read or GetAddress call, a PrimaryMatch of -1, running out of blocks, the
        /// loop ending, or an exception.
        /// </summary>
        public static bool LoadAlternateDataRecord(ref AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC inStack, AddrCode.DataLayout.DataLayout.AccuRev9 rv,
         AddrCode.DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
         
            // One-byte copy of the current entry's attribute byte, in the array form that BitIsOn
            // and BitTurnOff take. It keeps the attribute of the entry first read even when the
            // long-count skip below replaces rec_buf with a later entry.
            byte[] attr = new byte[1];
            // Scratch attribute buffer for peeking at the next entry and at street records; only
            // its first byte is set.
            byte[] tmp_attr = new byte[4];
            // Holds one 8-byte compressed entry at a time; it is cleared before each read, so
            // bytes past the eighth stay zero.
            byte[] rec_buf = new byte[100];
            short pos = 0;
            short i = 0;
            // Reused for the add-on table index and for the entry count in the long-count skip.
            ushort recidx = 0;
            // Entry count taken from bytes 4 and 5 of a NO_STREET_RECORD entry. When the next
            // comparison reports PrimaryMatch 0, the scan jumps this many entries ahead and the
            // count is zeroed.
            ushort u_work = 0;
            int cty_idx = 0;
            // Street index of the previous entry; NO_STREET_RECORD entries reuse it, and the
            // next-entry peek clamps against it.
            int prevStreetRec = 0;
            // Set once any entry's ZIP and add-on equal rv.nineDigit and never cleared. Later
            // entries therefore still reach PrimaryAddressMatch even when their own ZIP and add-on
            // differ.
            bool stradr_match = false;
            bool ZCODE_FOUND = false;
            bool firmRecordGiven = false;
            // True when the input carried its own secondary number. Exits use it to decide whether
            // the parser's secondary fields are cleared or left as set at the start.
            bool alternateAddressFound = false;
            bool primNumsGiven = false;
            // Set when a non-digit character is copied into ppnumA, which keeps int.Parse from
            // being applied to it.
            bool numInDataBase = false;
            byte[] tmp = new byte[4];
            int dpv = 0;
            // Firm-name comparison score; candidates scoring below 60 are skipped.
            int fstats = 0;
            // Copy of ppnumA taken before it is rebuilt for a primary match, used to detect a
            // changed primary number.
            byte[] prevPpnumA = new byte[10];

            // Snapshot of the parser's number fields before anything below changes them. For the
            // primary this is ppnum, the alpha form, the 4-byte numeric form and the alpha length;
            // the secondary gets the same four fields. Most exits copy the primary fields back,
            // and several accepting exits also restore the secondary fields.
            char[] bppnum = new char[10];
            byte[] bppnumA ;
            byte[] bppnumN;
            short bppnumAlen;
            char[] bpsnum ;
            byte[] bpsnumA ;
            byte[] bpsnumN ;
            short bpsnumAlen;

            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnum, 0, bppnum, 0, 10);
            bppnumA = new byte[10];
            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, bppnumA, 0, 10);
            bppnumN = new byte[4];
            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumN, 0, bppnumN, 0, 4);
            bppnumAlen = CAccuParser.m_rAccuAddrRecord.ppnumAlen;
            bpsnum = new char[8];
            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.psnum, 0, bpsnum, 0, 8);
            bpsnumA = new byte[8];
            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumA, 0, bpsnumA, 0, 8);
            bpsnumN = new byte[4];
            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumN, 0, bpsnumN, 0, 4);
            bpsnumAlen = CAccuParser.m_rAccuAddrRecord.psnumAlen;
                       
            // An input whose record type byte is 'F' switches acceptance to the firm rules, where
            // only FIRM_NAME candidates are tried.
            if (inStack.rec_type[0] == 'F')
                firmRecordGiven = true;
            // rDPVData receives the DPV result from VerifyDPV. backupRec1 is the candidate rebuilt
            // for each entry. backupRec keeps the candidate from the latest entry whose ZIP and
            // add-on matched. bckupRec saves inStack while a candidate is tried in its place.
            AddrCode.DataLayout.DataLayout.AccuDPVData rDPVData = new AddrCode.DataLayout.DataLayout.AccuDPVData();
            AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC backupRec = new AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC();
            backupRec.Init();
            backupRec.Clear();
            AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC backupRec1 = new AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC();
            backupRec1.Init();
            backupRec1.Clear();
            AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC bckupRec = new AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC();
            bckupRec.Init();
            bckupRec.Clear();
            
            // The candidate starts as a copy of the input record and is not reset between entries.
            // Fields that no step writes therefore carry over from the previous entry.
            inStack.CopyTo(ref backupRec1);

            // Resets the compare state and iteration counter, then marks alternate processing as
            // active; every return below sets AlternateRecordProcessing back to 0.
            AddrCode.Compare.PrimaryDataCompare.Clear();
            AddrMem.AddrMem.iteration = 0;
            CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 1;
            backupRec1.Foot05 = '1';
            // When neither the raw nor the alpha secondary is given, the primary number is used as
            // the secondary. Eight of its ten characters, its numeric form and its length are
            // copied, and its alpha digits go into the candidate's sec_in. alternateAddressFound
            // stays false on this path, so exits clear the secondary again.
            if (
                (CAccuParser.m_rAccuAddrRecord.psnum[0] == ' ' || CAccuParser.m_rAccuAddrRecord.psnum[0] == '\x0') &&
                (CAccuParser.m_rAccuAddrRecord.psnumA[0] == ' ' || CAccuParser.m_rAccuAddrRecord.psnumA[0] == '\x0'))
            {
                System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnum, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                CAccuParser.m_rAccuAddrRecord.psnumAlen = CAccuParser.m_rAccuAddrRecord.ppnumAlen;
                System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, backupRec1.sec_in, 0, CAccuParser.m_rAccuAddrRecord.psnumAlen);
            }
            else
            {
                // When the parsed secondary differs from the alpha secondary and does not start
                // with a space, it replaces both secondary forms. The numeric and length fields
                // are then derived from it.
                if (CytaLixCommon.CompareBytes(CAccuParser.m_rAccuAddrRecord.psnumA, 0, CAccuParser.m_rAccuAddrRecord.psnum_parse, 0, 8) != 0 && CAccuParser.m_rAccuAddrRecord.psnum_parse[0] != ' ')
                {
                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.psnum_parse, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.psnum_parse, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                    i = 0;
                    // Counts the leading digits of the alpha secondary; psnum holds the same
                    // bytes, so those digits are parsed into psnumN. For "12B" the count is 2 and
                    // psnumN becomes the 4 bytes of 12. With no leading digit, psnumN is zeroed.
                    for (; i < 8; i++)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.psnumA[i] < (byte)'0' || CAccuParser.m_rAccuAddrRecord.psnumA[i] > (byte)'9') break;
                    }
                    if (i != 0)
                        CAccuParser.m_rAccuAddrRecord.psnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(CAccuParser.m_rAccuAddrRecord.psnum, 0, i), 0, i)));
                    else
                        Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN.Length);
                    CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                    // The alpha length is the position after the last character that is neither a
                    // space nor NUL. "12B" padded with spaces gives 3, and an all-blank field
                    // gives 0.
                    for (i = 7; i >= 0; i--)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.psnumA[i] != ' ' && CAccuParser.m_rAccuAddrRecord.psnumA[i] != '\x0')
                        {
                            CAccuParser.m_rAccuAddrRecord.psnumAlen = (short)(i + 1);
                            break;
                        }
                    }
                    // Reached only when the parsed secondary begins with NUL, since a leading
                    // space was excluded above. The parsed primary number then fills the secondary
                    // fields the same way.
                    if (
                    (CAccuParser.m_rAccuAddrRecord.psnum[0] == ' ' || CAccuParser.m_rAccuAddrRecord.psnum[0] == '\x0') &&
                    (CAccuParser.m_rAccuAddrRecord.psnumA[0] == ' ' || CAccuParser.m_rAccuAddrRecord.psnumA[0] == '\x0'))
                    {
                        System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                        System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                        i = 0;
                        for (; i < 8; i++)
                        {
                            if (CAccuParser.m_rAccuAddrRecord.psnumA[i] < (byte)'0' || CAccuParser.m_rAccuAddrRecord.psnumA[i] > (byte)'9') break;
                        }
                        if (i != 0)
                            CAccuParser.m_rAccuAddrRecord.psnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(CAccuParser.m_rAccuAddrRecord.psnum, 0, i), 0, i)));
                        else
                            Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN.Length);
                        CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                        for (i = 7; i >= 0; i--)
                        {
                            if (CAccuParser.m_rAccuAddrRecord.psnumA[i] != ' ' && CAccuParser.m_rAccuAddrRecord.psnumA[i] != '\x0')
                            {
                                CAccuParser.m_rAccuAddrRecord.psnumAlen = (short)(i + 1);
                                break;
                            }
                        }
                    }
                }
                // Any supplied secondary, replaced or not, marks the input as carrying its own
                // secondary number.
                alternateAddressFound = true;
            }

            // An exception anywhere in the scan is logged in the catch and ends at the common
            // exit, which returns false.
            try
            {
                // Loads the first block; a failed read returns at once, leaving the parser fields
                // as set above.
                if (!ReadBlock())
                {
                    CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                    return false;
                }

                // Entries are 8 bytes each, so the block's start record number times 8 gives the
                // byte offset. recPos is a class member, not a local.
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;

                // Scans until the current block is used up; the step at the end of the body loads
                // the next block and restarts, so one loop spans all chained blocks. A continue
                // taken on a block's last entry skips that step, and the loop condition then sends
                // control to the common exit.
                while (!ZCODE_FOUND
                    && recPos < DataLayout.DataLayout.streetInfo.compData.Length)
                {
                    Array.Clear(rec_buf, 0, rec_buf.Length);

                    // After a NO_STREET_RECORD entry, a PrimaryMatch of 0 makes the scan skip the
                    // run of entries it counted, clamped to the last entry. With recPos 80 and a
                    // count of 5, the next read is at 120, or at Length - 8 if 120 is not below
                    // the end.
                    if (Compare.PrimaryDataCompare.PrimaryMatch == 0 && u_work > 0)
                    {
                        if (recPos + u_work * 8 < DataLayout.DataLayout.streetInfo.compData.Length)
                            recPos += u_work * 8;
                        else
                            recPos = DataLayout.DataLayout.streetInfo.compData.Length - 8;
                        u_work = 0;
                    }
                    // Reads the next 8-byte entry and advances past it; byte 0 is the attribute
                    // byte.
                    System.Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, rec_buf, 0, 8);
                    recPos += 8;

                    attr[0] = rec_buf[0];

                    // A NO_STREET_RECORD entry carries an entry count in bytes 4 and 5. Its
                    // UNIT_RANGE bit is cleared both in attr and in the rec_buf copy that
                    // GetAddress reads.
                    if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.NO_STREET_RECORD))
                    {
                        u_work = BitConverter.ToUInt16(rec_buf, 4);

                        if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.UNIT_RANGE))
                        {
                            CytaLixCommon.BitTurnOff(attr, (int)EAttribute.UNIT_RANGE);
                            rec_buf[0] = attr[0];
                        }

                        // For counts above 75, the next 3 bytes are peeked into rec_buf. When
                        // their second byte is 0, the first two give a length in 3-byte units;
                        // this is rounded up to whole 8-byte entries, with a minimum of 1, and
                        // skipped. If it lies inside the block, the entry after it replaces
                        // rec_buf. A length of 10 gives 30 bytes, so 4 entries are skipped. The
                        // count drops by 2 either way and cannot wrap, since it is above 75.
                        if (u_work > 75 && recPos < DataLayout.DataLayout.streetInfo.compData.Length)
                        {
                            System.Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, rec_buf, 0, 3);
                            if (rec_buf[1] == 0x00)
                            {
                                recidx = BitConverter.ToUInt16(rec_buf, 0);
                                if (recidx * 3 > 8)
                                {
                                    if ((recidx * 3) % 8 == 0)
                                        recidx = (ushort)((recidx * 3) / 8);
                                    else
                                        recidx = (ushort)((recidx * 3) / 8 + 1);
                                }
                                else
                                    recidx = 1;
                                if (((recidx * 8) + recPos) < DataLayout.DataLayout.streetInfo.compData.Length)
                                {
                                    recPos += (recidx * 8);
                                    System.Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, rec_buf, 0, 8);
                                    recPos += 8;
                                }
                            }

                            u_work -= 2;
                        }
                    }

                    // A false result from GetAddress ends the search at once. The change flags are
                    // cleared before UpdateAddrRec fills the candidate.
                    if (!GetAddress(rec_buf, ref pos))
                    {
                        CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                        return false;
                    }
                    backupRec1.secondaryNumberChanged = 0;
                    backupRec1.primaryNumberChanged = 0;
                    
                    UpdateAddrRec(ref backupRec1);

                    // Bytes 6 and 7 both being spaces means there is no add-on range. The first
                    // add-on bytes are set to ACCU_N and no add-on range match is recorded.
                    if (rec_buf[6] == ' ' && rec_buf[7] == ' ')
                    {
                        backupRec1.addon_low[0] = AddrCode.CAccuTools.CAccuTools.ACCU_N;
                        backupRec1.addon_high[0] = AddrCode.CAccuTools.CAccuTools.ACCU_N;
                        AddrCode.DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                    }
                    else
                    {
                        // Otherwise bytes 6 and 7 index 20-byte rows of zp4data, offset by 1310680
                        // when INDX_3_BYTE is set. The row's first 4 bytes become addon_low and
                        // addon_ntl, and the next 4 become addon_high. Index 3 without the flag
                        // reads bytes 60 to 63 and 64 to 67. addon_range_match is 1 only when low
                        // and high differ.
                        recidx = BitConverter.ToUInt16(rec_buf, 6);
                        cty_idx = 0;
                        if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.INDX_3_BYTE))
                            cty_idx = 1310680;

                        pos += 2;
                        System.Array.Copy(AddrMem.AddrMem.zp4data, recidx * 20 + cty_idx, backupRec1.addon_low, 0, 4);
                        System.Array.Copy(AddrMem.AddrMem.zp4data, recidx * 20 + cty_idx, backupRec1.addon_ntl, 0, 4);
                        System.Array.Copy(AddrMem.AddrMem.zp4data, recidx * 20 + cty_idx + 4, backupRec1.addon_high, 0, 4);
                        if (CytaLixCommon.CompareBytes(backupRec1.addon_low, 0, backupRec1.addon_high, 0, 4) != 0)
                            AddrCode.DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                        else
                            AddrCode.DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                    }

                    // A NO_STREET_RECORD entry is marked as a house-number record and reuses the
                    // previous entry's street index.
                    if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.NO_STREET_RECORD))
                    {
                        backupRec1.rec_type[0] = (byte)SL.HOUSE_NUMBER;
                        cty_idx = prevStreetRec;
                    }
                    else
                    {
                        // Under INDEX_2_BYTE alone, the street index is bytes 4 and 5 as a ushort.
                        // When INDEX_3_BYTE is also set, byte 4 is a 1-based slot in the stImData
                        // table of 2-byte indexes, and out-of-range slots give 0. Otherwise byte 4
                        // is the index. Slot 3 reads stImData bytes 4 and 5.
                        if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.INDEX_2_BYTE))
                        {
                            if (!CytaLixCommon.BitIsOn(attr, (int)EAttribute.INDEX_3_BYTE) && !CytaLixCommon.BitIsOn(attr, (int)EAttribute.NO_STREET_RECORD))
                                cty_idx = BitConverter.ToUInt16(rec_buf, 4);
                            else if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.INDEX_3_BYTE))
                            {
                                cty_idx = rec_buf[4];
                                if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && cty_idx > 0 && cty_idx <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                {
                                    cty_idx = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (cty_idx - 1) * 2);
                                }
                                else cty_idx = 0;
                            }
                        }
                        else
                            cty_idx = rec_buf[4];
                    }

                    // BuildStreetRec fills the candidate's street fields from street record
                    // cty_idx, and the index is kept for later NO_STREET_RECORD entries.
                    BuildStreetRec(cty_idx, ref backupRec1);
                    prevStreetRec = cty_idx;

                    // For a house-number entry with a secondary range, the next entry's attribute
                    // and street index are peeked without advancing recPos. They are decoded the
                    // same way as above but read straight from compData.
                    if (backupRec1.sec_low[0] != ' ' && backupRec1.sec_low[0] != 0 && CytaLixCommon.BitIsOn(attr, (int)EAttribute.NO_STREET_RECORD)
                        && recPos < DataLayout.DataLayout.streetInfo.compData.Length)
                    {
                        tmp_attr[0] = DataLayout.DataLayout.streetInfo.compData[recPos];
                        if (CytaLixCommon.BitIsOn(tmp_attr, (int)EAttribute.INDEX_2_BYTE))
                        {
                            if (!CytaLixCommon.BitIsOn(tmp_attr, (int)EAttribute.INDEX_3_BYTE) && !CytaLixCommon.BitIsOn(tmp_attr, (int)EAttribute.NO_STREET_RECORD))
                                cty_idx = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.compData, recPos + 4);
                            else if (CytaLixCommon.BitIsOn(tmp_attr, (int)EAttribute.INDEX_3_BYTE))
                            {
                                cty_idx = DataLayout.DataLayout.streetInfo.compData[recPos + 4];
                                if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && cty_idx > 0 && cty_idx <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                {
                                    cty_idx = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (cty_idx - 1) * 2);
                                }
                                else cty_idx = 0;
                            }
                        }
                        else
                            cty_idx = DataLayout.DataLayout.streetInfo.compData[recPos + 4];

                        // Byte 5 of that street record is its attribute. Above 50, GetRecordType
                        // supplies a record type, which replaces the candidate's unless the
                        // candidate is a house-number record.
                        if (DataLayout.DataLayout.streetInfo.streetData.Length > cty_idx * DataLayout.DataLayout.streetInfo.nStRecSize)
                        {
                            tmp_attr[0] = DataLayout.DataLayout.streetInfo.streetData[cty_idx * DataLayout.DataLayout.streetInfo.nStRecSize + 5];
                            Array.Clear(tmp, 0, tmp.Length);
                            if (tmp_attr[0] > 50)
                            {
                                GetRecordType(tmp_attr, ref tmp, ref backupRec1);
                                if (backupRec1.rec_type[0] != (byte)SL.HOUSE_NUMBER)
                                    backupRec1.rec_type[0] = tmp[0];
                            }
                        }

                        // With no unit, the peeked index is pulled to prevStreetRec + 1 when it is
                        // below prevStreetRec or beyond prevStreetRec + 1. With prevStreetRec 7, a
                        // peek of 12 or 5 becomes 8, while 7 and 8 stay. The record type is then
                        // taken as above, but only for an attribute above 100.
                        if (backupRec1.unit[0] == ' ' || backupRec1.unit[0] == '\x0')
                        {
                            if (cty_idx < prevStreetRec)
                                cty_idx = prevStreetRec + 1;
                            else if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.NO_STREET_RECORD) && cty_idx > prevStreetRec + 1)
                                cty_idx = prevStreetRec + 1;

                            if (DataLayout.DataLayout.streetInfo.streetData.Length > cty_idx * DataLayout.DataLayout.streetInfo.nStRecSize)
                            {
                                tmp_attr[0] = DataLayout.DataLayout.streetInfo.streetData[cty_idx * DataLayout.DataLayout.streetInfo.nStRecSize + 5];
                                Array.Clear(tmp, 0, tmp.Length);
                                if (tmp_attr[0] > 100)
                                {
                                    GetRecordType(tmp_attr, ref tmp, ref backupRec1);
                                    if (backupRec1.rec_type[0] != (byte)SL.HOUSE_NUMBER)
                                        backupRec1.rec_type[0] = tmp[0];
                                }
                            }
                        }
                    }

                    // The candidate matches when its 5-digit ZIP and 4-digit add-on low equal the
                    // nine digits of rv.nineDigit. The candidate is then saved in backupRec, and
                    // the parser's alpha primary is rebuilt from its low primary number.
                    if (CytaLixCommon.CompareBytes(backupRec1.zip_code, 0, rv.nineDigit, 0, 5) == 0 &&
                        CytaLixCommon.CompareBytes(backupRec1.addon_low, 0, rv.nineDigit, 5, 4) == 0)
                    {
                        stradr_match = true;
                        backupRec1.CopyTo(ref backupRec);
                        
                        {
                            CAccuParser.m_rAccuAddrRecord.ppnumAlen = 0;
                            // Length starts at 0 and prim_in is blanked. Characters of prim_low
                            // are copied from the first one in 1-9 or A-Z up to the next space or
                            // NUL, so leading zeros and spaces are dropped. A prim_low of "0012"
                            // followed by spaces gives ppnumA "12" and ppnumN 12. Any character
                            // that differs from what ppnumA held at that spot marks the primary
                            // number changed.
                            Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 10, backupRec1.prim_in, 0);
                            primNumsGiven = false;

                            for (dpv = 0; dpv < 10; dpv++)
                            {
                                if ((backupRec.prim_low[dpv] >= '1' && backupRec.prim_low[dpv] <= '9') ||
                             (backupRec.prim_low[dpv] >= 'A' && backupRec.prim_low[dpv] <= 'Z')) primNumsGiven = true;

                                 if (primNumsGiven)
                                {
                                    if (backupRec.prim_low[dpv] != ' ' && backupRec.prim_low[dpv] != '\x0')
                                    {
                                        if (CAccuParser.m_rAccuAddrRecord.ppnumA[CAccuParser.m_rAccuAddrRecord.ppnumAlen] != backupRec.prim_low[dpv])
                                        {
                                            CAccuParser.m_rAccuAddrRecord.primaryNumberChanged = true;
                                            CAccuParser.m_rAccuAddrRecord.primaryNumberChangedinAlternatedAddressProcessing = 1;
                                        }
                                        CAccuParser.m_rAccuAddrRecord.ppnumA[CAccuParser.m_rAccuAddrRecord.ppnumAlen++] = (byte)backupRec.prim_low[dpv];
                                        // A letter in the number blocks the numeric parse. The
                                        // parse runs at the first blank or after all ten
                                        // characters, and at least one character has been copied
                                        // by then.
                                        if (backupRec.prim_low[dpv] < (byte)'0' || backupRec.prim_low[dpv] > (byte)'9') numInDataBase = true;
                                    }
                                    else
                                    {
                                        if (!numInDataBase) CAccuParser.m_rAccuAddrRecord.ppnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumAlen)));
                                        break;
                                    }

                                    if (dpv == 9)
                                    {
                                        if (!numInDataBase) CAccuParser.m_rAccuAddrRecord.ppnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumAlen)));
                                    }
                                }
                            }
                            // Cleared so the next rebuild starts without the non-digit mark.
                            numInDataBase = false;
                        }
                    }

                    // The match test runs for each entry once stradr_match is set. After
                    // AlternateAddressMatch, the secondary range result in AddressInfo is copied
                    // into the candidate. A result of 3.0 rejects the entry, as does a Puerto Rico
                    // candidate with a secondary low and no secondary match.
                    if (stradr_match && PrimaryAddressMatch(ref backupRec1, inDataInfo, rec_buf))
                    {
                        AlternateAddressMatch(backupRec1, inDataInfo, rec_buf);
                        AddrCode.DataLayout.DataLayout.AddressInfo.pri_range_match = 1;
                        backupRec1.sec_range_match = AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match;
                        if (AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match == 3.0)
                        {
                            continue;
                        }

                        if(backupRec1.sec_low[0] != 0 && CAccuParser.PuertoRico && backupRec1.sec_range_match == 0.0)
                        {
                            continue;
                        }

                        // A candidate with a secondary match whose first three unit bytes equal
                        // the parser's unit gets a unit weight of 100.
                        if (backupRec1.sec_range_match > 0.0 && 
                            (backupRec1.unit[0]==CAccuParser.m_rAccuAddrRecord.punit[0] && backupRec1.unit[1]==CAccuParser.m_rAccuAddrRecord.punit[1]
                            && backupRec1.unit[2]==CAccuParser.m_rAccuAddrRecord.punit[2]))
                        {
                            backupRec1.nUnitWeigh = 100;
                        }

                        // Under INDEX_3_BYTE, byte 5 is a 1-based firm number, with 0 taken as 1.
                        // firmData is a run of entries, each a length byte followed by that many
                        // name bytes, walked until the wanted one; that name replaces sec_name.
                        // With entries [3,'A','B','C'] and [2,'X','Y'], firm 2 starts at offset 4
                        // and gives "XY". A number not found leaves sec_name as it was.
                        if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.INDEX_3_BYTE))
                        {
                            cty_idx = rec_buf[5];
                            if (cty_idx == 0) cty_idx = 1;
                            if (cty_idx > 0)
                            {
                                cty_idx--;
                                if (cty_idx <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    pos = 0;
                                    for (dpv = 0; dpv < DataLayout.DataLayout.streetInfo.nFirmRec; dpv++)
                                    {
                                        if (dpv == cty_idx)
                                        {
                                            Array.Clear(backupRec1.sec_name, 0, backupRec1.sec_name.Length);
                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, pos + 1, backupRec1.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[pos]);
                                            break;
                                        }
                                        pos += (short)(DataLayout.DataLayout.streetInfo.firmData[pos] + 1);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a firm index, the secondary name is blanked, and a firm-name
                            // type from a NO_STREET_RECORD entry falls back to a house-number
                            // type.
                            Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, backupRec1.sec_name.Length, backupRec1.sec_name, 0);
                            if (backupRec1.rec_type[0] == (byte)SL.FIRM_NAME && CytaLixCommon.BitIsOn(attr, (int)EAttribute.NO_STREET_RECORD))
                            {
                                backupRec1.rec_type[0] = (byte)SL.HOUSE_NUMBER;
                            }
                        }

                        // The LACS and alias flags come from the attribute byte, with a space when
                        // the bit is off. The acceptance rules below treat a base_alt_code of ' '
                        // as a non-alias record.
                        if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.LACS))
                            backupRec1.lacs_status[0] = AddrCode.CAccuTools.CAccuTools.ACCU_L;
                        else
                            backupRec1.lacs_status[0] = 0x20;

                        if (CytaLixCommon.BitIsOn(attr, (int)EAttribute.ALIAS_NAME))
                            backupRec1.base_alt_code[0] = (byte)'A';
                        else
                            backupRec1.base_alt_code[0] = 0x20;
                        // Military-type records get ACCU_9 in all four add-on low and add-on ntl
                        // bytes.
                        if (backupRec1.rec_type[0] == (byte)SL.MILITARY_NAME)
                        {
                            backupRec1.addon_low[0] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);
                            backupRec1.addon_low[1] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);
                            backupRec1.addon_low[2] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);
                            backupRec1.addon_low[3] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);

                            backupRec1.addon_ntl[0] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);
                            backupRec1.addon_ntl[1] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);
                            backupRec1.addon_ntl[2] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);
                            backupRec1.addon_ntl[3] = (Byte)(AddrCode.CAccuTools.CAccuTools.ACCU_9);
                        }
                        backupRec1.Foot05 = '1';

                        // The alpha primary is saved, then rebuilt from backupRec, the copy taken
                        // at the latest ZIP and add-on match, which may be an earlier entry.
                        // Characters are taken only when the current candidate's low and high
                        // primary numbers are equal over 10 characters. Otherwise the rebuild
                        // stops at the first significant character, leaving length 0 and ppnumN
                        // untouched. Unlike the earlier rebuild, ten significant characters with
                        // no blank leave ppnumN unchanged.
                        System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, prevPpnumA, 0, 10);
                        System.Array.Clear(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                        CAccuParser.m_rAccuAddrRecord.ppnumAlen = 0;

                        primNumsGiven = false;
                        for (dpv = 0; dpv < 10; dpv++)
                        {
                            if ((backupRec.prim_low[dpv] >= '1' && backupRec.prim_low[dpv] <= '9') ||
                         (backupRec.prim_low[dpv] >= 'A' && backupRec.prim_low[dpv] <= 'Z')) primNumsGiven = true;
                            if (primNumsGiven)
                            {
                                if (backupRec.prim_low[dpv] != ' ' && backupRec.prim_low[dpv] != '\x0' && CytaLixCommon.CompareChars(backupRec1.prim_low, 0, backupRec1.prim_high, 0, 10) == 0)
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppnumA[CAccuParser.m_rAccuAddrRecord.ppnumAlen++] = (byte)backupRec.prim_low[dpv];
                                    if (backupRec.prim_low[dpv] < (byte)'0' || backupRec.prim_low[dpv] > (byte)'9') numInDataBase = true;
                                }
                                else
                                {
                                    if (!numInDataBase && CAccuParser.m_rAccuAddrRecord.ppnumAlen > 0) CAccuParser.m_rAccuAddrRecord.ppnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumAlen)));
                                    break;
                                }
                            }

                        }
                        // A rebuilt alpha primary that differs from the saved one, compared over
                        // the rebuilt length, marks the primary number changed.
                        if (CytaLixCommon.CompareBytes(prevPpnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumAlen) != 0)
                        {
                            CAccuParser.m_rAccuAddrRecord.primaryNumberChanged = true;
                            CAccuParser.m_rAccuAddrRecord.primaryNumberChangedinAlternatedAddressProcessing = 1;
                        }

                        // Only a candidate whose 28-byte street name equals that of backupRec goes
                        // on to verification. Its prim_in gets the significant characters of its
                        // own prim_low under the same low-equals-high rule. Its DPV codes are then
                        // reset to spaces.
                        if (CytaLixCommon.CompareBytes(backupRec1.str_name, 0, backupRec.str_name, 0, 28) == 0)
                        {
                            primNumsGiven = false;
                            i = 0;
                            for (dpv = 0; dpv < 10; dpv++)
                            {
                                if ((backupRec1.prim_low[dpv] >= '1' && backupRec1.prim_low[dpv] <= '9') ||
             (backupRec1.prim_low[dpv] >= 'A' && backupRec1.prim_low[dpv] <= 'Z')) primNumsGiven = true;

                                if (primNumsGiven)
                                {
                                    if (backupRec1.prim_low[dpv] != ' ' && backupRec1.prim_low[dpv] != '\x0' && CytaLixCommon.CompareChars(backupRec1.prim_low, 0, backupRec1.prim_high, 0, 10) == 0)
                                    {
                                        backupRec1.prim_in[i++] = (byte)backupRec1.prim_low[dpv];
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            primNumsGiven = false;
                            backupRec1.DPVCC = (char)0x20;
                                backupRec1.DPVN1 = (char)0x20;
                                backupRec1.DPVBB = (char)0x20;
                            // For a firm-name record, the input firm name is scored against the
                            // candidate's secondary name, and a score under 60 skips the entry.
                            if (backupRec1.rec_type[0] == (byte)SL.FIRM_NAME)
                            {
                                fstats = AddrCode.Matcher.Matcher.CompareFirmNames(Encoding.ASCII.GetBytes(CAccuParser.m_rAccuAddrRecord.firmname), 
                                    backupRec1.sec_name);
                                if (fstats < 60) continue;
                            }

                            // VerifyDPV checks the candidate against the record data and fills
                            // rDPVData. To try a candidate, inStack is saved in bckupRec and
                            // overwritten. Each acceptance rule returns with the candidate in
                            // place; otherwise the saved record is copied back.
                            if (
                                AccuDPV.AccuDPV.VerifyDPV(ref backupRec1, AddrMem.AddrMem.recData, ref rDPVData, 1))
                            {
                                // For firm input, only firm-name candidates are tried.
                                if (firmRecordGiven)
                                {
                                    if (backupRec1.rec_type[0] == (byte)SL.FIRM_NAME)
                                    {
                                        inStack.CopyTo(ref bckupRec);
                                        backupRec1.CopyTo(ref inStack);
                                        // An AddressInfo secondary result of 1.0 on a house-number
                                        // candidate leads to acceptance. First, if the candidate's
                                        // own secondary result is 0, one of two things happens.
                                        // With no supplied secondary, the parser's secondary
                                        // fields and inStack.sec_in are cleared. With a supplied
                                        // secondary, both number sets are restored from the
                                        // snapshot.
                                        if (AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match == 1.0
                                        && backupRec1.rec_type[0] == (byte)SL.HOUSE_NUMBER)
                                        {
                                            if (backupRec1.sec_range_match == 0.0)
                                            {
                                                if (!alternateAddressFound)
                                                {
                                                    CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                                                    System.Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                                    System.Array.Clear(CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                                                    System.Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN.Length);
                                                    System.Array.Clear(inStack.sec_in, 0, 8);
                                                }
                                                else
                                                {
                                                    System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
                                                    System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                                                    System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
                                                    CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
                                                    System.Array.Copy(bpsnum, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                                                    System.Array.Copy(bpsnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                                    System.Array.Copy(bpsnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                                                    CAccuParser.m_rAccuAddrRecord.psnumAlen = bpsnumAlen;
                                                }
                                            }

                                            inStack.pri_range_match = 1;
                                            GETDPBC(ref inStack);

                                            CytaLixCommon.DebugInfo(inStack);
                                            CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                                            return true;
                                        }
                                        // A non-alias candidate that matched a supplied secondary
                                        // is accepted; on this exit the parser keeps the primary
                                        // number rebuilt above.
                                        if ((backupRec1.base_alt_code[0] == ' ') && (alternateAddressFound
                                        && backupRec1.sec_range_match != 0.0))
                                        {
                                            inStack.pri_range_match = 1;
                                            GETDPBC(ref inStack);

                                            CytaLixCommon.DebugInfo(inStack);
                                            CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                                            return true;
                                        }
                                        bckupRec.CopyTo(ref inStack);
                                    }
                                }
                                else
                                {
                                    inStack.CopyTo(ref bckupRec);
                                    backupRec1.CopyTo(ref inStack);
                                    // Rule 1 for non-firm input accepts a house-number candidate
                                    // whose secondary result is 1 or 2 and whose secondary number
                                    // was not changed. Here GETDPBC runs before the snapshot is
                                    // restored; the next two rules restore first.
                                    if ((AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match == 1.0 || 
                                        AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match == 2.0)
                                    && backupRec1.rec_type[0] == (byte)SL.HOUSE_NUMBER && backupRec1.secondaryNumberChanged == 0)
                                    {
                                        inStack.pri_range_match = 1;
                                        GETDPBC(ref inStack);
                                        System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
                                        System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                                        System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
                                        CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
                                        System.Array.Copy(bpsnum, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                                        System.Array.Copy(bpsnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                        System.Array.Copy(bpsnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                                        CAccuParser.m_rAccuAddrRecord.psnumAlen = bpsnumAlen;

                                        CytaLixCommon.DebugInfo(inStack);
                                        CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                                        return true;
                                    }

                                    // Rule 2 applies the same secondary test to any record type.
                                    // stradr_match is always true inside this block, since the
                                    // enclosing test requires it.
                                    if (stradr_match && (AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match == 1.0 ||
                                        AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match == 2.0)
                                       && backupRec1.secondaryNumberChanged == 0)
                                    {

                                        System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
                                        System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                                        System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
                                        CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
                                        System.Array.Copy(bpsnum, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                                        System.Array.Copy(bpsnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                        System.Array.Copy(bpsnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                                        CAccuParser.m_rAccuAddrRecord.psnumAlen = bpsnumAlen;
                                        inStack.pri_range_match = 1;
                                        GETDPBC(ref inStack);

                                        CytaLixCommon.DebugInfo(inStack);
                                        CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                                        return true;
                                    }

                                    // Rule 3 accepts a non-alias house-number candidate with any
                                    // nonzero secondary result, a result of 3.0 having been
                                    // skipped earlier.
                                    if (stradr_match && backupRec1.rec_type[0] == (byte)SL.HOUSE_NUMBER && 
                                        AddrCode.DataLayout.DataLayout.AddressInfo.sec_range_match != 0.0
                                        && backupRec1.base_alt_code[0] == (byte)' ' )
                                    {
                                        System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
                                        System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                                        System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
                                        CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
                                        System.Array.Copy(bpsnum, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                                        System.Array.Copy(bpsnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                        System.Array.Copy(bpsnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                                        CAccuParser.m_rAccuAddrRecord.psnumAlen = bpsnumAlen;
                                        inStack.pri_range_match = 1;
                                        GETDPBC(ref inStack);

                                        CytaLixCommon.DebugInfo(inStack);
                                        CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                                        return true;
                                    }

                                    // No rule applied, so inStack gets its saved content back and
                                    // the scan moves on.
                                    bckupRec.CopyTo(ref inStack);
                                }
                            }
                        }

                        primNumsGiven = false;
                        
                    }
                    else if (Compare.PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // Reached when the combined test fails and the compare state reports -1,
                        // which stops the search. The secondary is cleared if none was supplied,
                        // and only the primary fields are restored, so a supplied secondary keeps
                        // the form set at the start.
                        if (!alternateAddressFound)
                        {
                            CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                            Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                            Array.Clear(CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                            Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN.Length);
                        }
                        System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
                        System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                        System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
                        CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
                        
                        CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                        return false;
                    }
                    // At the end of a block, a zero nNextBlock or a failed read ends the search
                    // with the same clearing and primary restore. Otherwise the next block is
                    // scanned from its own start record.
                    if (recPos >= DataLayout.DataLayout.streetInfo.compData.Length)
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            if (!alternateAddressFound)
                            {
                                CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN.Length);
                            }
                            System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
                            System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                            System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
                            CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
                            CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                            return false;
                        }

                        if (!ReadBlock())
                        {
                            if (!alternateAddressFound)
                            {
                                CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN.Length);
                            }
                            System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
                            System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                            System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
                            CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
                            
                            CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
                            return false;
                        }
                        else
                        {
                            if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                            {
                                recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                            }
                            else
                            {
                                recPos = 0;
                            }
                        }
                    }
                }
            }

            catch (Exception e)
            {
                // The exception message, the current inputs and the stack trace are written
                // through log.Debug, and control falls through to the common exit.
                log.Debug("LoadAlternateDataRecord() " + e.Message + " " + AddrCode.CAccuTools.CAccuTools.getInputs());
                log.Debug(("LoadAlternateDataRecord() " + e.StackTrace)+"\r\n");
            }

            // Common exit for a scan that ends without acceptance or after an exception. The
            // secondary is cleared if none was supplied, the primary fields are restored from the
            // snapshot, and false is returned.
            if (!alternateAddressFound)
            {
                CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN.Length);
            }
            System.Array.Copy(bppnum, 0, CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10);
            System.Array.Copy(bppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
            System.Array.Copy(bppnumN, 0, CAccuParser.m_rAccuAddrRecord.ppnumN, 0, 4);
            CAccuParser.m_rAccuAddrRecord.ppnumAlen = bppnumAlen;
            CAccuParser.m_rAccuAddrRecord.AlternateRecordProcessing = 0;
            return false;
        }

    }
}
