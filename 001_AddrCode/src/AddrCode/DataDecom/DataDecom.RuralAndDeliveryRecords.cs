/*
 * Walks the packed 8-byte records of the current street block and passes each record that matches
 * the input address to Matcher.Match. The three loaders, for rural route, general delivery and
 * Puerto Rico records, run the same steps and differ only in the name in their log lines.
 * ReadBlock must fill DataLayout.streetInfo before any record is read. The class-level recPos then
 * moves through streetInfo.compData, and for each record GetAddress, UpdateAddrRec and
 * AddressMatch run in that order, then BuildStreetRec fills street fields. State is shared through
 * PrimaryDataCompare, AddrMem and DataLayout, and every path, including a caught exception,
 * returns true.
 */
using System;
using System.IO;
using AddrCode.AddrMem;
using AddrCode.ACommon;
using AddrCode.DB;
using AddrCode.DataLayout;
using AddrCode.Compare;
using AddrCode.Matcher;
using AddrCode.Localize;
using AddrCode.Database;
using AddrCode.CAccuTools;
using AddrCode.Audit;
using log4net;

namespace AddrCode.DataDecom
{
    public static partial class DataDecom
    {


        #region DataDecom_RR
        /// <summary>
        /// Returns true on every path, whether the block chain ran out, GetAddress failed,
        /// PrimaryDataCompare.PrimaryMatch reached -1 or an exception was caught. A caller cannot
        /// tell from the result whether any record matched; matches are reported only through
        /// Matcher.Match.
        /// </summary>
        public static bool LoadRuralRouteDataRecord(DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
            // Holds a one-byte copy of the current record's flag byte (byte 0), so CytaLixCommon's
            // bit helpers can test and change it as an array.
            byte[] tempByte = new byte[1];
            byte[] tempBytes = new byte[4];
            // Only the first 8 bytes are used as the current record; the array is cleared each
            // pass so no bytes from the previous record remain.
            byte[] newSXOverhead = new byte[100];
            byte[] returnAddressCharByte = new byte[2];
            returnAddressCharByte[0] = 13;
            returnAddressCharByte[1] = 10;
            short offset = 0;
            ushort smDesigIndex = 0;
            // Number of records to skip when a flagged record fails to match the primary address;
            // it is set from bytes 4-5 of a record whose flag bit 0 is on.
            ushort SDNextIndex = 0;
            int SMoffSet = 0;
            int iFirmOffset = 0;
            // Remembers the offset passed to the previous BuildStreetRec call, so a later bit-0
            // record reuses the street data of the record matched before it.
            int CallBoxOffSet = 0;
            byte[] sxoh = new byte[100];
            byte[] NFSDNextIndex = new byte[2];
            byte[] smDesignator = new byte[9];


            bool done = false;
            // Starts true and is set false after the first scan past zero-led records; this method
            // never sets it back, so that scan runs at most once per call.
            bool needcitydata = true;

            // One address record is built here and reused for every matching record; this method
            // does not clear it between records, so fields it does not overwrite keep earlier
            // values.
            DataLayout.DataLayout.ACCU_ADDR_REC addrRec = new DataLayout.DataLayout.ACCU_ADDR_REC();
            addrRec.Init();
            addrRec.Clear();
            // Resets the match state, because PrimaryMatch decides below both whether records are
            // skipped and whether the walk stops.
            PrimaryDataCompare.Clear();
            AddrMem.AddrMem.iteration = 0;
            try
            {
                // With a dash in the input's primary address, ReadBlock(2) is tried first. If it
                // fails, the stream is repositioned, UpdataPrimaryAddr(0) runs and a plain
                // ReadBlock is tried.
                if (inDataInfo.custPrimaryAddrHasDash == 1)
                {
                    //rural
                    if (!(ReadBlock(2)))
                    {
                        // Both seeks use SeekOrigin.Begin, so the second one alone sets the final
                        // position: dataOffset bytes into the table stream chosen by
                        // sndxInfo.tblNum.
                        AddrMem.AddrMem.iAZCFs[(int)DataLayout.DataLayout.sndxInfo.tblNum].Seek(0, SeekOrigin.Begin);
                        AddrMem.AddrMem.iAZCFs[(int)DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.dataOffset, SeekOrigin.Begin);
                        UpdataPrimaryAddr(0);
                        if (!(ReadBlock())) return true;
                    }
                }
                else
                {
                    // nondash
                    if (!(ReadBlock())) return true;
                }
                // Records are 8 bytes, so nStartRec is a record index turned into a byte position;
                // for example nStartRec 3 gives recPos 24.
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;
                // done is never set in this method, so the loop ends only through one of the
                // return statements or an exception.
                while (!(done))
                {
                    Array.Clear(newSXOverhead, 0, newSXOverhead.Length);
                    // The skip applies only after a primary-address mismatch. For example
                    // SDNextIndex 23 moves recPos forward 184 bytes before the next read; it is
                    // cleared so it is used once.
                    if (PrimaryDataCompare.PrimaryMatch == 0 && SDNextIndex > 0)
                    {
                        recPos = recPos + SDNextIndex * 8;
                        SDNextIndex = 0;
                    }
                    // Reads the next 8-byte record at recPos and moves recPos past it;
                    // streetInfo.compData must have 8 bytes left here, or Array.Copy throws and
                    // the catch ends the call.
                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, newSXOverhead, 0, 8);
                    recPos = recPos + 8;
                    tempByte[0] = newSXOverhead[0];
                    if (CytaLixCommon.BitIsOn(tempByte, 0))
                    {
                        // Bytes 4-5 are read as an unsigned 16-bit value in the machine's byte
                        // order. Values over 20 are lowered by 2, for example 25 becomes 23, and
                        // values up to 20 turn into 0, which means no skip.
                        SDNextIndex = BitConverter.ToUInt16(newSXOverhead, 4);
                        if (SDNextIndex > 20)
                            SDNextIndex = (ushort)(SDNextIndex - 2);
                        else
                            SDNextIndex = 0;

                        // Bit 1 is turned off in both tempByte and the record's byte 0, so later
                        // tests and GetAddress see the record without it.
                        if (CytaLixCommon.BitIsOn(tempByte, 1))
                        {
                            CytaLixCommon.BitTurnOff(tempByte, 1);
                            newSXOverhead[0] = tempByte[0];
                        }
                    }
                    // A record whose first two bytes are both zero is passed over, together with
                    // any zero-led records after it, until one with a nonzero byte 0 or 1 is
                    // found; that record's flags replace tempByte.
                    if (newSXOverhead[0] == 0 && newSXOverhead[1] == 0)
                    {
                        // This scan does not check recPos against the block length; if the block
                        // ends first, Array.Copy throws and the catch ends the call.
                        while (needcitydata)
                        {
                            Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, newSXOverhead, 0, 8);
                            recPos = recPos + 8;
                            if (newSXOverhead[0] != 0 || newSXOverhead[1] != 0)
                            {
                                tempByte[0] = newSXOverhead[0];
                                needcitydata = false;
                            }

                        }
                    }
                    // GetAddress decodes the record and shares the offset variable by reference;
                    // offset is also reset and advanced by the firm lookup and the range step
                    // below, so its value carries between records.
                    if (!(GetAddress(newSXOverhead, ref offset)))
                        return true;
                    UpdateAddrRec(ref addrRec);
                    // AddressMatch compares the decoded record with the input. On a mismatch the
                    // code skips to the block-end check unless PrimaryMatch is -1, which ends the
                    // walk.
                    if (AddressMatch(ref addrRec, inDataInfo, newSXOverhead))
                    {
                        // With bit 0 on, the record is typed 'H' and reuses the street offset of
                        // the previous matched record instead of reading its own.
                        if (CytaLixCommon.BitIsOn(tempByte, 0))
                        {
                            addrRec.rec_type[0] = (byte)'H'; //cityfidu
                            SMoffSet = CallBoxOffSet;
                            
                        }
                        else
                        {

                            // Bit 2 without bit 4 reads a 16-bit street offset from bytes 4-5. Bit
                            // 2 with bit 4 treats byte 4 as an index into a table. Without bit 2,
                            // byte 4 itself is the offset.
                            if (CytaLixCommon.BitIsOn(tempByte, 2))
                            {
                                if (!(CytaLixCommon.BitIsOn(tempByte, 4)) && !(CytaLixCommon.BitIsOn(tempByte, 0)))
                                {
                                    SMoffSet = BitConverter.ToUInt16(newSXOverhead, 4);
                                }
                                else if (CytaLixCommon.BitIsOn(tempByte, 4))
                                {
                                    // Byte 4 is a 1-based index into the 16-bit entries of
                                    // streetInfo.stImData; for example index 3 reads bytes 4 and 5
                                    // of that table. Index 0 or an index above nSTIMRec gives
                                    // offset 0.
                                    SMoffSet = newSXOverhead[4];
                                    if ((DataLayout.DataLayout.streetInfo.nSTIMRec > 0) && (SMoffSet > 0) && (SMoffSet <= DataLayout.DataLayout.streetInfo.nSTIMRec))
                                    {
                                        SMoffSet = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (SMoffSet - 1) * 2);
                                    }
                                    else SMoffSet = 0;
                                }
                            }
                            else
                                SMoffSet = newSXOverhead[4];
                        }

                        // The chosen offset, which is 0 when the stImData index was out of range,
                        // selects the street data copied into addrRec.
                        BuildStreetRec(SMoffSet, ref addrRec);
                        CallBoxOffSet = SMoffSet;
                        if (CytaLixCommon.BitIsOn(tempByte, 4))
                        {
                            // Byte 5 is a 1-based index into streetInfo.firmData, with 0 treated
                            // as 1; after the decrement it is 0-based.
                            SMoffSet = newSXOverhead[5];
                            if (SMoffSet == 0)
                                SMoffSet = 1;
                            if (SMoffSet > 0)
                            {
                                SMoffSet--;
                                // An index equal to nFirmRec passes this check, but the walk below
                                // ends before reaching it, so sec_name then keeps its earlier
                                // contents.
                                if (SMoffSet <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    offset = 0;
                                    iFirmOffset = 0;

                                    // firmData is a run of entries, each a length byte followed by
                                    // that many bytes. For example, with entry lengths 3 and 5,
                                    // index 1 is found at offset 4 and its 5 bytes are copied from
                                    // position 5.
                                    while (iFirmOffset < DataLayout.DataLayout.streetInfo.nFirmRec)
                                    {
                                        if (iFirmOffset == SMoffSet)
                                        {
                                            Array.Clear(addrRec.sec_name, 0, addrRec.sec_name.Length);
                                            // sec_name is cleared first so a shorter entry leaves
                                            // no bytes of an earlier name; the entry's length must
                                            // fit in sec_name or Array.Copy throws.
                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, offset + 1,
                                                            addrRec.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[offset]);
                                            break;
                                        }
                                        offset += (short)(DataLayout.DataLayout.streetInfo.firmData[offset] + 1);
                                        ++iFirmOffset;
                                    }
                                }
                            }
                        }

                        // Bits 5 and 6 map to single-character status codes; each is written on
                        // every match, so no earlier value remains.
                        if (CytaLixCommon.BitIsOn(tempByte, 5))
                            addrRec.lacs_status[0] = (byte)'L';
                        else
                            addrRec.lacs_status[0] = (byte)' ';

                        if (CytaLixCommon.BitIsOn(tempByte, 6))
                            addrRec.base_alt_code[0] = (byte)'A';
                        else
                            addrRec.base_alt_code[0] = (byte)' ';


                        // Two space bytes (value 32) in bytes 6-7 mean the record has no add-on
                        // range. Only the first byte of addon_low and addon_high is set to 'N'.
                        if (newSXOverhead[6] == 32 && newSXOverhead[7] == 32)
                        {
                            // No range present therefore 'N' is plugged into the low and high.
                            addrRec.addon_low[0] = (byte)'N';
                            addrRec.addon_high[0] = (byte)'N';
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }
                        else
                        {
                            // Otherwise bytes 6-7 index 20-byte entries in AddrMem.zp4data, and
                            // bit 7 adds a fixed byte offset. For example index 2 without bit 7
                            // reads low from bytes 40-43 and high from bytes 44-47.
                            smDesigIndex = BitConverter.ToUInt16(newSXOverhead, 6);
                            SMoffSet = 0;
                            if (CytaLixCommon.BitIsOn(tempByte, 7))
                                SMoffSet = 1310680;
                            // Moves the shared offset forward by two before it is passed to
                            // GetAddress again on the next record.
                            offset += 2;
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet, addrRec.addon_low, 0, 4);
                            // addon_ntl is filled with the same four bytes as addon_low.
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet, addrRec.addon_ntl, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet + 4, addrRec.addon_high, 0, 4);

                            // addon_range_match is 1 only when low and high differ; a single-value
                            // range such as low equal to high leaves it 0.
                            if (CytaLixCommon.CompareBytes(addrRec.addon_low, 0, addrRec.addon_high, 0, 4) != 0)
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                            else
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }

                        // For 'G' records, addon_low and addon_ntl are forced to "9999" after the
                        // range step, so any range just copied in is replaced; addon_high is not
                        // changed.
                        if (addrRec.rec_type[0] == 'G')
                        {
                            // Ignore the add on ranges as they are meaningless in a G type rec
                            addrRec.addon_low[0] = (byte)'9';
                            addrRec.addon_low[1] = (byte)'9';
                            addrRec.addon_low[2] = (byte)'9';
                            addrRec.addon_low[3] = (byte)'9';
                            addrRec.addon_ntl[0] = (byte)'9';
                            addrRec.addon_ntl[1] = (byte)'9';
                            addrRec.addon_ntl[2] = (byte)'9';
                            addrRec.addon_ntl[3] = (byte)'9';
                        }
                        // Each matching record goes to the matcher together with the shared
                        // AddrMem.recData, so one call can report several matches.
                        Matcher.Matcher.Match(ref AddrMem.AddrMem.recData, ref addrRec, ctyStaindex, inDataInfo);
                    }
                    else if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // PrimaryMatch -1 ends the walk at once, leaving the rest of this block
                        // and any later blocks unread.
                        return true;
                    }

                    // At the end of the block, a zero nNextBlock means there are no more blocks.
                    // Otherwise ReadBlock loads the next block and recPos restarts at that block's
                    // nStartRec.
                    if (recPos >= DataLayout.DataLayout.streetInfo.compData.Length)
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            return true;
                        }
                        // A failed read of the next block ends the call just like the end of the
                        // chain does.
                        if (!(ReadBlock()))
                            return true;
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
            catch (Exception err)
            {
                // Failures are only logged at debug level with the current inputs and the stack
                // trace; the method still returns true, so callers treat an exception like a
                // normal end.
                log.Debug("LoadRuralRouteDataRecord() " + err.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadRuralRouteDataRecord() " + err.StackTrace + "\r\n");
                string errorMsg = err.ToString();
            }

            // Reached only after an exception, since the loop exits in every other case through a
            // return inside it.
            return true;
        }
        #endregion

        #region DataDecom_GEN
        /// <summary>
        /// Follows the same record walk as the rural route loader and also returns true on every
        /// path; only its log lines carry a different name.
        /// </summary>
        public static bool LoadGeneralDeliveryDataRecord(DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
            byte[] tempByte = new byte[1];
            byte[] tempBytes = new byte[4];
            byte[] newSXOverhead = new byte[100];
            byte[] returnAddressCharByte = new byte[2];
            returnAddressCharByte[0] = 13;
            returnAddressCharByte[1] = 10;
            short offset = 0;
            ushort smDesigIndex = 0;
            ushort SDNextIndex = 0;
            int SMoffSet = 0;
            int iFirmOffset = 0;
            int CallBoxOffSet = 0;
            byte[] sxoh = new byte[100];
            byte[] NFSDNextIndex = new byte[2];
            byte[] smDesignator = new byte[9];


            bool done = false;
            bool needcitydata = true;

            DataLayout.DataLayout.ACCU_ADDR_REC addrRec = new DataLayout.DataLayout.ACCU_ADDR_REC();
            addrRec.Init();
            addrRec.Clear();
            PrimaryDataCompare.Clear();
            AddrMem.AddrMem.iteration = 0;
            try
            {
                // With a dash in the primary address, ReadBlock(2) is tried first. On failure the
                // table stream is repositioned to sndxInfo.dataOffset, UpdataPrimaryAddr(0) runs
                // and a plain ReadBlock follows.
                if (inDataInfo.custPrimaryAddrHasDash == 1)
                {
                    if (!(ReadBlock(2)))
                    {
                        AddrMem.AddrMem.iAZCFs[(int)DataLayout.DataLayout.sndxInfo.tblNum].Seek(0, SeekOrigin.Begin);
                        AddrMem.AddrMem.iAZCFs[(int)DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.dataOffset, SeekOrigin.Begin);
                        UpdataPrimaryAddr(0);
                        if (!(ReadBlock())) return true;
                    }
                }
                else
                {
                    // nondash
                    if (!(ReadBlock())) return true;
                }
                // The byte position is nStartRec records of 8 bytes each; for example nStartRec 5
                // gives recPos 40.
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;
                while (!(done))
                {
                    Array.Clear(newSXOverhead, 0, newSXOverhead.Length);
                    // After a primary mismatch, the pending skip from the last bit-0 record moves
                    // recPos forward that many 8-byte records, once.
                    if (PrimaryDataCompare.PrimaryMatch == 0 && SDNextIndex > 0)
                    {
                        recPos = recPos + SDNextIndex * 8;
                        SDNextIndex = 0;
                    }
                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, newSXOverhead, 0, 8);
                    recPos = recPos + 8;
                    tempByte[0] = newSXOverhead[0];
                    // With flag bit 0 on, bytes 4-5 give the skip count: above 20 it is lowered by
                    // 2, otherwise it becomes 0, and bit 1 is turned off in the flags.
                    if (CytaLixCommon.BitIsOn(tempByte, 0))
                    {
                        SDNextIndex = BitConverter.ToUInt16(newSXOverhead, 4);
                        if (SDNextIndex > 20)
                            SDNextIndex = (ushort)(SDNextIndex - 2);
                        else
                            SDNextIndex = 0;

                        if (CytaLixCommon.BitIsOn(tempByte, 1))
                        {
                            CytaLixCommon.BitTurnOff(tempByte, 1);
                            newSXOverhead[0] = tempByte[0];
                        }
                    }
                    // Zero-led records are passed over at most once per call, and the scan has no
                    // bounds check; running off the block throws into the catch below.
                    if (newSXOverhead[0] == 0 && newSXOverhead[1] == 0)
                    {
                        while (needcitydata)
                        {
                            Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, newSXOverhead, 0, 8);
                            recPos = recPos + 8;
                            if (newSXOverhead[0] != 0 || newSXOverhead[1] != 0)
                            {
                                tempByte[0] = newSXOverhead[0];
                                needcitydata = false;
                            }

                        }
                    }
                    // offset is shared by reference with GetAddress and is also changed by the
                    // firm lookup and the range step, so it carries from one record to the next.
                    if (!(GetAddress(newSXOverhead, ref offset)))
                        return true;
                    UpdateAddrRec(ref addrRec);
                    if (AddressMatch(ref addrRec, inDataInfo, newSXOverhead))
                    {
                        // Bit 0 types the record 'H' and reuses CallBoxOffSet, the offset used for
                        // the last matched record.
                        if (CytaLixCommon.BitIsOn(tempByte, 0))
                        {
                            addrRec.rec_type[0] = (byte)'H'; //cityfidu
                            SMoffSet = CallBoxOffSet;

                        }
                        else
                        {

                            // The street offset comes from bytes 4-5, from a 1-based stImData
                            // index in byte 4, or from byte 4 directly, depending on bits 2 and 4.
                            if (CytaLixCommon.BitIsOn(tempByte, 2))
                            {
                                if (!(CytaLixCommon.BitIsOn(tempByte, 4)) && !(CytaLixCommon.BitIsOn(tempByte, 0)))
                                {
                                    SMoffSet = BitConverter.ToUInt16(newSXOverhead, 4);
                                }
                                else if (CytaLixCommon.BitIsOn(tempByte, 4))
                                {
                                    SMoffSet = newSXOverhead[4];
                                    // An index of 0 or above nSTIMRec gives offset 0; for example
                                    // index 1 reads the first two bytes of stImData.
                                    if ((DataLayout.DataLayout.streetInfo.nSTIMRec > 0) && (SMoffSet > 0) && (SMoffSet <= DataLayout.DataLayout.streetInfo.nSTIMRec))
                                    {
                                        SMoffSet = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (SMoffSet - 1) * 2);
                                    }
                                    else SMoffSet = 0;
                                }
                            }
                            else
                                SMoffSet = newSXOverhead[4];
                        }

                        BuildStreetRec(SMoffSet, ref addrRec);
                        CallBoxOffSet = SMoffSet;
                        // Bit 4 adds a firm name taken from the length-prefixed entries in
                        // firmData, using the 1-based index in byte 5, where 0 counts as 1.
                        if (CytaLixCommon.BitIsOn(tempByte, 4))
                        {
                            SMoffSet = newSXOverhead[5];
                            if (SMoffSet == 0)
                                SMoffSet = 1;
                            if (SMoffSet > 0)
                            {
                                SMoffSet--;
                                if (SMoffSet <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    offset = 0;
                                    iFirmOffset = 0;

                                    // Each step moves offset past one entry by adding its length
                                    // byte plus one, until the wanted 0-based index is reached.
                                    while (iFirmOffset < DataLayout.DataLayout.streetInfo.nFirmRec)
                                    {
                                        if (iFirmOffset == SMoffSet)
                                        {
                                            Array.Clear(addrRec.sec_name, 0, addrRec.sec_name.Length);
                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, offset + 1,
                                                            addrRec.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[offset]);
                                            break;
                                        }
                                        // Because offset is short, the running position over
                                        // firmData must stay within its range.
                                        offset += (short)(DataLayout.DataLayout.streetInfo.firmData[offset] + 1);
                                        ++iFirmOffset;
                                    }
                                }
                            }
                        }

                        if (CytaLixCommon.BitIsOn(tempByte, 5))
                            addrRec.lacs_status[0] = (byte)'L';
                        else
                            addrRec.lacs_status[0] = (byte)' ';

                        if (CytaLixCommon.BitIsOn(tempByte, 6))
                            addrRec.base_alt_code[0] = (byte)'A';
                        else
                            addrRec.base_alt_code[0] = (byte)' ';


                        // Bytes 6-7 both holding a space mean no add-on range, so only 'N' markers
                        // are written and addon_range_match is 0.
                        if (newSXOverhead[6] == 32 && newSXOverhead[7] == 32)
                        {
                            // No range present therefore 'N' is plugged into the low and high.
                            addrRec.addon_low[0] = (byte)'N';
                            addrRec.addon_high[0] = (byte)'N';
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }
                        else
                        {
                            // Otherwise bytes 6-7 index 20-byte zp4data entries, and bit 7 adds
                            // the fixed offset. Low and ntl come from the entry's first four bytes
                            // and high from the next four.
                            smDesigIndex = BitConverter.ToUInt16(newSXOverhead, 6);
                            SMoffSet = 0;
                            if (CytaLixCommon.BitIsOn(tempByte, 7))
                                SMoffSet = 1310680;
                            offset += 2;
                            // For example index 10 without bit 7 copies low from zp4data bytes
                            // 200-203 and high from bytes 204-207.
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet, addrRec.addon_low, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet, addrRec.addon_ntl, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet + 4, addrRec.addon_high, 0, 4);

                            if (CytaLixCommon.CompareBytes(addrRec.addon_low, 0, addrRec.addon_high, 0, 4) != 0)
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                            else
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }

                        // 'G' records get "9999" in addon_low and addon_ntl whatever range was
                        // copied in; addon_high keeps its value.
                        if (addrRec.rec_type[0] == 'G')
                        {
                            // Ignore the add on ranges as they are meaningless in a G type rec
                            addrRec.addon_low[0] = (byte)'9';
                            addrRec.addon_low[1] = (byte)'9';
                            addrRec.addon_low[2] = (byte)'9';
                            addrRec.addon_low[3] = (byte)'9';
                            addrRec.addon_ntl[0] = (byte)'9';
                            addrRec.addon_ntl[1] = (byte)'9';
                            addrRec.addon_ntl[2] = (byte)'9';
                            addrRec.addon_ntl[3] = (byte)'9';
                        }
                        // Each match is reported through Matcher.Match with the shared recData, so
                        // the walk can report more than one record.
                        Matcher.Matcher.Match(ref AddrMem.AddrMem.recData, ref addrRec, ctyStaindex, inDataInfo);
                    }
                    else if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // PrimaryMatch -1 stops the walk at once without reading further blocks.
                        return true;
                    }

                    // When recPos passes the end of compData, the walk either ends because
                    // nNextBlock is 0 or loads the next block and restarts at its nStartRec.
                    if (recPos >= DataLayout.DataLayout.streetInfo.compData.Length)
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            return true;
                        }
                        if (!(ReadBlock()))
                            return true;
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
            catch (Exception err)
            {
                // An exception is logged with the inputs and the stack trace and then swallowed,
                // so the caller still gets true.
                log.Debug("LoadGeneralDeliveryDataRecord() " + err.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadGeneralDeliveryDataRecord() " + err.StackTrace + "\r\n");
                string errorMsg = err.ToString();
            }

            // Reached only after a caught exception, since every other exit is a return inside the
            // loop.
            return true;
        }
        #endregion

        #region DataDecom_PR
        /// <summary>
        /// Runs the same record walk as the other two loaders and also returns true on every path;
        /// only the name in its log lines differs.
        /// </summary>
        public static bool LoadPuertoRicoDataRecord(DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
            byte[] tempByte = new byte[1];
            byte[] tempBytes = new byte[4];
            byte[] newSXOverhead = new byte[100];
            byte[] returnAddressCharByte = new byte[2];
            returnAddressCharByte[0] = 13;
            returnAddressCharByte[1] = 10;
            short offset = 0;
            ushort smDesigIndex = 0;
            ushort SDNextIndex = 0;
            int SMoffSet = 0;
            int iFirmOffset = 0;
            int CallBoxOffSet = 0;
            byte[] sxoh = new byte[100];
            byte[] NFSDNextIndex = new byte[2];
            byte[] smDesignator = new byte[9];


            bool done = false;
            bool needcitydata = true;

            DataLayout.DataLayout.ACCU_ADDR_REC addrRec = new DataLayout.DataLayout.ACCU_ADDR_REC();
            addrRec.Init();
            addrRec.Clear();
            PrimaryDataCompare.Clear();
            AddrMem.AddrMem.iteration = 0;
            try
            {
                // With a dash, ReadBlock(2) is tried first and, on failure, the table stream is
                // repositioned and UpdataPrimaryAddr(0) runs before a plain ReadBlock; without a
                // dash a plain ReadBlock is done.
                if (inDataInfo.custPrimaryAddrHasDash == 1)
                {
                    if (!(ReadBlock(2)))
                    {
                        AddrMem.AddrMem.iAZCFs[(int)DataLayout.DataLayout.sndxInfo.tblNum].Seek(0, SeekOrigin.Begin);
                        AddrMem.AddrMem.iAZCFs[(int)DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.dataOffset, SeekOrigin.Begin);
                        UpdataPrimaryAddr(0);
                        if (!(ReadBlock())) return true;
                    }
                }
                else
                {
                    // nondash
                    if (!(ReadBlock())) return true;
                }
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;
                while (!(done))
                {
                    Array.Clear(newSXOverhead, 0, newSXOverhead.Length);
                    // A skip set by a bit-0 record is used only after PrimaryMatch comes back 0,
                    // and then it is cleared.
                    if (PrimaryDataCompare.PrimaryMatch == 0 && SDNextIndex > 0)
                    {
                        recPos = recPos + SDNextIndex * 8;
                        SDNextIndex = 0;
                    }
                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, newSXOverhead, 0, 8);
                    recPos = recPos + 8;
                    tempByte[0] = newSXOverhead[0];
                    // Bit 0 marks a record that carries a skip count in bytes 4-5; counts up to 20
                    // mean no skip, larger ones are lowered by 2.
                    if (CytaLixCommon.BitIsOn(tempByte, 0))
                    {
                        SDNextIndex = BitConverter.ToUInt16(newSXOverhead, 4);
                        if (SDNextIndex > 20)
                            SDNextIndex = (ushort)(SDNextIndex - 2);
                        else
                            SDNextIndex = 0;

                        if (CytaLixCommon.BitIsOn(tempByte, 1))
                        {
                            CytaLixCommon.BitTurnOff(tempByte, 1);
                            newSXOverhead[0] = tempByte[0];
                        }
                    }
                    // The first zero-led record starts a forward scan to the next record with a
                    // nonzero byte 0 or 1; this happens at most once per call.
                    if (newSXOverhead[0] == 0 && newSXOverhead[1] == 0)
                    {
                        while (needcitydata)
                        {
                            Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, newSXOverhead, 0, 8);
                            recPos = recPos + 8;
                            if (newSXOverhead[0] != 0 || newSXOverhead[1] != 0)
                            {
                                tempByte[0] = newSXOverhead[0];
                                needcitydata = false;
                            }

                        }
                    }
                    // A failed decode ends the call with true; offset stays shared with the firm
                    // lookup and range steps.
                    if (!(GetAddress(newSXOverhead, ref offset)))
                        return true;
                    UpdateAddrRec(ref addrRec);
                    if (AddressMatch(ref addrRec, inDataInfo, newSXOverhead))
                    {
                        // Bit-0 records become type 'H' and reuse the previous match's street
                        // offset instead of their own bytes.
                        if (CytaLixCommon.BitIsOn(tempByte, 0))
                        {
                            addrRec.rec_type[0] = (byte)'H'; //cityfidu
                            SMoffSet = CallBoxOffSet;

                        }
                        else
                        {

                            if (CytaLixCommon.BitIsOn(tempByte, 2))
                            {
                                if (!(CytaLixCommon.BitIsOn(tempByte, 4)) && !(CytaLixCommon.BitIsOn(tempByte, 0)))
                                {
                                    SMoffSet = BitConverter.ToUInt16(newSXOverhead, 4);
                                }
                                else if (CytaLixCommon.BitIsOn(tempByte, 4))
                                {
                                    // Byte 4 is a 1-based stImData index; values outside
                                    // 1..nSTIMRec fall back to offset 0.
                                    SMoffSet = newSXOverhead[4];
                                    if ((DataLayout.DataLayout.streetInfo.nSTIMRec > 0) && (SMoffSet > 0) && (SMoffSet <= DataLayout.DataLayout.streetInfo.nSTIMRec))
                                    {
                                        SMoffSet = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (SMoffSet - 1) * 2);
                                    }
                                    else SMoffSet = 0;
                                }
                            }
                            else
                                SMoffSet = newSXOverhead[4];
                        }

                        BuildStreetRec(SMoffSet, ref addrRec);
                        CallBoxOffSet = SMoffSet;
                        // Bit 4 copies a firm name from firmData: byte 5 is the 1-based entry
                        // number, 0 counts as 1, and each entry is a length byte followed by its
                        // text.
                        if (CytaLixCommon.BitIsOn(tempByte, 4))
                        {
                            SMoffSet = newSXOverhead[5];
                            if (SMoffSet == 0)
                                SMoffSet = 1;
                            if (SMoffSet > 0)
                            {
                                SMoffSet--;
                                if (SMoffSet <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    offset = 0;
                                    iFirmOffset = 0;

                                    while (iFirmOffset < DataLayout.DataLayout.streetInfo.nFirmRec)
                                    {
                                        if (iFirmOffset == SMoffSet)
                                        {
                                            Array.Clear(addrRec.sec_name, 0, addrRec.sec_name.Length);
                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, offset + 1,
                                                            addrRec.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[offset]);
                                            break;
                                        }
                                        // Skips the current entry: for example a length byte of 4
                                        // moves offset forward by 5.
                                        offset += (short)(DataLayout.DataLayout.streetInfo.firmData[offset] + 1);
                                        ++iFirmOffset;
                                    }
                                }
                            }
                        }

                        if (CytaLixCommon.BitIsOn(tempByte, 5))
                            addrRec.lacs_status[0] = (byte)'L';
                        else
                            addrRec.lacs_status[0] = (byte)' ';

                        if (CytaLixCommon.BitIsOn(tempByte, 6))
                            addrRec.base_alt_code[0] = (byte)'A';
                        else
                            addrRec.base_alt_code[0] = (byte)' ';


                        // Two space bytes in bytes 6-7 mean no add-on range, so 'N' markers are
                        // written and addon_range_match is 0.
                        if (newSXOverhead[6] == 32 && newSXOverhead[7] == 32)
                        {
                            // No range present therefore 'N' is plugged into the low and high.
                            addrRec.addon_low[0] = (byte)'N';
                            addrRec.addon_high[0] = (byte)'N';
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }
                        else
                        {
                            smDesigIndex = BitConverter.ToUInt16(newSXOverhead, 6);
                            SMoffSet = 0;
                            // Bit 7 adds a fixed offset to the zp4data position; without it, entry
                            // n starts at byte n times 20.
                            if (CytaLixCommon.BitIsOn(tempByte, 7))
                                SMoffSet = 1310680;
                            offset += 2;
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet, addrRec.addon_low, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet, addrRec.addon_ntl, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, smDesigIndex * 20 + SMoffSet + 4, addrRec.addon_high, 0, 4);

                            if (CytaLixCommon.CompareBytes(addrRec.addon_low, 0, addrRec.addon_high, 0, 4) != 0)
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                            else
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }

                        // For 'G' records the copied low and ntl values are replaced with "9999".
                        if (addrRec.rec_type[0] == 'G')
                        {
                            // Ignore the add on ranges as they are meaningless in a G type rec
                            addrRec.addon_low[0] = (byte)'9';
                            addrRec.addon_low[1] = (byte)'9';
                            addrRec.addon_low[2] = (byte)'9';
                            addrRec.addon_low[3] = (byte)'9';
                            addrRec.addon_ntl[0] = (byte)'9';
                            addrRec.addon_ntl[1] = (byte)'9';
                            addrRec.addon_ntl[2] = (byte)'9';
                            addrRec.addon_ntl[3] = (byte)'9';
                        }
                        // The completed record is passed to the matcher; because addrRec is
                        // reused, the next record starts from these field values.
                        Matcher.Matcher.Match(ref AddrMem.AddrMem.recData, ref addrRec, ctyStaindex, inDataInfo);
                    }
                    else if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // PrimaryMatch -1 ends the walk and leaves later records unread.
                        return true;
                    }

                    // At the block end, the walk stops when nNextBlock is 0 or when ReadBlock
                    // fails; otherwise recPos restarts at the new block's nStartRec times 8.
                    if (recPos >= DataLayout.DataLayout.streetInfo.compData.Length)
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            return true;
                        }
                        if (!(ReadBlock()))
                            return true;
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
            catch (Exception err)
            {
                // The failure is logged at debug level with the inputs and then swallowed.
                log.Debug("LoadPuertoRicoDataRecord() " + err.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadPuertoRicoDataRecord() " + err.StackTrace + "\r\n");
                string errorMsg = err.ToString();
            }

            // Reached only after the catch, so a caller gets true whether or not an error
            // occurred.
            return true;
        }
        #endregion
    }

}
