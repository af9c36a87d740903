/*
 * Decompresses packed street records and fills the address record fields used for ZIP+4, eLOT and
 * PO Box matching. GETDPBC sets the eLOT sequence for a matched record from its delivery point
 * data. The two loaders walk the 8-byte records in DataLayout.streetInfo.compData through the
 * class field recPos. For each record they decode the address, street, addon range, firm name and
 * status-bit flags. LoadZP4DataRecord checks each decoded record against a nine-digit ZIP and
 * copies a hit into the caller's record. LoadPOBoxDataRecord hands each record that passes
 * AddressMatch to Matcher.Match. Both rely on ReadBlock having loaded compData and set nStartRec
 * and nNextBlock before any record is read.
 */
using System;
using System.IO;
using System.Text;
using AddrCode.ACommon;
using AddrCode.DataLayout;
using AddrCode.Compare;
using AddrCode.Parser;
using AddrCode.CAccuTools;
using AddrCode.AccuDPV;
using AddrCode.AddrMem;
using AddrCode.Matcher;

namespace AddrCode.DataDecom
{
    public static partial class DataDecom
    {

        #region "GETDPBC"

        /// <summary>
        /// Runs DPDecomp on the record using its first rec_type byte, then builds an eLOT inquiry
        /// from the record's ASCII fields. It writes five bytes into MatchRecord.elot, either from
        /// the queried sequence or the default digits. Returns true when it finishes; it has no
        /// failure result of its own, so exceptions from the calls it makes reach the caller.
        /// </summary>
        public static bool GETDPBC(ref DataLayout.DataLayout.ACCU_ADDR_REC MatchRecord)
        {
            // The inquiry object is filled here, passed to QueryElot, and then read back through
            // sSequence, so the same instance must be used for all three steps.
            ElotClass.TElotInquiryData elotInquiry = new ElotClass.TElotInquiryData();

            // -- first attempt
            DeliveryPoint.DeliveryPoint.DPDecomp(ref MatchRecord, MatchRecord.rec_type[0]);
            // Fixed-length slices are read as ASCII: 5 bytes of ZIP, 4 of addon, 4 of carrier
            // route and 2 of delivery point. Each source array must hold at least that many bytes,
            // or GetString throws.
            elotInquiry.sZip5 = Encoding.ASCII.GetString(MatchRecord.zip_code, 0, 5);
            elotInquiry.sZip4 = Encoding.ASCII.GetString(MatchRecord.addon_low, 0, 4);
            elotInquiry.sRoute = Encoding.ASCII.GetString(MatchRecord.carr_rt, 0, 4);
            elotInquiry.sDp = Encoding.ASCII.GetString(MatchRecord.DPB, 0, 2);

            #region "LOS ANGELES"
            // This branch is taken only when recData.sLLMId is 1, both the parser's and the
            // record's unique-ZIP markers equal 85, and the carrier route begins with a space
            // (32). On this path QueryElot is not called.
            if ((AddrMem.AddrMem.recData.sLLMId == 1 && AccuCityStateParse.AccuCityStateParse.inUniqueZipCode == 85 && MatchRecord.unique_Zipcode[0] == 85)
                && MatchRecord.carr_rt[0] == 32)
            {
                // Writes the ASCII bytes '0','0','0','0','D' into the five eLOT bytes.
                MatchRecord.elot[0] = 0x30;
                MatchRecord.elot[1] = 0x30;
                MatchRecord.elot[2] = 0x30;
                MatchRecord.elot[3] = 0x30;
                MatchRecord.elot[4] = 0x44;
                //-- this is a hack for use --
                if (MatchRecord.carr_rt[0] == 0x20 || MatchRecord.carr_rt[0] == 0x0)
                {
                    // A carrier route that starts with a space or a zero byte is replaced by the
                    // ASCII text "C000".
                    MatchRecord.carr_rt[0] = 0x43;
                    MatchRecord.carr_rt[1] = 0x30;
                    MatchRecord.carr_rt[2] = 0x30;
                    MatchRecord.carr_rt[3] = 0x30;
                }
            }
            else
                Matcher.Matcher.elot.QueryElot(elotInquiry);

            #endregion

            // This test runs after both branches. When the sequence has five or more characters,
            // the first five are copied as ASCII into elot; otherwise the same '0000D' default is
            // written.
            if (elotInquiry.sSequence.Length >= 5)
                Encoding.ASCII.GetBytes(elotInquiry.sSequence, 0, 5, MatchRecord.elot, 0);
            else
            {
                MatchRecord.elot[0] = 0x30;
                MatchRecord.elot[1] = 0x30;
                MatchRecord.elot[2] = 0x30;
                MatchRecord.elot[3] = 0x30;
                MatchRecord.elot[4] = 0x44;
            }


            // No path in this method returns false.
            return true;
        }

        #endregion

        #region "LOADZP4DATARECORD"
        /// <summary>
        /// Scans the compressed block for the record whose ZIP5 equals the first five digits of
        /// rv.nineDigit and whose addon range covers its last four. Decoded values go into
        /// saveStack, a copy of inStack. The method returns true on that ZIP+4 hit when the 28-byte
        /// street names also agree, and false when they differ. It also returns false when
        /// GetAddress fails, when PrimaryMatch reaches -1, or when the data ends. It returns true
        /// when the first ReadBlock fails or an exception is caught.
        /// </summary>
        public static bool LoadZP4DataRecord(ref DataLayout.DataLayout.ACCU_ADDR_REC inStack,
              DataLayout.DataLayout.AccuRev9 rv, DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
            // Kept as a one-byte array because BitIsOn and BitTurnOff take byte arrays; bit 0
            // marks a chunk header, bits 5 and 6 the LACS and alternate flags, and bit 7 the upper
            // addon table.
            byte[] recStat = new byte[1] ;
            // Only the first 8 bytes are loaded per record; the buffer is cleared at the top of
            // each pass so stale bytes never leak into GetAddress.
            byte[] bRecord = new byte[100] ;

            // used for building record
            Int16 bindex = 0;
            ushort addonIndex = 0;
            // Number of following 8-byte records that may be skipped when no primary match has
            // been found yet; zero means no skip is pending.
            ushort numRecs = 0;
            bool zp4MatchPrime = false, done = false;
            int val = 0;
            // utmp keeps the street value of the previous record so that a chunk-header record can
            // reuse it.
            int utmp = 0, utmpS = 0;
            // zStart and zDw hold the numeric addon low and high of the last record whose addon
            // was parsed; records without a parsed addon leave them unchanged.
            Int32 zStart = 0;
            Int32 zDw = 0;
            int zip4 = 0;
            byte[] tmpAddrLow = new byte[10];
            bool buildRecord = false;
            bool done1 = false;
            bool cacheCRtoCSuccess = false;
            ushort addrIndex = 0;

            // Takes characters 5 to 8 of the nine-digit ZIP as the add-on; for example "123456789"
            // gives 6789. This runs outside the try block, so a non-digit makes int.Parse throw to
            // the caller.
            zip4 = int.Parse(Encoding.ASCII.GetString(rv.nineDigit, 5, 4));

            #region "CR-CS"
            //--try to mitigate err 201
            //--set flag to save successful match
            if (inStack.rec_type[0] == 0x46) // F
                buildRecord = true;
            #endregion

            #region "DPVData"

            // Receives the delivery point verification output from VerifyDPV.
            DataLayout.DataLayout.AccuDPVData dpvData = new DataLayout.DataLayout.AccuDPVData();
            #endregion

            #region "ACCU_ADDR_REC"
            DataLayout.DataLayout.ACCU_ADDR_REC localStack = new DataLayout.DataLayout.ACCU_ADDR_REC();

            localStack.Init();
            localStack.Clear();

            DataLayout.DataLayout.ACCU_ADDR_REC saveStack = new DataLayout.DataLayout.ACCU_ADDR_REC();
            saveStack.Init();
            saveStack.Clear();
            // saveStack starts as a full copy of the caller's record, so fields the decoder does
            // not touch keep the caller's values; inStack itself is changed only by the CopyTo
            // calls further down.
            inStack.CopyTo(ref saveStack);

            //--we need to start our data search at some posistion 
            //--most of the time it will be at the starting position

            #endregion

            PrimaryDataCompare.Clear();

            // The shared iteration counter is reset on each call to this loader.
            AddrMem.AddrMem.iteration = 0;
            saveStack.Foot05 = '1';

            #region "Record Initial State of PriAddress"
            //-- we need to record the primary address in case it gets bonked during the
            //-- search in this loop
            if (CAccuParser.m_rAccuAddrRecord.psnum[0] == ' ' ||
                CAccuParser.m_rAccuAddrRecord.psnum[0] == 0)
            {
                // When the secondary number slot is empty (space or zero byte), the primary number
                // fields are copied into it: 8 bytes, 4 bytes, 8 bytes and the length. Otherwise
                // cacheCRtoCSuccess is set, which is one of the conditions for the primary
                // re-processing step inside the loop.
                Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnum, 0, CAccuParser.m_rAccuAddrRecord.psnum, 0, 8);
                Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                CAccuParser.m_rAccuAddrRecord.psnumAlen = CAccuParser.m_rAccuAddrRecord.ppnumAlen;
            }
            else
                cacheCRtoCSuccess = true;
            #endregion

            #region "DO THE WORK"
            // Any exception in the scan is logged below and the method then returns true.
            try
            {
                // ReadBlock loads compData and the block header fields; if no block can be read
                // the method returns true without decoding anything.
                if (!ReadBlock()) return true;


                // nStartRec counts 8-byte records, so a value of 3 starts the scan at byte 24.
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                {
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                }
                else
                {
                    recPos = 0;
                }
                // The loop ends through one of the return statements or an exception.
                while (!done)
                {
                    //--if the record falls in the largePchunk we need to clear the buffer
                    Array.Clear(bRecord, 0, bRecord.Length);

                    #region "largePchunk"
                    // --adjust the record position if we have a large chunck
                    if (PrimaryDataCompare.PrimaryMatch == 0 && numRecs > 0)
                    {
                        // With no primary match yet, the pending numRecs records are skipped. For
                        // example, at recPos 80 with numRecs 5, recPos becomes 120 if that is
                        // inside the data. Otherwise it is clamped to the start of the last 8-byte
                        // record.
                        if (recPos + (numRecs * 8) < DataLayout.DataLayout.streetInfo.compData.Length)
                            recPos += (numRecs * 8);
                        else
                            recPos = DataLayout.DataLayout.streetInfo.compData.Length - 8;

                        // Cleared so the same skip is applied only once.
                        numRecs = 0;
                    }
                    //--for the first 8 bytes of bRecord
                    //--bRecord[0] = the recStat
                    //-- bRecord[1-3] - DW
                    //-- bRecord[4-5] - DP
                    //-- bRecord[6-7] - big S
                    #endregion
                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, bRecord, 0, 8);

                    // recPos now points at the next record, which the large-chunk code below reads
                    // from.
                    recPos += 8;
                    recStat[0] = bRecord[0];


                    #region "LargePchunk num_recs"
                    // A record with bit 0 set heads a chunk, and bytes 4-5 give how many 8-byte
                    // records follow. They are read with BitConverter, so in the machine's byte
                    // order.
                    if (CytaLixCommon.BitIsOn(recStat, 0))
                    {
                        //-- how many (8 byte) records decompress
                        //-- decompress in can see the addition of these previously
                        //-- compressed bytes.
                        numRecs = BitConverter.ToUInt16(bRecord, 4);
                        // --if the flag is turned on turn it off..
                        // --fyi i dont know why this is done
                        if (CytaLixCommon.BitIsOn(recStat, 1))
                        {
                            // Bit 1 is cleared in both recStat and bRecord[0], so GetAddress sees
                            // the cleared status byte.
                            CytaLixCommon.BitTurnOff(recStat, 1);
                            bRecord[0] = recStat[0];
                        }

                        //--check to see if we have a large chuck. Large is 75 8-byte blocks
                        //--meaning 600 bytes
                        if (numRecs > 75)  //--some hack to handle the Byzantine compression done here
                        {
                            // For chunks over 75 records, the next 3 bytes are peeked at recPos
                            // without advancing it, and only while recPos is still inside the
                            // data.
                            if (recPos < DataLayout.DataLayout.streetInfo.compData.Length)
                            {
                                Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, bRecord, 0, 3);
                                // A zero second byte means the first two bytes give a count of
                                // 3-byte units, which is turned into 8-byte records by rounding
                                // up. For example, 5 units is 15 bytes, so 2 records; 16 units is
                                // 48 bytes, so 6 records; any count giving 8 bytes or fewer moves
                                // 1 record.
                                if (bRecord[1] == 0)
                                {
                                    // --the record has some compression already being used
                                    //-- so we dont have to read it in to decompress
                                    addrIndex = BitConverter.ToUInt16(bRecord, 0);
                                    // The multiplication is done in int, so a large ushort count
                                    // cannot wrap here.
                                    if ((addrIndex * 3) > 8)
                                    {
                                        if (((addrIndex * 3) % 8) == 0)
                                            addrIndex = (ushort)((addrIndex * 3) / 8);
                                        else
                                            addrIndex = (ushort)(((addrIndex * 3) / 8) + 1);
                                    }
                                    else
                                        addrIndex = 1;//--yea you have to move at least 1 spot

                                    //--make sure we wont make an invalid rec pos calculation
                                    if (((addrIndex * 8) + recPos) < DataLayout.DataLayout.streetInfo.compData.Length)
                                    {
                                        // The skip and the following 8-byte reload happen only
                                        // when the new position stays inside compData, so
                                        // Array.Copy never reads past the end.
                                        recPos += (addrIndex * 8);

                                        Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, bRecord, 0, 8);
                                        recPos += 8;
                                    }
                                }
                                // The count drops by 2 whenever recPos was inside the data,
                                // whether or not the skip above took place.
                                numRecs -= 2;
                            }

                        } // num recs
                    }
                    #endregion

                    // GetAddress decodes the record bytes and advances bindex; a decode failure
                    // ends the search with false.
                    if (!GetAddress(bRecord, ref bindex))
                        return false;

                    // Moves the freshly decoded address values into saveStack.
                    UpdateAddrRec(ref saveStack);
                    #region "Addons"

                    // Two spaces in bytes 6-7 mean the record has no addon, so both low and high
                    // are marked with ASCII 'N' and the range flag is cleared.
                    if (bRecord[6] == 0x20 && bRecord[7] == 0x20)
                    {
                        saveStack.addon_low[0] = 0x4E;
                        saveStack.addon_high[0] = 0x4E;
                        DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                    }
                    else
                    {
                        // Bytes 6-7 index 20-byte entries in zp4data; with bit 7 set the offset
                        // grows by 65534*20 = 1,310,680 bytes. For example, index 3 with bit 7
                        // clear reads low from bytes 60-63 and high from bytes 64-67, and
                        // addon_ntl gets the same bytes as low.
                        addonIndex = BitConverter.ToUInt16(bRecord, 6);

                        val = 0;
                        if (CytaLixCommon.BitIsOn(recStat, 7))
                        {
                            val = 65534 * 20;
                        }

                        bindex += 2;
                        Array.Copy(AddrMem.AddrMem.zp4data, (addonIndex * 20) + val, saveStack.addon_low, 0, 4);
                        Array.Copy(AddrMem.AddrMem.zp4data, (addonIndex * 20) + val, saveStack.addon_ntl, 0, 4);
                        Array.Copy(AddrMem.AddrMem.zp4data, (addonIndex * 20) + val + 4, saveStack.addon_high, 0, 4);
                        // addon_range_match is 1 only when the 4-byte low and high differ.
                        if (CytaLixCommon.CompareBytes(saveStack.addon_low, 0, saveStack.addon_high, 0, 4) != 0)
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                        else
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;

                        // The addon is parsed to numbers only when low is not 'N'. A non-digit
                        // here makes int.Parse throw, which the outer catch handles.
                        if (saveStack.addon_low[0] != 0x4E)
                        {
                            zStart = int.Parse(Encoding.ASCII.GetString(saveStack.addon_low, 0, 4));
                            zDw = int.Parse(Encoding.ASCII.GetString(saveStack.addon_high, 0, 4));
                        }

                    }
                    #endregion

                    #region "DEALING WITH HIGH RISE BUILDING"

                    // A chunk-header record is typed 'H' and reuses the street value of the record
                    // before it.
                    if (CytaLixCommon.BitIsOn(recStat, 0))
                    {
                        saveStack.rec_type[0] = 0x48;
                        val = utmp;

                    }
                    else
                    {

                        // With bit 2 set and bit 4 clear, bytes 4-5 give the street value
                        // directly. With bit 4 set, byte 4 is a 1-based index into the 16-bit
                        // stImData table, so byte 4 = 3 reads stImData bytes 4-5, and any
                        // out-of-range index gives 0. Without bit 2, byte 4 is used as is.
                        if (CytaLixCommon.BitIsOn(recStat, 2))
                        {
                            if (!CytaLixCommon.BitIsOn(recStat, 4) && !CytaLixCommon.BitIsOn(recStat, 0))
                                val = BitConverter.ToUInt16(bRecord, 4);
                            else
                                if (CytaLixCommon.BitIsOn(recStat, 4))
                                {
                                    val = bRecord[4];
                                    // find the index into the actual street name
                                    if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && val > 0 &&
                                          val <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                    {
                                        val = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (val - 1) * 2);
                                    }
                                    else
                                        val = 0;
                                }
                        }
                        else
                            val = bRecord[4];
                    }

                    // BuildStreetRec fills the street fields from val; utmp keeps it for a
                    // following chunk-header record.
                    BuildStreetRec(val, ref saveStack);
                    utmp = val;
                    //--Build Street Record and append it to the local record

                    #endregion

                    #region "Primary Re-Processing"

                    if (cacheCRtoCSuccess && zp4MatchPrime)
                    {
                        // Re-processing needs a primary or floor value and no secondary data, a
                        // cached secondary number, and a prior ZIP+4 hit. Once a record has been
                        // copied out (done1), a failed CompareData ends the search with true.
                        if ((DataLayout.DataLayout.AddressInfo.primaryData == 1 ||
                              DataLayout.DataLayout.AddressInfo.primaryData == 2) &&
                              DataLayout.DataLayout.AddressInfo.secondaryData == 0)
                        //--if we have any primary or floor number but no secondary to figure out
                        //--missing primary input data only support primary re-worked if we don't have any secondary information to match
                        {
                            // The compare is run only when FindNonNumeric reports nothing for the
                            // primary number description.
                            if (!FindNonNumeric(CAccuParser.m_rAccuAddrRecord.ppnumdesc))
                            {
                                //-- only enter function is there is no non-numeric data
                                if ((done1) && (!Compare.PrimaryDataCompare.CompareData(ref saveStack, inDataInfo)))
                                    return true;
                            }
                        }
                    }

                    #endregion

                    #region "Matched utmp == val"
                    // The record must share the ZIP5 with rv and its addon range must cover zip4.
                    // For example, zip4 6789 matches low 6700 and high 6799, and also low = high =
                    // 6789. The 28-byte street name then decides between true and false.
                    if (CytaLixCommon.CompareBytes(saveStack.zip_code, 0, rv.nineDigit, 0, 5) == 0)
                    {
                        if (((zStart == zDw) && (zip4 == zStart)) || (zStart <= zip4 && zDw >= zip4))
                        {
                            zp4MatchPrime = true;
                            if (CytaLixCommon.CompareBytes(inStack.str_name, 0, saveStack.str_name, 0, 28) == 0)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    #endregion

                    if (zp4MatchPrime)
                    {
                        #region "DEAL WITH FIRMS"
                        // Marks the primary range as matched before the firm and flag decoding for
                        // this record.
                        DataLayout.DataLayout.AddressInfo.pri_range_match = 1;
                        if (CytaLixCommon.BitIsOn(recStat, 4))
                        {
                            //-- allow a client to query a fire by number 
                            val = bRecord[5]; //--the value in compression stream that indicates which firm needs to be gathered
                            // Byte 5 is a 1-based firm number, and 0 is treated as the first firm.
                            if (val == 0)
                                val = 1;

                            if (val > 0)
                            {
                                //-- back up one index beacuse the firmData save is capturing 
                                //-- 1 less than what the master stream uses.
                                val--;

                                // The walk only runs while utmpS is below nFirmRec, so sec_name is
                                // replaced only for a 0-based index below nFirmRec.
                                if (val <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    bindex = 0;
                                    utmpS = 0;
                                    // firmData is a run of length-prefixed entries: one length
                                    // byte, then that many name bytes. With lengths 4 and 6, the
                                    // second entry's length byte sits at offset 5.
                                    while (utmpS < DataLayout.DataLayout.streetInfo.nFirmRec)
                                    {
                                        if (utmpS == val)
                                        {
                                            // sec_name is cleared first so a shorter firm name
                                            // leaves no bytes from an earlier one.
                                            Array.Clear(saveStack.sec_name, 0, saveStack.sec_name.Length);
                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, bindex + 1, saveStack.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[bindex]);
                                            break;
                                        }
                                        bindex += (short)(DataLayout.DataLayout.streetInfo.firmData[bindex] + 1);

                                        utmpS++;
                                    }
                                }
                            }
                        }
                        #endregion
                        #region "Flag Processing"
                        //--for this block they hen close to the flags
                        //--flags can only be on or off so in most cases 
                        //--a represented with a space and is on a character
                        //--these are some extreamlily usefull flags
                        #region "LACSLINK"

                        if (CytaLixCommon.BitIsOn(recStat, 5))
                            saveStack.lacs_status[0] = 0x4C;
                        //--'L' it has a lacsIndicator;
                        else
                            saveStack.lacs_status[0] = 0x20;
                        //--' ' = no LacsIndicator

                        #endregion

                        #region "ALTCODE"
                        if (CytaLixCommon.BitIsOn(recStat, 6))
                            saveStack.base_alt_code[0] = 0x41;
                        //--Alternate
                        else
                            saveStack.base_alt_code[0] = 0x20;
                        //--Base

                        #endregion
                        #endregion

                        #region "PO Box, HCR, RR"
                        if (saveStack.rec_type[0] == 0x47) // G - pobox
                        {
                            // For record type 'G', addon_low and addon_ntl are forced to the ASCII
                            // digits "9999", overriding the addon read above.
                            saveStack.addon_low[0] = 0x39;
                            saveStack.addon_low[1] = 0x39;
                            saveStack.addon_low[2] = 0x39;
                            saveStack.addon_low[3] = 0x39;
                            saveStack.addon_ntl[0] = 0x39;
                            saveStack.addon_ntl[1] = 0x39;
                            saveStack.addon_ntl[2] = 0x39;
                            saveStack.addon_ntl[3] = 0x39;
                        }
                        #endregion
                        saveStack.Foot05 = '1';
                        // The parser's current primary number (10 bytes) is saved in tmpAddrLow
                        // before being rebuilt from localStack.prim_low, so the two can be
                        // compared afterwards.
                        Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, tmpAddrLow, 0, 10);
                        Array.Clear(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                        CAccuParser.m_rAccuAddrRecord.ppnumAlen = 0;

                        done = false;
                        // Copying starts at the first character that is 1-9 or A-Z, so leading
                        // '0's and spaces are skipped. It stops at the first space or zero byte
                        // after that; for example "0012 " becomes "12".
                        for (int i = 0; i < 10; i++)
                        {
                            if ((localStack.prim_low[i] >= 0x31 && localStack.prim_low[i] <= 0x39) ||
                                  (localStack.prim_low[i] >= 0x41 && localStack.prim_low[i] <= 0x5A))
                                done = true;

                            if (done)
                            {
                                if (localStack.prim_low[i] != 0x20 && localStack.prim_low[i] != 0x00)
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppnumA[CAccuParser.m_rAccuAddrRecord.ppnumAlen++] = (byte)localStack.prim_low[i];
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        // The comparison covers only the rebuilt length; any difference sets
                        // primaryNumberChanged and the alternate-processing marker to 1.
                        if (CytaLixCommon.CompareBytes(tmpAddrLow, 0, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, CAccuParser.m_rAccuAddrRecord.ppnumAlen) != 0)
                        {
                            CAccuParser.m_rAccuAddrRecord.primaryNumberChanged = true;

                            // this the default if not set anywhere else in alternate processing.
                            CAccuParser.m_rAccuAddrRecord.primaryNumberChangedinAlternatedAddressProcessing = 1;
                        }
                        #region "LOADZIP4"
                        done = false;
                        // The record is kept only when its 28-byte street name equals localStack's
                        // and VerifyDPV accepts it.
                        if (CytaLixCommon.CompareBytes(saveStack.str_name, 0, localStack.str_name, 0, 28) == 0)
                        {

                            if (AccuDPV.AccuDPV.VerifyDPV(ref saveStack, AddrMem.AddrMem.recData, ref dpvData, 1))
                            {

                                // When the input record type was 'F', only a decoded record of
                                // type 'F' is copied back to the caller; otherwise any verified
                                // record is. done1 then allows the re-processing exit above.
                                if (buildRecord)
                                {
                                    if (saveStack.rec_type[0] == 0x46)
                                    {
                                        saveStack.CopyTo(ref inStack);
                                        done1 = true;
                                        if ((DataLayout.DataLayout.AddressInfo.sec_range_match == 1) && saveStack.rec_type[0] == 0x48)
                                            return true;
                                        if (zp4MatchPrime && !cacheCRtoCSuccess)
                                            return true;
                                    }
                                }
                                else
                                {
                                    saveStack.CopyTo(ref inStack);
                                    done1 = true;
                                    if ((DataLayout.DataLayout.AddressInfo.sec_range_match == 1) && saveStack.rec_type[0] == 0x48)
                                        return true;
                                    if (zp4MatchPrime && !cacheCRtoCSuccess)
                                        return true;
                                }
                            }
                        }
                        #endregion

                    }
                    else
                    {
                        //--failed to find with no Primary Re Write
                        if (PrimaryDataCompare.PrimaryMatch == -1)
                        {
                            // Without a ZIP+4 hit, a primary-compare state of -1 stops the scan
                            // with false.
                            return false;
                        }
                    }

                    // At the end of the block, the scan stops with false when there is no next
                    // block or ReadBlock fails; otherwise recPos restarts at the new block's
                    // nStartRec.
                    if (recPos >= DataLayout.DataLayout.streetInfo.compData.Length)
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            return false;
                        }
                        else if (!ReadBlock()) return false;

                        if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                        {
                            recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                        }
                        else
                        {
                            recPos = 0;
                        }
                    }
                } // while
            }
            catch (Exception ex)
            {
                // The exception message, the current inputs and then the stack trace are logged,
                // and execution falls through to return true.
                log.Debug("LoadZP4DataRecord() " + ex.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadZP4DataRecord() " + ex.StackTrace + "\r\n");
                string msg = ex.ToString();
            }
            #endregion
            return true;
        }
        #endregion

        #region "POBOX"
        /// <summary>
        /// Scans the compressed block the same way as the ZIP+4 loader, but decodes into a local
        /// record. Each record that passes AddressMatch gets its street, firm, flags and addon
        /// filled in and is passed to Matcher.Match. Results come out only through Matcher; every
        /// return in this method yields true.
        /// </summary>
        public static bool LoadPOBoxDataRecord(DataLayout.DataLayout.AccuInputData inDataInfo,
                                        short ctyStaindex)
        {
            byte[] recStat = new byte[1] ;
            byte[] bRecord = new byte[100] ;

            // used for building record
            Int16 bindex = 0;
            ushort addonIndex = 0;
            ushort numRecs = 0;
            bool done = false;
            int val = 0;
            int utmp = 0, utmpS = 0;
            // done1 starts true and is set false at the first nonzero record found by the
            // zero-skip loop below, and it is not set back to true during the call.
            bool done1 = true;

            // One record buffer is reused for every decoded record in the scan.
            DataLayout.DataLayout.ACCU_ADDR_REC localStack = new DataLayout.DataLayout.ACCU_ADDR_REC();

            localStack.Init();
            localStack.Clear();

            PrimaryDataCompare.Clear();

            AddrMem.AddrMem.iteration = 0;

            try
            {
                #region "Handle DashNumber"
                //-- if we have a dash number we need to back up to the first block
                //-- that we are not seeing it read since it couldnt find a match
                //-- because we start forward micro-seeking at the one day break
                //-- XXX requires more address data smarty stuff so i'm going with the hammer

                if (inDataInfo.custPrimaryAddrHasDash == 1)
                {
                    if (!ReadBlock((byte)2))
                    {

                        AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(0, SeekOrigin.Begin);

                        AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.dataOffset, SeekOrigin.Begin);

                        UpdataPrimaryAddr(0);
                        if (!ReadBlock()) return true;
                    }
                }
                else
                {
                    // Without a dash, the block comes from ReadBlockBuffer instead of ReadBlock.
                    if (!ReadBlockBuffer()) return true;
                }
                #endregion

                //--we need to start our data search at some posistion 
                //--most of the time it will be at the starting position
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;

                while (!done)
                {
                    //--if the record falls in the largePchunk we need to clear the buffer
                    Array.Clear(bRecord, 0, bRecord.Length);

                    #region "largePchunk"
                    // --adjust the record position if we have a large chunck
                    if (PrimaryDataCompare.PrimaryMatch == 0 && numRecs > 0)
                    {
                        // The same pending skip as in the ZIP+4 loader: advance numRecs records,
                        // or clamp to the last record if that would pass the end.
                        if (recPos + (numRecs * 8) < DataLayout.DataLayout.streetInfo.compData.Length)
                            recPos += (numRecs * 8);
                        else
                            recPos = DataLayout.DataLayout.streetInfo.compData.Length - 8;
                        numRecs = 0;
                    }
                    //--for the first 8 bytes of bRecord
                    //--bRecord[0] = the recStat
                    //-- bRecord[1-3] - DW
                    //-- bRecord[4-5] - DP
                    //-- bRecord[6-7] - big S
                    #endregion
                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, bRecord, 0, 8);

                    recPos += 8;
                    recStat[0] = bRecord[0];


                    #region "LargePchunk num_recs"
                    if (CytaLixCommon.BitIsOn(recStat, 0))
                    {
                        //-- how many (8 byte) records decompress
                        //-- decompress in can see the addition of these previously
                        //-- compressed bytes.
                        numRecs = BitConverter.ToUInt16(bRecord, 4);
                        // Chunk counts above 20 are reduced by 2; smaller counts are dropped to 0,
                        // so no skip follows those chunk headers.
                        if (numRecs > 20)
                        {
                            numRecs -= 2;
                            //--allow the 075.bin tables to work
                        }
                        else
                            //-- for other tables this seems to help the SE_CITYSTATE_PARSER_NOT_CITY_PASS problem
                            //--also fot the SE_CITYSTATE_PARSER_NO_RECODS_FOUND problem... 
                            numRecs = 0;

                        // --if the flag is turned on turn it off..
                        // --fyi i dont know why this is done
                        if (CytaLixCommon.BitIsOn(recStat, 1))
                        {
                            // Bit 1 is cleared in both recStat and bRecord[0], so the decoder sees
                            // the cleared byte.
                            CytaLixCommon.BitTurnOff(recStat, 1);
                            bRecord[0] = recStat[0];
                        }
                    } // if bit 0

                    // A record whose first two bytes are zero is skipped, along with any further
                    // such records, up to the first nonzero one, whose status byte is then taken.
                    // The loop stops before reading past the end of compData.
                    if (bRecord[0] == 0 && bRecord[1] == 0)
                    {
                        while (done1 && recPos + 8 <= DataLayout.DataLayout.streetInfo.compData.Length)
                        {
                            Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, bRecord, 0, 8);
                            recPos += 8;
                            if ((bRecord[0] != 0) || (bRecord[1] != 0))
                            {
                                recStat[0] = bRecord[0];
                                done1 = false;
                            }
                        }
                    }

                    #endregion

                    // A failed address decode ends the scan with true.
                    if (!GetAddress(bRecord, ref bindex))
                        return true;

                    UpdateAddrRec(ref localStack);

                    // AddressMatch decides whether this record is decoded further; a non-matching
                    // record with a primary-compare state of -1 ends the scan.
                    if (AddressMatch(ref localStack, inDataInfo, bRecord))
                    {
                        #region "RECORD TYPES"
                        // A chunk-header record becomes type 'H' and reuses the previous street
                        // value in utmp.
                        if (CytaLixCommon.BitIsOn(recStat, 0))
                        {
                            localStack.rec_type[0] = 0x48;
                            val = utmp;
                        }
                        else
                        {

                            // Street value selection is the same as in the ZIP+4 loader: bytes 4-5
                            // directly, a 1-based stImData index from byte 4 when bit 4 is set, or
                            // byte 4 as is when bit 2 is clear.
                            if (CytaLixCommon.BitIsOn(recStat, 2))
                            {
                                if (!CytaLixCommon.BitIsOn(recStat, 4) && !CytaLixCommon.BitIsOn(recStat, 0))
                                    val = BitConverter.ToUInt16(bRecord, 4);
                                else
                                    if (CytaLixCommon.BitIsOn(recStat, 4))
                                    {
                                        val = bRecord[4];
                                        // find the index into the actual street name
                                        if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && val > 0 &&
                                              val <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                        {
                                            val = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (val - 1) * 2);
                                        }
                                        else
                                            val = 0;
                                    }
                            }
                            else
                                val = bRecord[4];
                        }

                        // The decoded street value also goes into utmp for a following
                        // chunk-header record.
                        BuildStreetRec(val, ref localStack);
                        utmp = val;
                        //--Build Street Record and append it to the local record

                        #endregion

                        #region "DEAL WITH FIRMS"
                        if (CytaLixCommon.BitIsOn(recStat, 4))
                        {
                            //-- allow a client to query a fire by number 
                            val = bRecord[5]; //--the value in compression stream that indicates which firm needs to be gathered
                            // Firm number 0 is read as 1, then reduced to a 0-based index into the
                            // length-prefixed firmData entries.
                            if (val == 0)
                                val = 1;

                            if (val > 0)
                            {
                                //-- back up one index beacuse the firmData save is capturing 
                                //-- 1 less than what the master stream uses.
                                val--;

                                if (val <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    bindex = 0;
                                    utmpS = 0;
                                    while (utmpS < DataLayout.DataLayout.streetInfo.nFirmRec)
                                    {
                                        if (utmpS == val)
                                        {
                                            // sec_name is cleared before the firm name is copied,
                                            // so no bytes from the previous record remain.
                                            Array.Clear(localStack.sec_name, 0, localStack.sec_name.Length);
                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, bindex + 1, localStack.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[bindex]);
                                            break;
                                        }
                                        bindex += (short)(DataLayout.DataLayout.streetInfo.firmData[bindex] + 1);

                                        utmpS++;
                                    }
                                }
                            }
                        }
                        #endregion
                        #region "Flag Processing"
                        //--for this block they hen close to the flags
                        //--flags can only be on or off so in most cases 
                        //--a represented with a space and is on a character
                        //--these are some extreamlily usefull flags
                        #region "LACSLINK"

                        if (CytaLixCommon.BitIsOn(recStat, 5))
                            localStack.lacs_status[0] = 0x4C;
                        //--'L' it has a lacsIndicator;
                        else
                            localStack.lacs_status[0] = 0x20;
                        //--' ' = no LacsIndicator

                        #endregion
                        #region "ALTCODE"
                        if (CytaLixCommon.BitIsOn(recStat, 6))
                            localStack.base_alt_code[0] = 0x41;
                        //--Alternate
                        else
                            localStack.base_alt_code[0] = 0x20;
                        //--Base

                        #endregion
                        #endregion

                        #region "Addons"

                        #region "Addon High Low"
                        if (bRecord[6] == 0x20 && bRecord[7] == 0x20)
                        {
                            // Two spaces in bytes 6-7 mean no addon: low and high get 'N' and the
                            // range flag is cleared.
                            localStack.addon_low[0] = 0x4E;
                            localStack.addon_high[0] = 0x4E;
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }
                        else
                        {
                            addonIndex = BitConverter.ToUInt16(bRecord, 6);

                            val = 0;
                            if (CytaLixCommon.BitIsOn(recStat, 7))
                            {
                                // Bit 7 moves the lookup into the upper region of zp4data, 65534
                                // entries of 20 bytes further in.
                                val = 65534 * 20;
                            }

                            bindex += 2;

                            Array.Copy(AddrMem.AddrMem.zp4data, (addonIndex * 20) + val, localStack.addon_low, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, (addonIndex * 20) + val, localStack.addon_ntl, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, (addonIndex * 20) + val + 4, localStack.addon_high, 0, 4);
                            // The addon range flag is 1 only when low and high differ.
                            if (CytaLixCommon.CompareBytes(localStack.addon_low, 0, localStack.addon_high, 0, 4) != 0)
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                            else
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 0;

                        } // addon check for zero
                        #endregion
                        #endregion

                        #region "PO Box, HCR, RR"

                        // PO Box records get "9999" in addon_low and addon_ntl just before the
                        // decoded record is passed to the matcher.
                        if (localStack.rec_type[0] == 0x47) // G - pobox
                        {
                            localStack.addon_low[0] = 0x39;
                            localStack.addon_low[1] = 0x39;
                            localStack.addon_low[2] = 0x39;
                            localStack.addon_low[3] = 0x39;
                            localStack.addon_ntl[0] = 0x39;
                            localStack.addon_ntl[1] = 0x39;
                            localStack.addon_ntl[2] = 0x39;
                            localStack.addon_ntl[3] = 0x39;
                        }
                        #endregion


                        // -- nothing to see here move along
                        AddrCode.Matcher.Matcher.Match(ref AddrMem.AddrMem.recData, ref localStack, ctyStaindex, inDataInfo);
                    }
                    else if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // A primary-compare state of -1 on a non-matching record ends the scan.
                        return true;
                    }

                    #region "END OF BLOCK CHECK"
                    // At the end of the block the scan either ends, when there is no next block or
                    // it cannot be read, or restarts at the next block's nStartRec.
                    if (recPos >= DataLayout.DataLayout.streetInfo.compData.Length)
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            return true;
                        }
                        else if (!ReadBlock()) return true;

                        if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                        {
                            recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                        }
                        else
                        {
                            recPos = 0;
                        }
                    }
                    #endregion
                } //while
            }
            catch (Exception ex)
            {
                // The exception message with the current inputs and the stack trace are logged,
                // and the method still returns true.
                log.Debug("LoadPOBoxDataRecord() " + ex.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadPOBoxDataRecord() " + ex.StackTrace + "\r\n");
                string msg = ex.ToString();
            }
            // Reached only after an exception, since the loop itself exits only through return
            // statements.
            return true;
        }
        #endregion

    }
}
