/*
 * Decodes a street-level compressed block and feeds candidate address records to the matcher.
 * GetStreetComData seeks comOffset bytes past the table stream's current position and reads a
 * header: flag bytes, an optional block index, the block size, the fixed-size street records
 * (streetData) and optional alternate data. It then updates the sndxInfo counters, runs
 * LoadStreetDataRecord or LoadAPOData, and puts the stream back where it was. LoadDataRecord walks
 * the 8-byte entries of streetInfo.compData, calling ReadBlock for each new block. It resolves
 * each entry to a street record, and every entry accepted by AddressMatch is completed and passed
 * to Matcher.Matcher.Match. Both methods share the static recPos, streetInfo, sndxInfo and
 * PrimaryDataCompare.PrimaryMatch state.
 */
using System;
using System.IO;
using AddrCode.ACommon;
using AddrCode.Compare;
using AddrCode.Parser;
using log4net;

namespace AddrCode.DataDecom
{
    public static partial class DataDecom
    {

        /// <summary>
        /// Scans compressed entries from streetInfo.nStartRec * 8 onward, block after block, until
        /// the data runs out, GetAddress fails or the primary compare reports -1. The only false
        /// return is for a street index beyond streetData's length. Every other exit returns true,
        /// including one after a caught exception. ctyStaindex and inDataInfo are passed unchanged
        /// to AddressMatch and Matcher.
        /// </summary>
        public static bool LoadDataRecord(DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
            byte[] recType = new byte[1];
            byte[] compRetType = new byte[4];
            byte[] outRec = new byte[100];
            byte[] Delimter = new byte[2];
            // Carriage return and line feed, written after each debug line.
            Delimter[0] = 13; Delimter[1] = 10;
            DataLayout.DataLayout.ACCU_ADDR_REC addrRec = new DataLayout.DataLayout.ACCU_ADDR_REC();

            addrRec.Init();   // Keep this here
            addrRec.Clear();  // Keep this here

            short tmpRecPos = 0;
            ushort anAddonIndexPrim = 0;
            ushort anAddonIndexSec = 0;
            ushort srtIndex = 0;
            int StreetIndex = 0;
            int PrimaryIndex = 0;
            int PrimaryIndex1 = 0, n;
            byte[] cmpBytes = new byte[100];
            byte[] rectType = new byte[2];
            byte[] AndBytes = new byte[9];
            byte[] tmpReType = new byte[4];
            bool exitFlag = false;
            bool firstVer = true;

            // Resets per-call state: the primary compare result, the iteration counter (raised
            // once per entry compared below) and DPVM1, set to a space.
            PrimaryDataCompare.Clear();
            AddrMem.AddrMem.iteration = 0;
            CAccuParser.m_rAccuAddrRecord.DPVM1 = ' ';

            try
            {
                // In debug mode, writes the text "FIN# ", the six bytes of sndxInfo.finNum and CR
                // LF to the first debug writer. cmpBytes serves only as scratch here because the
                // loop clears it before each entry.
                if (AddrMem.AddrMem.m_Debug == 1)
                {
                    cmpBytes[10] = (byte)'F'; cmpBytes[11] = (byte)'I'; cmpBytes[12] = (byte)'N';
                    cmpBytes[13] = (byte)'#'; cmpBytes[14] = (byte)' ';
                    AddrMem.AddrMem.iAZDebugFw[0].Write(cmpBytes, 10, 5);

                    AddrMem.AddrMem.iAZDebugFw[0].Write(DataLayout.DataLayout.sndxInfo.finNum, 0, 6);
                    AddrMem.AddrMem.iAZDebugFw[0].Write(Delimter, 0, 2);
                }
                // If no first block can be loaded there is nothing to scan, and the method reports
                // true.
                if (ReadBlock() == false) return true;


                // nStartRec counts 8-byte entries, so a start record of 3 begins the scan at byte
                // 24.
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;
                // exitFlag is never set inside the loop, so the loop ends only through one of its
                // return statements.
                while (exitFlag == false)
                {
                    Array.Clear(cmpBytes, 0, cmpBytes.Length);
                    // Before any primary match, a count left by the previous header entry skips
                    // that many entries forward. Example: recPos 16 and a count of 3 move to 40 if
                    // 40 is inside compData; otherwise recPos is clamped to the last entry (length
                    // - 8). The count is then cleared.
                    if (PrimaryDataCompare.PrimaryMatch == 0)
                    {
                        if (anAddonIndexSec > 0)
                        {
                            if ((recPos + (anAddonIndexSec * 8)) < DataLayout.DataLayout.streetInfo.compData.Length)
                                recPos += (anAddonIndexSec * 8);
                            else
                                recPos = (int)DataLayout.DataLayout.streetInfo.compData.Length - 8;
                            anAddonIndexSec = 0;
                        }
                    }
                    // Each entry is 8 bytes. Bit 0 of its first byte marks a header entry, which
                    // carries a count in bytes 4-5 instead of a street reference.
                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, cmpBytes, 0, 8);
                    recPos += 8;
                    recType[0] = cmpBytes[0];
                    if (CytaLixCommon.BitIsOn(recType, 0))
                    {
                        anAddonIndexSec = BitConverter.ToUInt16(cmpBytes, 4);
                        // When the count is 1 or 2, secondaryData is 2 and the primary already
                        // matched, the next entry is skipped. The one after it, if it is not a
                        // header, supplies PrimaryIndex1 from byte 4, and the following entry
                        // becomes the current one. This path runs only when 16 + recPos lies
                        // inside compData.
                        if (anAddonIndexSec == 1 || anAddonIndexSec == 2)
                        {
                            if (DataLayout.DataLayout.AddressInfo.secondaryData == 2)
                            {
                                if (PrimaryDataCompare.PrimaryMatch == 1)
                                {
                                    if ((16 + recPos) < DataLayout.DataLayout.streetInfo.compData.Length)
                                    {
                                        recPos += 8;
                                        Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, cmpBytes, 0, 8);
                                        recPos += 8;
                                        recType[0] = cmpBytes[0];
                                        if(!CytaLixCommon.BitIsOn(recType, 0))
                                            PrimaryIndex1 = cmpBytes[4];
                                        Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, cmpBytes, 0, 8);
                                        recPos += 8;
                                        recType[0] = cmpBytes[0];
                                    }
                                    else if (recPos + 8 == DataLayout.DataLayout.streetInfo.compData.Length)
                                    {
                                        // Exactly one entry is left in this block: the next block
                                        // is loaded and the same two reads happen from its offset
                                        // 0, without the skip. If no block can be loaded, the scan
                                        // ends with true.
                                        if (ReadBlock() == false) return true;
                                        recPos = 0;
                                        Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, cmpBytes, 0, 8);
                                        recPos += 8;
                                        recType[0] = cmpBytes[0];
                                        if (!CytaLixCommon.BitIsOn(recType, 0))
                                            PrimaryIndex1 = cmpBytes[4];
                                        Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, cmpBytes, 0, 8);
                                        recPos += 8;
                                        recType[0] = cmpBytes[0];
                                    }
                                }                              
                            }
                        }
                        // Header counts up to 20 are also kept in PrimaryIndex.
                        if (anAddonIndexSec <= 20)
                            PrimaryIndex = anAddonIndexSec;


                        // Bit 1 is cleared in both recType and the entry's first byte, so
                        // GetAddress sees the entry without it.
                        if (CytaLixCommon.BitIsOn(recType, 1))
                        {
                            CytaLixCommon.BitTurnOff(recType, 1);
                            cmpBytes[0] = recType[0];
                        }

                        // For counts above 75, the next three bytes are peeked. If the second is
                        // zero, the first two give a count of 3-byte items, rounded up to whole
                        // 8-byte entries and skipped. Example: 10 items make 30 bytes, 30 / 8 = 3
                        // with remainder, so 4 entries (32 bytes) are skipped before the next
                        // entry is read. Counts of 1 or 2 give one entry. The skip happens only
                        // while it stays inside compData, and the count drops by 2 either way.
                        if (anAddonIndexSec > 75 && recPos < DataLayout.DataLayout.streetInfo.compData.Length)
                        {
                            Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, cmpBytes, 0, 3);
                            if (cmpBytes[1] == 0)
                            {
                                srtIndex = BitConverter.ToUInt16(cmpBytes, 0);
                                if ((srtIndex * 3) > 8)
                                {
                                    if ((srtIndex * 3) % 8 == 0)
                                        srtIndex = (ushort)((srtIndex * 3) / 8);
                                    else
                                        srtIndex = (ushort)((srtIndex * 3) / 8 + 1);
                                }
                                else
                                    srtIndex = 1;

                                if ((srtIndex * 8) + recPos < DataLayout.DataLayout.streetInfo.compData.Length)
                                {
                                    recPos += (srtIndex * 8);
                                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, cmpBytes, 0, 8);
                                    recPos += 8;
                                }
                            }
                            anAddonIndexSec -= 2;
                        }
                    }

                    // GetAddress decodes the entry, and UpdateAddrRec copies the result into
                    // addrRec. A decode failure ends the scan with true.
                    if (!GetAddress(cmpBytes, ref tmpRecPos)) return true;
                    UpdateAddrRec(ref addrRec);
                    // While the primary is matched, each decoded entry uses up one unit of the
                    // pending header count.
                    if (anAddonIndexSec > 0 && PrimaryDataCompare.PrimaryMatch == 1)
                        anAddonIndexSec--;

                    // Street index resolution: header entries reuse PrimaryIndex1. With bit 2 set,
                    // bytes 4-5 are a UInt16 index when bit 4 is off. When bit 4 is on, byte 4 is
                    // a 1-based slot in the stImData UInt16 table, and 0 is used when the slot is
                    // out of range. Without bit 2, byte 4 is the index. Example: byte 4 = 3 with
                    // nSTIMRec 5 reads the UInt16 at stImData offset 4.
                    if (CytaLixCommon.BitIsOn(recType, 0))
                    {
                        addrRec.rec_type[0] = (byte)'H';
                        StreetIndex = PrimaryIndex1;

                    }
                    else
                    {
                        if (CytaLixCommon.BitIsOn(recType, 2))
                        {
                            if (!CytaLixCommon.BitIsOn(recType, 4) && !CytaLixCommon.BitIsOn(recType, 0))
                                StreetIndex = BitConverter.ToUInt16(cmpBytes, 4);
                            else if (CytaLixCommon.BitIsOn(recType, 4))
                            {
                                StreetIndex = cmpBytes[4];
                                if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && StreetIndex > 0 && StreetIndex <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                {
                                    StreetIndex = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (StreetIndex - 1) * 2);
                                }
                                else
                                    StreetIndex = 0;
                            }

                        }
                        else
                            StreetIndex = cmpBytes[4];


                    }

                    // An index beyond the byte length of streetData ends the scan with false.
                    if (StreetIndex > DataLayout.DataLayout.streetInfo.streetData.Length)
                    {
                        return false;
                    }

                    // Byte 5 of the selected street record is the type code. GetRecordType turns
                    // it into tmpReType, whose first byte becomes rec_type, replacing the 'H' set
                    // just above for header entries.
                    compRetType[0] = DataLayout.DataLayout.streetInfo.streetData[StreetIndex * DataLayout.DataLayout.streetInfo.nStRecSize + 5];
                    Array.Clear(tmpReType, 0, tmpReType.Length);
                    GetRecordType(compRetType, ref tmpReType, ref addrRec);
                    addrRec.rec_type[0] = tmpReType[0];

                    
                    // iteration counts the entries handed to AddressMatch during this call.
                    AddrMem.AddrMem.iteration++;
                    // On a match, the entry is completed and sent to the matcher. Otherwise, a
                    // PrimaryMatch of -1 ends the scan or moves to a flagged block, and any other
                    // result just moves on to the next entry.
                    if (AddressMatch(ref addrRec, inDataInfo, cmpBytes))
                    {
                        // A match cancels any pending header skip count.
                        anAddonIndexSec = 0;
                        // Bytes 4-7 of the current preSndxID slot receive lastBlkOffset only while
                        // they are all zero, so later matches leave an offset already stored there
                        // unchanged.
                        if (preSndxID[preSndxNdx + 4] == 0 && preSndxID[preSndxNdx + 5] == 0 &&
                            preSndxID[preSndxNdx + 6] == 0 && preSndxID[preSndxNdx + 7] == 0)
                        {
                            Array.Copy(DataLayout.DataLayout.sndxInfo.lastBlkOffset, 0, preSndxID, (preSndxNdx + 4), 4);
                        }
                        // The street index is resolved again with the same rules as above, and
                        // header entries get rec_type 'H' back.
                        if (CytaLixCommon.BitIsOn(recType, 0))
                        {
                            addrRec.rec_type[0] = (byte)'H';
                            StreetIndex = PrimaryIndex1;
                        }
                        else
                        {
                            if (CytaLixCommon.BitIsOn(recType, 2))
                            {
                                if (!CytaLixCommon.BitIsOn(recType, 4) && !CytaLixCommon.BitIsOn(recType, 0))
                                    StreetIndex = BitConverter.ToUInt16(cmpBytes, 4);
                                else if (CytaLixCommon.BitIsOn(recType, 4))
                                {
                                    StreetIndex = cmpBytes[4];
                                    if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && StreetIndex > 0 && StreetIndex <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                    {
                                        StreetIndex = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (StreetIndex - 1) * 2);
                                    }
                                    else
                                        StreetIndex = 0;
                                }
                            }
                            else
                                StreetIndex = cmpBytes[4];
                        }

                        // BuildStreetRec fills the street fields from the chosen record.
                        // PrimaryIndex1 keeps that index for the next header entry and for the
                        // secondary adjustments below.
                        BuildStreetRec(StreetIndex, ref addrRec);
                        PrimaryIndex1 = StreetIndex;
                        // When the record has a secondary low value and the current entry is a
                        // header, the following entry is peeked without advancing recPos. Its
                        // street index is resolved with the same bit rules, reading from compData
                        // at recPos.
                        if (addrRec.sec_low[0] != ' ' && addrRec.sec_low[0] != 0)                            {
                            if (CytaLixCommon.BitIsOn(recType, 0) && recPos < DataLayout.DataLayout.streetInfo.compData.Length)
                            {
                                compRetType[0] = DataLayout.DataLayout.streetInfo.compData[recPos];
                                if (CytaLixCommon.BitIsOn(compRetType, 2))
                                {
                                    if (!CytaLixCommon.BitIsOn(compRetType, 4) && !CytaLixCommon.BitIsOn(compRetType, 0))
                                        StreetIndex = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.compData, recPos + 4);
                                    else if (CytaLixCommon.BitIsOn(compRetType, 4))
                                    {
                                        StreetIndex = DataLayout.DataLayout.streetInfo.compData[recPos + 4];
                                        if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && StreetIndex > 0 && StreetIndex <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                        {
                                            StreetIndex = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (StreetIndex - 1) * 2);
                                        }
                                        else
                                            StreetIndex = 0;
                                    }
                                }
                                else
                                    StreetIndex = DataLayout.DataLayout.streetInfo.compData[recPos + 4];


                                // A fixed special case: when the listed bytes of ppnam, inState,
                                // prim_low and sec_low all hold the given values, a peeked index
                                // of 0x47 is replaced by 0x40.
                                if (CytaLixCommon.BitIsOn(recType, 0))
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 0x42 && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 0x4f &&
                                       CAccuParser.m_rAccuAddrRecord.ppnam[2] == 0x59 && AccuCityStateParse.AccuCityStateParse.inState[1] == 0x4d
                                      && AccuCityStateParse.AccuCityStateParse.inState[2] == 0x41 && addrRec.prim_low[7] == 0x36
                                      && addrRec.prim_low[8] == 0x30 && addrRec.prim_low[9] == 0x37 && addrRec.sec_low[7] == 0x31)
                                    {
                                        if (StreetIndex == 0x47) StreetIndex = 0x40;

                                    }
                                }

                                // The peeked record's type code replaces rec_type only when the
                                // code is above 0x32 and the record is not already 'H'. The length
                                // check keeps the read inside streetData.
                                if (DataLayout.DataLayout.streetInfo.streetData.Length > StreetIndex * DataLayout.DataLayout.streetInfo.nStRecSize)
                                {
                                    compRetType[0] = DataLayout.DataLayout.streetInfo.streetData[StreetIndex * DataLayout.DataLayout.streetInfo.nStRecSize + 5];
                                    Array.Clear(tmpReType, 0, tmpReType.Length);

                                    if (compRetType[0] > 0x32)
                                    {
                                        GetRecordType(compRetType, ref tmpReType, ref addrRec);
                                        if (addrRec.rec_type[0] != (byte)'H')
                                            addrRec.rec_type[0] = tmpReType[0];
                                    }
                                }

                                // With no unit, the index is pulled next to PrimaryIndex1. Example
                                // with PrimaryIndex1 = 10: a peeked 7 becomes 11, a header entry's
                                // 14 becomes 11, and 11 becomes 10. That record's type code is
                                // then applied only when it is above 100.
                                if (addrRec.unit[0] == 0x20 || addrRec.unit[0] == 0)
                                {
                                    if (StreetIndex < PrimaryIndex1)
                                        StreetIndex = PrimaryIndex1 + 1;
                                    else if (CytaLixCommon.BitIsOn(recType, 0) && StreetIndex > (PrimaryIndex1 + 1))
                                        StreetIndex = PrimaryIndex1 + 1;
                                    else if ((PrimaryIndex1 + 1) == StreetIndex) StreetIndex = PrimaryIndex1;
                                    if (DataLayout.DataLayout.streetInfo.streetData.Length > StreetIndex * DataLayout.DataLayout.streetInfo.nStRecSize)
                                    {
                                        compRetType[0] = DataLayout.DataLayout.streetInfo.streetData[StreetIndex * DataLayout.DataLayout.streetInfo.nStRecSize + 5];
                                        Array.Clear(tmpReType, 0, tmpReType.Length);

                                        if (compRetType[0] > 100)
                                        {
                                            GetRecordType(compRetType, ref tmpReType, ref addrRec);
                                            if (addrRec.rec_type[0] != (byte)'H')
                                                addrRec.rec_type[0] = tmpReType[0];

                                        }
                                    }
                                }
                            }
                        }
                        rectType[0] = addrRec.rec_type[0];


                        // With bit 4, byte 5 is a 1-based firm entry number, with 0 treated as 1.
                        // firmData holds length-prefixed strings, so the loop steps length + 1
                        // bytes per entry. Example: byte 5 = 3 gives index 2, so two entries are
                        // skipped and the third's bytes replace sec_name. An index equal to
                        // nFirmRec passes the check, but the loop stops before reaching it and
                        // sec_name stays as is.
                        if (CytaLixCommon.BitIsOn(recType, 4))
                        {
                            StreetIndex = cmpBytes[5];
                            if (StreetIndex == 0) StreetIndex = 1;
                            if (StreetIndex > 0)
                            {
                                StreetIndex--;
                                if (StreetIndex <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    tmpRecPos = 0;
                                    for (n = 0; n < DataLayout.DataLayout.streetInfo.nFirmRec; n++)
                                    {
                                        if (n == StreetIndex)
                                        {
                                            Array.Clear(addrRec.sec_name, 0, addrRec.sec_name.Length);
                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, tmpRecPos + 1, addrRec.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[tmpRecPos]);
                                            break;
                                        }
                                        tmpRecPos += (short)(DataLayout.DataLayout.streetInfo.firmData[tmpRecPos] + 1);
                                    }
                                }
                            }
                        }

                        // Bit 5 sets lacs_status to 'L' and bit 6 sets base_alt_code to 'A';
                        // otherwise each is a space.
                        if (CytaLixCommon.BitIsOn(recType, 5))
                            addrRec.lacs_status[0] = (byte)'L';
                        else
                            addrRec.lacs_status[0] = (byte)' ';

                        if (CytaLixCommon.BitIsOn(recType, 6))
                            addrRec.base_alt_code[0] = (byte)'A';
                        else
                            addrRec.base_alt_code[0] = (byte)' ';

                        // Bytes 6-7 both holding a space mean the entry has no add-on range: low
                        // and high are set to 'N' and the range is flagged as not matching.
                        if (cmpBytes[6] == 0x20 && cmpBytes[7] == 0x20)
                        {
                            addrRec.addon_low[0] = (byte)'N';
                            addrRec.addon_high[0] = (byte)'N';
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }
                        else
                        {
                            // Otherwise bytes 6-7 pick a 20-byte slot in zp4data, moved by the
                            // fixed offset 1310680 when bit 7 is set. Example: slot 5 starts at
                            // 100, or at 1310780 with bit 7. addon_low and addon_ntl take the
                            // first 4 bytes and addon_high the next 4, and addon_range_match is 1
                            // only when low and high differ.
                            anAddonIndexPrim = BitConverter.ToUInt16(cmpBytes, 6);
                            StreetIndex = 0;
                            if (CytaLixCommon.BitIsOn(recType, 7))
                            {
                                StreetIndex = 1310680;
                            }
                            tmpRecPos += 2;
                            Array.Copy(AddrMem.AddrMem.zp4data, anAddonIndexPrim * 20 + StreetIndex, addrRec.addon_low, 0, 4);

                            Array.Copy(AddrMem.AddrMem.zp4data, anAddonIndexPrim * 20 + StreetIndex, addrRec.addon_ntl, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, anAddonIndexPrim * 20 + StreetIndex + 4, addrRec.addon_high, 0, 4);                            

                            if (CytaLixCommon.CompareBytes(addrRec.addon_low, 0, addrRec.addon_high, 0, 4) != 0)
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                            else
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }

                        // Records of type 'G' get "9999" as add-on low and ntl, while addon_high
                        // keeps the value read above.
                        if (addrRec.rec_type[0] == (byte)'G')
                        {
                            addrRec.addon_low[0] = (byte)'9'; addrRec.addon_low[1] = (byte)'9';
                            addrRec.addon_low[2] = (byte)'9'; addrRec.addon_low[3] = (byte)'9';
                            addrRec.addon_ntl[0] = (byte)'9'; addrRec.addon_ntl[1] = (byte)'9';
                            addrRec.addon_ntl[2] = (byte)'9'; addrRec.addon_ntl[3] = (byte)'9';
                        }
                        // The completed record goes to the matcher together with the shared
                        // recData, the city/state index and the input data.
                        Matcher.Matcher.Match
                            (ref AddrMem.AddrMem.recData, ref addrRec, ctyStaindex, inDataInfo);
                    }
                    else if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // When the primary compare reports -1, scanning continues only if ppnam
                        // begins with one of the three listed byte patterns. In that case, if
                        // nNextBlock is exactly 1, blocks are read until one is flagged
                        // primaryAlpha or primaryDash. Reading then restarts at that block's first
                        // entry with PrimaryMatch reset to 0. Every other case ends the scan with
                        // true.
                        if (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 0x52 && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 0x52 &&
                            CAccuParser.m_rAccuAddrRecord.ppnam[2] == 0x20 ||
                            CAccuParser.m_rAccuAddrRecord.ppnam[0] == 0x48 && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 0x43 &&
                            CAccuParser.m_rAccuAddrRecord.ppnam[2] == 0x20 ||
                            CAccuParser.m_rAccuAddrRecord.ppnam[0] == 0x50 && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 0x4f &&
                            CAccuParser.m_rAccuAddrRecord.ppnam[2] == 0x20 && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 0x42 &&
                            CAccuParser.m_rAccuAddrRecord.ppnam[4] == 0x4f && CAccuParser.m_rAccuAddrRecord.ppnam[5] == 0x58 &&
                            CAccuParser.m_rAccuAddrRecord.ppnam[6] == 0x20)
                        {
                            if (DataLayout.DataLayout.streetInfo.nNextBlock == 1)
                            {
                                // The loop stops at a flagged block or once nNextBlock reaches 0.
                                // When no flagged block is found, both flags are zero and the
                                // check below returns true.
                                while (DataLayout.DataLayout.streetInfo.nNextBlock > 0)
                                {
                                    ReadBlock();
                                    if (DataLayout.DataLayout.streetInfo.primaryAlpha == 1 || DataLayout.DataLayout.streetInfo.primaryDash == 1)
                                    {
                                        recPos = 0;
                                        PrimaryDataCompare.PrimaryMatch = 0;
                                        break;
                                    }
                                }
                                // In debug mode, the current record is dumped before returning.
                                if (AddrMem.AddrMem.m_Debug == 1) CytaLixCommon.DebugInfo(addrRec);
                                if (DataLayout.DataLayout.streetInfo.primaryDash == 0 
                                    && DataLayout.DataLayout.streetInfo.primaryAlpha == 0) return true;
                            }
                            else
                            {
                                if (AddrMem.AddrMem.m_Debug == 1) CytaLixCommon.DebugInfo(addrRec);
                                return true;
                            }
                        }
                        else
                        {
                            if (AddrMem.AddrMem.m_Debug == 1) CytaLixCommon.DebugInfo(addrRec);
                            return true;
                        }
                    }

                    // At the end of compData, the scan ends with true if no block follows.
                    // Otherwise the next block is loaded and reading resumes at its nStartRec
                    // entry, or at 0 when nStartRec is zero.
                    if (!(recPos < DataLayout.DataLayout.streetInfo.compData.Length))
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            if (AddrMem.AddrMem.m_Debug == 1) CytaLixCommon.DebugInfo(addrRec);
                            return true;
                        }
                        if (ReadBlock() == false) return true;
                        if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                        {
                            {
                                recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                            }
                        }
                        else
                        {
                            { recPos = 0; }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged at debug level with the parsed inputs and the stack trace,
                // and the method still returns true.
                log.Debug("LoadDataRecord() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadDataRecord() " + e.StackTrace + "\r\n");
                string x=e.ToString();
            }

            return true;
        }

        /// <summary>
        /// Reads the street header found comOffset bytes past the table stream's current position
        /// and fills streetInfo and sndxInfo. It then runs the record loader and leaves the stream
        /// at the position it had on entry. It returns false only when the header would start past
        /// the end of the stream; otherwise it returns true, also after a caught exception. outRec,
        /// inDataInfo and index go to the loader unchanged.
        /// </summary>
        public static bool GetStreetComData(byte[] outRec, DataLayout.DataLayout.AccuInputData inDataInfo, short index)
        {

            byte[] decRec = new byte[4];

            long tmpPos = 0;
            long savePos = 0;
            long dbPos = 0;
            short stMainIndex = 0;
            ushort PrimaryIndex = 0;
            ushort StreetIndex = 0;
            ushort kPos = 0;
            ushort recSize = 0;
            int matchRc;
            bool retCode = false;
            byte[] AndBytes = new byte[10];
            byte[] addMinBytes = new byte[1];

            try
            {
                // Rejects an offset that lands past the end of the stream before anything is read.
                // An offset landing exactly at the end is allowed.
                if (((long)DataLayout.DataLayout.sndxInfo.comOffset +
                    AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position) > AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Length)
                {
                    return false;
                }
                // savePos is the entry position to restore at the end. tmpPos marks the start of
                // the header, so the bytes the header used can be measured later.
                savePos = (long)AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.comOffset, SeekOrigin.Current);
                tmpPos = (long)AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;

                // First flag byte. With its bit 4 off, a block index follows: its entry count in 2
                // bytes when bit 3 is on or 1 byte otherwise, then 4 bytes per entry, which
                // LoadBlockIndex then processes.
                DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);



                DataLayout.DataLayout.streetInfo.Clear();

                if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4))
                {
                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 3))
                    {
                        decRec = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                        DataLayout.DataLayout.streetInfo.nstblkSize = BitConverter.ToUInt16(decRec, 0);
                    }
                    else
                    {
                        decRec = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
                        DataLayout.DataLayout.streetInfo.nstblkSize = decRec[0];
                    }


                    // Example: 6 index entries occupy 24 bytes.
                    DataLayout.DataLayout.streetInfo.streetBlock = new byte[DataLayout.DataLayout.streetInfo.nstblkSize * 4];
                    DataLayout.DataLayout.streetInfo.streetBlock
                        = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes((DataLayout.DataLayout.streetInfo.nstblkSize * 4));
                    LoadBlockIndex();
                }




                // A second flag byte replaces the first in bitInfo and governs the rest of the
                // header. With bit 4 off, a 2-byte block size follows and is reduced by 2 when
                // above 2 (130 becomes 128, 2 stays 2). With bit 4 on, the block size is 0.
                DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);

                if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4))
                {
                    decRec = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                    DataLayout.DataLayout.streetInfo.nBlockSize = BitConverter.ToUInt16(decRec, 0);
                    if (DataLayout.DataLayout.streetInfo.nBlockSize > 2) DataLayout.DataLayout.streetInfo.nBlockSize -= 2;
                }
                else
                    DataLayout.DataLayout.streetInfo.nBlockSize = 0;



                // Bit 0 selects a 2-byte street record count, otherwise 1 byte. The record size is
                // 11 with bit 2 or 14 without it, plus one byte for PuertoRico. The count is then
                // turned into a byte length: 4 records of 14 bytes give 56. kPos tallies header
                // bytes from this count onward.
                if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 0))
                {
                    decRec = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                    kPos += 2;
                    DataLayout.DataLayout.streetInfo.nStInfoSize = BitConverter.ToUInt16(decRec, 0);
                    Array.Clear(decRec, 0, decRec.Length);


                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 2))
                    {
                        if (CAccuParser.PuertoRico)
                            recSize = 12;
                        else
                            recSize = 11;
                    }
                    else
                    {
                        if (CAccuParser.PuertoRico)
                            recSize = 15;
                        else
                            recSize = 14;
                    }
                    DataLayout.DataLayout.streetInfo.nStRecSize = recSize;
                    DataLayout.DataLayout.streetInfo.nStInfoSize *= recSize;
                }
                else
                {


                    // The same steps as above, with a one-byte record count.
                    Array.Clear(decRec, 0, decRec.Length);
                    AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(decRec, 0, 1);
                    ++kPos;
                    DataLayout.DataLayout.streetInfo.nStInfoSize = decRec[0];

                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 2))
                    {
                        if (CAccuParser.PuertoRico)
                            recSize = 12;
                        else
                            recSize = 11;
                    }
                    else
                    {
                        if (CAccuParser.PuertoRico)
                            recSize = 15;
                        else
                            recSize = 14;
                    }
                    DataLayout.DataLayout.streetInfo.nStRecSize = recSize;
                    DataLayout.DataLayout.streetInfo.nStInfoSize *= recSize;
                }

                // The street-data state is reset before the uncompressed records are read.
                DataLayout.DataLayout.streetInfo.nContCongData = 0;
                DataLayout.DataLayout.streetInfo.SetStreetDataValue();

                // read the street record that is not compressed
                // ST record

                DataLayout.DataLayout.streetInfo.streetData
                    = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes((int)DataLayout.DataLayout.streetInfo.nStInfoSize);

                kPos += DataLayout.DataLayout.streetInfo.nStInfoSize;

                // Bit 7 means alternate data follows, with its length in 2 bytes when bit 0 is on
                // or 1 byte otherwise. The data is read only for a positive length; without bit 7
                // the length is set to 0.
                if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 7))
                {
                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 0))
                    {
                        Array.Clear(decRec, 0, decRec.Length);
                        decRec = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                        kPos += 2;
                        DataLayout.DataLayout.streetInfo.nAltSize = BitConverter.ToInt16(decRec, 0);
                    }
                    else
                    {
                        decRec[0] = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadByte();
                        kPos++;
                        DataLayout.DataLayout.streetInfo.nAltSize = decRec[0];
                    }


                    if (DataLayout.DataLayout.streetInfo.nAltSize > 0)
                    {
                        DataLayout.DataLayout.streetInfo.altrData = new byte[DataLayout.DataLayout.streetInfo.nAltSize];
                        DataLayout.DataLayout.streetInfo.altrData = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum]
                            .ReadBytes(DataLayout.DataLayout.streetInfo.nAltSize);
                        kPos += (ushort)DataLayout.DataLayout.streetInfo.nAltSize;
                    }
                }
                else
                    // no alt data
                    DataLayout.DataLayout.streetInfo.nAltSize = 0;


                // compresslength drops by every header byte consumed since tmpPos, flag bytes and
                // block index included. Example: a header from 1000 to 1075 removes 75. dataOffset
                // becomes the current position, where compressed entries begin. nBytesRead takes
                // kPos, which leaves out the flag bytes and the block index.
                DataLayout.DataLayout.sndxInfo.compresslength -= (uint)(AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position - (long)tmpPos);
                DataLayout.DataLayout.sndxInfo.dataOffset = (uint)AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                DataLayout.DataLayout.sndxInfo.nBytesRead = kPos;
                DataLayout.DataLayout.sndxInfo.nBlockSize = DataLayout.DataLayout.streetInfo.nBlockSize;


                // With no compressed bytes left, the entry position restarts at 0.
                if (DataLayout.DataLayout.sndxInfo.compresslength == 0) recPos = 0;


                // When the primary number description holds a non-numeric character, the loader
                // runs once with primarylkpType set to 1, then resets it. Military ZIP input uses
                // LoadAPOData; all other input uses LoadStreetDataRecord.
                if (FindNonNumeric(CAccuParser.m_rAccuAddrRecord.ppnumdesc))
                {
                    // we are in primary match try to. 
                    tmpPos = (long)AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;

                    //10-14-2011 APO
                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 1;
                    if (inDataInfo.custMilitaryZP == 0)
                    {
                        dbPos = (long)AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                        addMinBytes[0] = DataLayout.DataLayout.streetInfo.bitInfo[0];
                        retCode = LoadStreetDataRecord(outRec, inDataInfo, index);
                    }
                    else
                        retCode = LoadAPOData(inDataInfo, index);

                    //10-14-2011 APO END     
                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 0;
                    // Leaves the table stream at savePos, the position it had when this method
                    // began.
                    AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(0, SeekOrigin.Begin);
                    AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(savePos, SeekOrigin.Begin);
                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 2;
                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 0;
                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 3;
                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 0;

                }
                else
                {
                    // For all-numeric primaries, reading starts from the first record, and the
                    // loader is called again until it returns true.
                    recPos = 0;
                    curRec = 0;
                    while (!(retCode == true))
                    {
                        // this usally street level only. 
                        if (inDataInfo.custMilitaryZP == 0)
                        {
                            dbPos = (long)AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                            addMinBytes[0] = DataLayout.DataLayout.streetInfo.bitInfo[0];
                            retCode = LoadStreetDataRecord(outRec, inDataInfo, index);
                        }
                        else
                            retCode = LoadAPOData(inDataInfo, index);
                    }
                }

                // Both branches end with the stream back at its entry position, so the caller
                // keeps its place in the table.
                AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(0, SeekOrigin.Begin);
                AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(savePos, SeekOrigin.Begin);


            }
            catch (Exception e)
            {
                // Exceptions are logged at debug level with the inputs and stack trace, and the
                // method still returns true.
                log.Debug("GetStreetComData() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("GetStreetComData() " + e.StackTrace + "\r\n");
                string x = e.ToString();
            }



            return true;
        }

    }
}
