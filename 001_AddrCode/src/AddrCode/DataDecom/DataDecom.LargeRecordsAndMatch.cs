/*
 * Scans decoded street blocks for records that match the parsed input address and passes each
 * match to Matcher.Match. LoadLargeDataRecord and LoadAPOData load blocks through ReadBlock and
 * step through streetInfo.compData in 8-byte records, starting at nStartRec. For each record,
 * GetAddress and UpdateAddrRec fill a reused ACCU_ADDR_REC, and AddressMatch tests it. A matching
 * record is completed from side tables before matching: a street value (direct or from stImData),
 * a firm name from the length-prefixed firmData list, and add-on low/high codes from zp4data.
 * UpdataPrimaryAddr rewrites the parsed primary number, and all methods share recPos, the
 * DataLayout globals and PrimaryDataCompare.PrimaryMatch, whose value -1 ends a scan.
 */
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.CAccuTools;
using AddrCode.Compare;
using AddrCode.DataLayout;
using AddrCode.Matcher;
using AddrCode.Parser;
using log4net;
using System;
using System.Text;

namespace AddrCode.DataDecom
{
    public static partial class DataDecom
    {

        /// <summary>
        /// Walks the street data for the current lookup record by record, across chained blocks. It
        /// stops when a block has no successor, when ReadBlock or GetAddress fails, or when a
        /// failed match leaves PrimaryMatch at -1. Every path, the exception handler included,
        /// returns true, so results reach callers only through Matcher.Match and the shared state.
        /// </summary>
        public static bool LoadLargeDataRecord(DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
            byte[] bitInfo = new byte[1];
            byte[] fileOffset = new byte[4];
            byte[] databuff = new byte[100];

            byte[] carr = new byte[2];
            carr[0] = 0x0d;
            carr[1] = 0x0a;
            short PointOfBlock = 0;
            ushort OffSet = 0;
            // Number of records to skip, taken from a bit-0 record. It is applied only on the next
            // pass, and only when that record's comparison left PrimaryMatch at 0.
            ushort fm = 0;
            // Keeps the street value of the last matched record so a later bit-0 record can reuse
            // it; it is 0 until the first match in this call.
            int strlen = 0;
            int i = 0;
            int rl = 0;

            byte[] oPZ = new byte[100];
            byte[] xyz = new byte[2];
            byte[] bARGDATA = new byte[9];
            bool bFound = false;
            // Cleared the first time a nonzero record is found after zero records, after which
            // zero-led records are no longer skipped.
            bool bIsLastAddress = true;
            DataLayout.DataLayout.ACCU_ADDR_REC member;
            member = default(DataLayout.DataLayout.ACCU_ADDR_REC);
            member.Init();
            member.Clear();

            // Comparison state and the iteration counter are reset before the scan, because the
            // loop reads PrimaryMatch to decide both skips and when to stop.
            PrimaryDataCompare.Clear();
            AddrMem.AddrMem.iteration = 0;
            try
            {
                // For an input primary number with a dash, ReadBlock(2) is tried first. If it
                // fails, the table stream is repositioned, UpdataPrimaryAddr(0) rebuilds the
                // number without its dash, and the ordinary ReadBlock is tried.
                if (inDataInfo.custPrimaryAddrHasDash == 1)
                {
                    if (!ReadBlock(2))
                    {
                        // The stream must be back at the table's data offset, because
                        // UpdataPrimaryAddr(0) seeks forward from the current position to the
                        // block it selects.
                        AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(0, System.IO.SeekOrigin.Begin);
                        AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.dataOffset, System.IO.SeekOrigin.Begin);
                        UpdataPrimaryAddr(0);
                        if (!ReadBlock())
                            return true;
                    }
                }
                else
                {
                    if (!ReadBlock())
                        return true;
                }

                // Records are 8 bytes long, so a start record of 3 begins the walk at byte 24 of
                // compData.
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;

                while (!bFound)
                {
                    Array.Clear(databuff, 0, databuff.Length);

                    // Example skip: a bit-0 record whose word at bytes 4-5 was 25 gives fm 23, so
                    // if it failed with PrimaryMatch 0, recPos jumps 184 bytes before the next
                    // read.
                    if (PrimaryDataCompare.PrimaryMatch == 0 && fm > 0)
                    {
                        recPos += fm * 8;
                        fm = 0;
                    }

                    // Each record is copied into the first 8 bytes of a cleared 100-byte buffer;
                    // byte 0 carries the flag bits tested below.
                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, databuff, 0, 0x08);
                    recPos = recPos + 8;
                    bitInfo[0] = databuff[0];
                    if (CytaLixCommon.BitIsOn(bitInfo, 0))
                    {
                        // A word of 20 or less yields no skip; larger words are reduced by 2, so
                        // 22 becomes 20.
                        fm = BitConverter.ToUInt16(databuff, 4);
                        if (fm > 20)
                            fm -= 2;
                        else
                            fm = 0;
                        // Bit 1 is cleared in bitInfo and copied back into the record, so
                        // GetAddress and AddressMatch see the record with that bit off.
                        if (CytaLixCommon.BitIsOn(bitInfo, 1))
                        {
                            CytaLixCommon.BitTurnOff(bitInfo, 1);
                            databuff[0] = bitInfo[0];
                        }
                    }

                    // A record whose first two bytes are both zero is passed over by reading on
                    // until a record with a nonzero pair appears. That record's flags replace
                    // bitInfo, but the bit-0 skip handling above is not applied to it.
                    if (databuff[0] == 0 && databuff[1] == 0)
                    {
                        while (bIsLastAddress)
                        {
                            Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, databuff, 0, 0x08);
                            recPos = recPos + 8;
                            if (databuff[0] != 0 || databuff[1] != 0)
                            {
                                bitInfo[0] = databuff[0];
                                bIsLastAddress = false;
                            }
                        }
                    }

                    // GetAddress receives the record and PointOfBlock by reference; a false result
                    // ends the scan.
                    if (!GetAddress(databuff, ref PointOfBlock))
                        return true;

                    UpdateAddrRec(ref member);

                    if (AddressMatch(ref member, inDataInfo, databuff))
                    {
                        // Bit 0 gives the record type 'H' (0x48) and reuses the street value held
                        // in strlen from the previous match.
                        if (CytaLixCommon.BitIsOn(bitInfo, 0))
                        {
                            member.rec_type[0] = 0x48;
                            rl = strlen;
                        }
                        else
                        {
                            // With bit 2 set, the value is the word at bytes 4-5 or, when bit 4 is
                            // also set, a 1-based index in byte 4 into the stImData word table;
                            // bit 0 is already off in this branch. Index 3 reads the word at
                            // stImData bytes 4-5, while 0 or an index past nSTIMRec gives 0.
                            // Without bit 2, the value is byte 4 itself.
                            if (CytaLixCommon.BitIsOn(bitInfo, 2))
                            {
                                if (!CytaLixCommon.BitIsOn(bitInfo, 4) && !CytaLixCommon.BitIsOn(bitInfo, 0))
                                    rl = BitConverter.ToUInt16(databuff, 4);
                                else
                                {
                                    if (CytaLixCommon.BitIsOn(bitInfo, 4))
                                    {
                                        rl = databuff[4];
                                        if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && rl > 0 && rl <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                        {
                                            rl = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (rl - 1) * 2);
                                        }
                                        else
                                            rl = 0;
                                    }
                                }
                            }
                            else
                                rl = databuff[4];
                        }
                        BuildStreetRec(rl, ref member);

                        strlen = rl;
                        // Bit 4 means byte 5 is a 1-based index into firmData, a run of entries
                        // each stored as a length byte followed by that many bytes; 0 is read as
                        // the first entry. For entries [3,A,B,C][2,X,Y] and byte 5 equal to 2, the
                        // walk moves 3+1 bytes to offset 4 and copies X,Y into the cleared
                        // sec_name.
                        if (CytaLixCommon.BitIsOn(bitInfo, 4))
                        {
                            rl = databuff[5];
                            if (rl == 0)
                                rl = 1;
                            if (rl > 0)
                            {
                                rl--;
                                // An index equal to nFirmRec passes this test, but the loop ends
                                // before reaching it, so sec_name is left as it was.
                                if (rl <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    PointOfBlock = 0;
                                    i = 0;
                                    while (i < DataLayout.DataLayout.streetInfo.nFirmRec)
                                    {
                                        if (i == rl)
                                        {
                                            Array.Clear(member.sec_name, 0, member.sec_name.Length);

                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, (PointOfBlock + 1), member.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[PointOfBlock]);
                                            break;
                                        }
                                        else
                                            PointOfBlock = (short)(DataLayout.DataLayout.streetInfo.firmData[PointOfBlock] + 1 + PointOfBlock);
                                        i++;
                                    }
                                }
                            }
                        }
                        // Bit 5 sets lacs_status to 'L' and bit 6 sets base_alt_code to 'A'; when
                        // a bit is off, its field is a space.
                        if (CytaLixCommon.BitIsOn(bitInfo, 5))
                            member.lacs_status[0] = 0x4C;
                        else
                            member.lacs_status[0] = 0x20;

                        if (CytaLixCommon.BitIsOn(bitInfo, 6))
                            member.base_alt_code[0] = 0x41;
                        else
                            member.base_alt_code[0] = 0x20;

                        // Two spaces in bytes 6-7 mean there is no add-on entry: the low and high
                        // codes become 'N' and no range is flagged.
                        if ((databuff[6] == 0x20) && (databuff[7] == 0x20))
                        {
                            member.addon_low[0] = 0x4E;
                            member.addon_high[0] = 0x4E;
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }
                        else
                        {
                            // Otherwise, bytes 6-7 give an entry number in zp4data, at 20 bytes
                            // per entry, and bit 7 adds the fixed base 1310680. The low code, also
                            // copied to addon_ntl, is the entry's first 4 bytes and the high code
                            // is the next 4. For entry 3 without bit 7, these are bytes 60-63 and
                            // 64-67.
                            OffSet = BitConverter.ToUInt16(databuff, 0x06);
                            rl = 0;
                            if (CytaLixCommon.BitIsOn(bitInfo, 7))
                            {
                                rl = 1310680;
                            }
                            PointOfBlock = (short)(PointOfBlock + 2);
                            Array.Copy(AddrMem.AddrMem.zp4data, (OffSet * 20 + rl), member.addon_low, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, (OffSet * 20 + rl), member.addon_ntl, 0, 4);
                            Array.Copy(AddrMem.AddrMem.zp4data, ((OffSet * 20 + rl) + 4), member.addon_high, 0, 4);
                            // The range flag is raised only when the low and high codes differ in
                            // any of their 4 bytes.
                            if (CytaLixCommon.CompareBytes(member.addon_low, 0, member.addon_high, 0, 4) != 0)
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                            else
                                DataLayout.DataLayout.AddressInfo.addon_range_match = 0;
                        }


                        // Records of type 'G' get the add-on code 9999 (0x39 is ASCII '9') in
                        // addon_low and addon_ntl, while addon_high keeps the value read above.
                        if (member.rec_type[0] == 'G')
                        {
                            member.addon_low[0] = (0x39);
                            member.addon_low[1] = (0x39);
                            member.addon_low[2] = (0x39);
                            member.addon_low[3] = (0x39);
                            member.addon_ntl[0] = (0x39);
                            member.addon_ntl[1] = (0x39);
                            member.addon_ntl[2] = (0x39);
                            member.addon_ntl[3] = (0x39);
                        }
                        // The scan continues after Match, so several records from one call can be
                        // passed to it.
                        Matcher.Matcher.Match(ref AddrMem.AddrMem.recData, ref member, ctyStaindex, inDataInfo);
                    }
                    else if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // A failed comparison that left PrimaryMatch at -1 ends the scan; any
                        // other failure moves on to the next record.
                        return true;
                    }

                    // When recPos reaches the end of compData, the next chained block is loaded
                    // and the walk restarts at its nStartRec; an nNextBlock of 0 marks the last
                    // block.
                    if (!(recPos < DataLayout.DataLayout.streetInfo.compData.Length))
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            return true;
                        }
                        else
                        {
                            if (!ReadBlock())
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
            }
            catch (Exception Ex)
            {
                // Any exception ends the scan; it is logged at Debug level with the current inputs
                // and the stack trace.
                log.Debug("LoadLargeDataRecord() " + Ex.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadLargeDataRecord() " + Ex.StackTrace + "\r\n");
            }
            return true;
        }

        /// <summary>
        /// Rewrites the parsed primary number in CAccuParser.m_rAccuAddrRecord. With newAddrType 0,
        /// the dash is dropped and the remaining characters are joined. Any other value splits the
        /// number at its dash, keeping the primary part in ppnum and putting the secondary part in
        /// psnum. Both branches return true.
        /// </summary>
        public static bool UpdataPrimaryAddr(byte newAddrType)
        {
            // Pp1 counts the characters collected, Pp2 records the dash position, and the flags
            // track whether digits or other characters were seen.
            short temp1 = 0, Pp1 = 0, Pp2 = 0;
            bool Ppflg = false, Ppflgs = false;
            bool Ppflgn = false, Ppflgn2 = false;
            byte[] arrsz = new byte[10];
            short arrsz1 = 0;
            if (newAddrType == 0)
            {
                // Collects every character of ppnum other than dashes and NUL into arrsz, noting
                // whether any digit (Ppflgn) or any non-digit (Ppflgn2) occurred. For 12-34, arrsz
                // holds 1234.
                for (temp1 = 0; temp1 < 10; temp1++)
                {
                    if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] != '-')
                    {
                        if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] != 0)
                        {
                            arrsz[Pp1++] = (byte)Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1];
                            if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] >= '0' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] <= '9')
                                Ppflgn = true;
                            else
                                Ppflgn2 = true;
                        }
                    }
                }
                // An all-digit number is stored as a 4-byte integer in ppnumN with descriptor 'N'.
                // It is also stored as text in sPrimaryLow unless ppnum starts with a space or
                // NUL, so 12-34 gives 1234 in both.
                if (Ppflgn && !Ppflgn2)
                {
                    Parser.CAccuParser.m_rAccuAddrRecord.ppnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(arrsz, 0, Pp1)));
                    CAccuTools.CAccuTools.ClearCharArray(Parser.CAccuParser.m_rAccuAddrRecord.ppnumdesc);
                    Parser.CAccuParser.m_rAccuAddrRecord.ppnumdesc[0] = 'N';
                    AddrMem.AddrMem.recData.sPrimaryLow = "";
                    if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != ' ' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != 0)
                    {
                        AddrMem.AddrMem.recData.sPrimaryLow = Encoding.ASCII.GetString(arrsz, 0, Pp1);
                        AddrMem.AddrMem.recData.sPrimaryLow.Trim();
                    }
                    // When the street index has block data, the table stream is advanced to the
                    // block FindBlockIndex selects. The first hop uses sndxInfo.nBlockSize less
                    // the bytes already read. Each later hop reads a flag byte and, unless its bit
                    // 4 is set, a 2-byte size that becomes the next seek distance after 2 is taken
                    // off it. With bit 4 set, the next seek distance is 0.
                    if (DataLayout.DataLayout.streetInfo.nstblkSize > 0)
                    {
                        Parser.CAccuParser.m_rAccuAddrRecord.primarylkpType = 0;
                        DataLayout.DataLayout.streetInfo.nBlockSize = DataLayout.DataLayout.sndxInfo.nBlockSize;
                        arrsz1 = FindBlockIndex();
                        if (arrsz1 != 0)
                            DataLayout.DataLayout.streetInfo.nBlockSize -= DataLayout.DataLayout.sndxInfo.nBytesRead;
                        while (arrsz1 > 0)
                        {
                            AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.streetInfo.nBlockSize, System.IO.SeekOrigin.Current);
                            DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
                            if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4))
                            {
                                arrsz = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                                DataLayout.DataLayout.streetInfo.nBlockSize = BitConverter.ToUInt16(arrsz, 0);
                                if (DataLayout.DataLayout.streetInfo.nBlockSize > 2)
                                    DataLayout.DataLayout.streetInfo.nBlockSize -= 2;
                            }
                            else
                                DataLayout.DataLayout.streetInfo.nBlockSize = 0;
                            arrsz1--;
                        }
                    }
                }
                else
                {
                    // Otherwise, the number keeps its letters. ppnumA receives the leading
                    // characters of the raw ppnum, one fewer than were collected above, and
                    // ppnumAlen records that count, which is how many bytes LoadAPOData copies
                    // into prim_in. sPrimaryLow gets the same text unless it begins with a space
                    // or NUL.
                    Pp1--;
                    Array.Clear(Parser.CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                    Encoding.ASCII.GetBytes(Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, Pp1, Parser.CAccuParser.m_rAccuAddrRecord.ppnumA, 0);
                    Parser.CAccuParser.m_rAccuAddrRecord.ppnumAlen = Pp1;
                    if (Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[0] != 0x20 && Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[0] != 0)
                    {
                        AddrMem.AddrMem.recData.sPrimaryLow = Encoding.ASCII.GetString(Parser.CAccuParser.m_rAccuAddrRecord.ppnumA, 0, (int)Pp1);
                        AddrMem.AddrMem.recData.sPrimaryLow.Trim();
                    }
                }

                return true;
            }
            else
            {
                // In split mode, every character from the first dash onward is moved out of ppnum,
                // which is overwritten with NUL there, and the non-NUL characters after the dash
                // go to psnum. Pp2 holds the dash position, so only the first Pp2 characters of
                // ppnum are parsed.
                CAccuTools.CAccuTools.ClearCharArray(Parser.CAccuParser.m_rAccuAddrRecord.psnum);
                for (temp1 = 0; temp1 < 10; temp1++)
                {
                    if (Ppflg || Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] == '-')
                    {
                        if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] != '-')
                        {
                            // Ppflgs reflects only the last non-NUL character after the dash:
                            // 12-34 sets it, while 12-3A leaves it false, so psnum stays as text.
                            if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] >= '0' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] <= '9')
                            {
                                Ppflgs = true;
                                Parser.CAccuParser.m_rAccuAddrRecord.psnum[Pp1++] = Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1];
                            }
                            else if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] != 0)
                            {
                                Ppflgs = false;
                                Parser.CAccuParser.m_rAccuAddrRecord.psnum[Pp1++] = Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1];
                            }
                        }
                        else
                            Pp2 = temp1;

                        Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] = '\0';
                        Ppflg = true;
                    }
                    else if (Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] >= '0' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[temp1] <= '9')
                        Ppflgn = true;
                    else
                        Ppflgn = false;
                }

                // Ppflgn reflects the last character before the dash. For 12-34, ppnum becomes 12
                // with ppnumN 12, and psnum becomes 34 with psnumN 34, both with descriptor 'N'.
                if (Ppflgn)
                {
                    Parser.CAccuParser.m_rAccuAddrRecord.ppnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, Pp2), 0, Pp2)));

                    CAccuTools.CAccuTools.ClearCharArray(Parser.CAccuParser.m_rAccuAddrRecord.ppnumdesc);
                    Parser.CAccuParser.m_rAccuAddrRecord.ppnumdesc[0] = 'N';
                }

                if (Ppflgs)
                {
                    Parser.CAccuParser.m_rAccuAddrRecord.psnumN = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(Parser.CAccuParser.m_rAccuAddrRecord.psnum, 0, Pp1), 0, Pp1)));
                    CAccuTools.CAccuTools.ClearCharArray(Parser.CAccuParser.m_rAccuAddrRecord.psnumdesc);
                    Parser.CAccuParser.m_rAccuAddrRecord.psnumdesc[0] = 'N';
                }

                return true;
            }
        }

        /// <summary>
        /// Decides whether the working record answers the input. The primary test runs only when
        /// primaryData is 1 or 2 and secondaryData is 0. The secondary and firm test runs when
        /// AddressInfo.pri_range_match is nonzero and secondaryData is 1 or 2. A false result may
        /// leave PrimaryMatch at -1 or 0, which the loaders use to stop the scan or to skip
        /// records.
        /// </summary>
        public static bool AddressMatch(ref DataLayout.DataLayout.ACCU_ADDR_REC tempStack, DataLayout.DataLayout.AccuInputData inDataInfo, byte[] compressData)
        {
            int iCount = 0;
            int compLength = 0;
            int j = 0;

            if ((DataLayout.DataLayout.AddressInfo.primaryData == 1 || DataLayout.DataLayout.AddressInfo.primaryData == 2) && DataLayout.DataLayout.AddressInfo.secondaryData == 0)
            {
                // When defUniquezpcode is 1, every record matches without comparison and the
                // record's pri_range_match is set to 1.
                if (Parser.CAccuParser.m_rAccuAddrRecord.defUniquezpcode == 1)
                {
                    tempStack.pri_range_match = 1;
                    return true;
                }

                if (PrimaryDataCompare.CompareData(ref tempStack, inDataInfo))
                {
                    if (DataLayout.DataLayout.AddressInfo.secondaryData == 1)
                    {
                        if (PrimaryDataCompare.PrimaryMatch == 1 && SecondaryDataCompare.CompareData(ref tempStack, inDataInfo))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // A failed comparison is still accepted when the record has flag bit 5, 6 or 0
                    // or type 'R' (82), and its prim_low is ten '0' characters.
                    if ((CytaLixCommon.BitIsOn(compressData, 5) || CytaLixCommon.BitIsOn(compressData, 6) || CytaLixCommon.BitIsOn(compressData, 0) || tempStack.rec_type[0] == 82) &&
                        (tempStack.prim_low[0] == '0' && tempStack.prim_low[1] == '0' && tempStack.prim_low[2] == '0' && tempStack.prim_low[3] == '0' && tempStack.prim_low[4] == '0' &&
                        tempStack.prim_low[5] == '0' && tempStack.prim_low[6] == '0' && tempStack.prim_low[7] == '0' && tempStack.prim_low[8] == '0' && tempStack.prim_low[9] == '0'))
                    {
                        return true;
                    }

                    // A 'P' record is rejected when the input number starts with '0' followed by a
                    // character other than '0'. PrimaryMatch is set to 0, so the loader carries
                    // on, and may skip records, rather than stop.
                    if (tempStack.rec_type[0] == 'P' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] == '0' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[1] != '0')
                    {
                        PrimaryDataCompare.PrimaryMatch = 0;
                        return false;
                    }

                    // A -1 from the comparison is returned as a miss so the loader ends its scan;
                    // any other value falls through to the secondary test.
                    if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        return false;
                    }
                }
            }

            // This gate reads the global AddressInfo.pri_range_match, not the record field of the
            // same name set above.
            if (DataLayout.DataLayout.AddressInfo.pri_range_match != 0)
            {
                if (DataLayout.DataLayout.AddressInfo.secondaryData == 1 || DataLayout.DataLayout.AddressInfo.secondaryData == 2)
                {
                    // A secondary comparison counts only after a primary match, that is, when
                    // PrimaryMatch is 1.
                    if (PrimaryDataCompare.PrimaryMatch == 1)
                    {
                        if (SecondaryDataCompare.CompareData(ref tempStack, inDataInfo))
                        {
                            return true;
                        }
                    }
                    // Firm fallback: this applies when the input has no secondary address, the
                    // record has bit 4, and firmname is not empty. The firm entry whose 1-based
                    // index is in byte 5 is compared with firmname over the entry's stored length.
                    // Unlike in the loaders, an index of 0 skips the lookup. A hit sets
                    // sec_addr_notmatch_firmMatch on the record.
                    if ((inDataInfo.custSecondaryAddr1 == 0) && (inDataInfo.custSecondaryAddr2 == 0) && CytaLixCommon.BitIsOn(compressData, 4) &&
                        (Parser.CAccuParser.m_rAccuAddrRecord.firmname[0] != 0) && (Parser.CAccuParser.m_rAccuAddrRecord.firmname[0] != 0))
                    {
                        iCount = compressData[5];
                        if (iCount > 0)
                        {
                            iCount--;
                            if (iCount <= DataLayout.DataLayout.streetInfo.nFirmRec)
                            {
                                compLength = 0;
                                j = 0;

                                // Entries are walked by their length bytes, as in
                                // LoadLargeDataRecord, and the comparison is made once, at the
                                // indexed entry.
                                while (j < DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    if (j == iCount)
                                    {
                                        if (CytaLixCommon.CompareBytes(Encoding.ASCII.GetBytes(Parser.CAccuParser.m_rAccuAddrRecord.firmname, 0, Parser.CAccuParser.m_rAccuAddrRecord.firmname.Length),
                                            0, DataLayout.DataLayout.streetInfo.firmData, (compLength + 1), DataLayout.DataLayout.streetInfo.firmData[compLength]) == 0)
                                        {
                                            tempStack.sec_addr_notmatch_firmMatch = 1;
                                            return true;
                                        }
                                        break;
                                    }
                                    else
                                        compLength = (short)(DataLayout.DataLayout.streetInfo.firmData[compLength] + 1 + compLength);
                                    j++;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Primary-only form of AddressMatch's first test. It runs whenever primaryData is 1 or 2,
        /// whatever the secondary data, and has no defUniquezpcode shortcut. It accepts a zero
        /// prim_low only for flag bits 5 or 6 and never looks at secondary data or the firm table.
        /// Its PrimaryMatch side effects are the same as in AddressMatch.
        /// </summary>
        public static bool PrimaryAddressMatch(ref DataLayout.DataLayout.ACCU_ADDR_REC tempStack, DataLayout.DataLayout.AccuInputData inDataInfo, byte[] compressData)
        {
            if (DataLayout.DataLayout.AddressInfo.primaryData == 1 || DataLayout.DataLayout.AddressInfo.primaryData == 2)
            {
                if (PrimaryDataCompare.CompareData(ref tempStack, inDataInfo))
                {
                    if (DataLayout.DataLayout.AddressInfo.secondaryData == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if ((CytaLixCommon.BitIsOn(compressData, 5) || CytaLixCommon.BitIsOn(compressData, 6)) &&
                        (tempStack.prim_low[0] == '0' && tempStack.prim_low[1] == '0' && tempStack.prim_low[2] == '0' && tempStack.prim_low[3] == '0' && tempStack.prim_low[4] == '0' &&
                        tempStack.prim_low[5] == '0' && tempStack.prim_low[6] == '0' && tempStack.prim_low[7] == '0' && tempStack.prim_low[8] == '0' && tempStack.prim_low[9] == '0'))
                    {
                        return true;
                    }

                    if (tempStack.rec_type[0] == 'P' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] == '0' && Parser.CAccuParser.m_rAccuAddrRecord.ppnum[1] != '0')
                    {
                        PrimaryDataCompare.PrimaryMatch = 0;
                        return false;
                    }

                    if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Secondary-only form of AddressMatch's second test. It runs when secondaryData is 1 or 2
        /// and does not require pri_range_match or a prior primary match. A firm-name hit returns
        /// true without setting sec_addr_notmatch_firmMatch.
        /// </summary>
        public static bool AlternateAddressMatch(DataLayout.DataLayout.ACCU_ADDR_REC tempStack, DataLayout.DataLayout.AccuInputData inDataInfo, byte[] compressData)
        {
            int iCount = 0;
            int compLength = 0;
            int j = 0;

            if (DataLayout.DataLayout.AddressInfo.secondaryData == 1 || DataLayout.DataLayout.AddressInfo.secondaryData == 2)
            {
                if (SecondaryDataCompare.CompareData(ref tempStack, inDataInfo))
                {
                    return true;
                }
                if ((inDataInfo.custSecondaryAddr1 == 0) && (inDataInfo.custSecondaryAddr2 == 0) && CytaLixCommon.BitIsOn(compressData, 4) &&
                    (Parser.CAccuParser.m_rAccuAddrRecord.firmname[0] != 0) && (Parser.CAccuParser.m_rAccuAddrRecord.firmname[0] != 0))
                {
                    // Byte 5 is a 1-based firm index; 0 skips the lookup, and a hit requires
                    // firmname to equal the entry over the entry's stored length.
                    iCount = compressData[5];
                    if (iCount > 0)
                    {
                        iCount--;
                        if (iCount <= DataLayout.DataLayout.streetInfo.nFirmRec)
                        {
                            compLength = 0;
                            j = 0;

                            while (j < DataLayout.DataLayout.streetInfo.nFirmRec)
                            {
                                if (j == iCount)
                                {
                                    if (CytaLixCommon.CompareBytes(Encoding.ASCII.GetBytes(Parser.CAccuParser.m_rAccuAddrRecord.firmname, 0, Parser.CAccuParser.m_rAccuAddrRecord.firmname.Length),
                                        0, DataLayout.DataLayout.streetInfo.firmData, compLength + 1, DataLayout.DataLayout.streetInfo.firmData[compLength]) == 0)
                                    {
                                        return true;
                                    }
                                    break;
                                }
                                else
                                    compLength = (short)(DataLayout.DataLayout.streetInfo.firmData[compLength] + 1 + compLength);
                                j++;
                            }
                        }
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Record walk like LoadLargeDataRecord, but without the dash retry, record skipping,
        /// zero-record skipping, type 'H' handling or the L and A status flags. The result of
        /// GetAddress is ignored, and the add-on codes are always read from zp4data. Before each
        /// Match, the letter form of the primary number in ppnumA is copied into prim_in. Every
        /// path returns true.
        /// </summary>
        public static bool LoadAPOData(DataLayout.DataLayout.AccuInputData inDataInfo, short ctyStaindex)
        {
            byte[] bitInfo = new byte[1];
            byte[] fileOffset = new byte[4];

            byte[] carr = new byte[2];
            carr[0] = 0x0d;
            carr[1] = 0x0a;

            short PointOfBlock = 0;
            ushort OffSet = 0;
            int strlen = 0;
            int i = 0;

            byte[] oPZ = new byte[100];
            byte[] xyz = new byte[2];
            bool bFound = false;
            DataLayout.DataLayout.ACCU_ADDR_REC member;
            member = default(DataLayout.DataLayout.ACCU_ADDR_REC);
            member.Init();
            member.Clear();

            PrimaryDataCompare.Clear();
            try
            {
                if (!ReadBlock())
                    return true;

                // When nStartRec is 0 the walk starts at the first record of the block.
                if (DataLayout.DataLayout.streetInfo.nStartRec > 0)
                    recPos = DataLayout.DataLayout.streetInfo.nStartRec * 8;
                else
                    recPos = 0;

                while (!bFound)
                {
                    // Each 8-byte record is copied into the cleared 100-byte buffer oPZ.
                    Array.Clear(oPZ, 0, oPZ.Length);

                    Array.Copy(DataLayout.DataLayout.streetInfo.compData, recPos, oPZ, 0, 0x08);
                    recPos = recPos + 8;
                    bitInfo[0] = oPZ[0];

                    GetAddress(oPZ, ref PointOfBlock);

                    UpdateAddrRec(ref member);

                    if (AddressMatch(ref member, inDataInfo, oPZ))
                    {
                        // The street value is chosen as in LoadLargeDataRecord: the word at bytes
                        // 4-5, an stImData entry picked by byte 4, or byte 4 itself.
                        if (CytaLixCommon.BitIsOn(bitInfo, 2))
                        {
                            if (!CytaLixCommon.BitIsOn(bitInfo, 4) && !CytaLixCommon.BitIsOn(bitInfo, 0))
                                strlen = BitConverter.ToUInt16(oPZ, 4);
                            else
                            {
                                if (CytaLixCommon.BitIsOn(bitInfo, 4))
                                {
                                    strlen = oPZ[4];
                                    if (DataLayout.DataLayout.streetInfo.nSTIMRec > 0 && strlen > 0 && strlen <= DataLayout.DataLayout.streetInfo.nSTIMRec)
                                    {
                                        strlen = BitConverter.ToUInt16(DataLayout.DataLayout.streetInfo.stImData, (strlen - 1) * 2);
                                    }
                                    else
                                        strlen = 0;
                                }
                            }
                        }
                        else
                            strlen = oPZ[4];

                        BuildStreetRec(strlen, ref member);

                        // strlen is reused first as the 1-based firm index from byte 5, with 0
                        // meaning the first entry, and then as the zp4data base offset.
                        if (CytaLixCommon.BitIsOn(bitInfo, 4))
                        {
                            strlen = oPZ[5];
                            if (strlen == 0)
                                strlen = 1;

                            if (strlen > 0)
                            {
                                strlen--;
                                if (strlen <= DataLayout.DataLayout.streetInfo.nFirmRec)
                                {
                                    PointOfBlock = 0;
                                    i = 0;

                                    while (i < DataLayout.DataLayout.streetInfo.nFirmRec)
                                    {
                                        if (i == strlen)
                                        {
                                            Array.Clear(member.sec_name, 0, member.sec_name.Length);

                                            Array.Copy(DataLayout.DataLayout.streetInfo.firmData, (PointOfBlock + 1), member.sec_name, 0, DataLayout.DataLayout.streetInfo.firmData[PointOfBlock]);
                                            break;
                                        }
                                        else
                                            PointOfBlock = (short)(DataLayout.DataLayout.streetInfo.firmData[PointOfBlock] + 1 + PointOfBlock);
                                        i++;
                                    }
                                }
                            }
                        }

                        // There is no space check here: bytes 6-7 always select a 20-byte zp4data
                        // entry, so entry 5 gives low bytes 100-103 and high bytes 104-107.
                        OffSet = BitConverter.ToUInt16(oPZ, 0x06);
                        strlen = 0;
                        if (CytaLixCommon.BitIsOn(bitInfo, 7))
                        {
                            strlen = 1310680;
                        }
                        PointOfBlock = (short)(PointOfBlock + 2);
                        Array.Copy(AddrMem.AddrMem.zp4data, (OffSet * 20 + strlen), member.addon_low, 0, 4);
                        Array.Copy(AddrMem.AddrMem.zp4data, (OffSet * 20 + strlen), member.addon_ntl, 0, 4);
                        Array.Copy(AddrMem.AddrMem.zp4data, ((OffSet * 20 + strlen) + 4), member.addon_high, 0, 4);
                        if (CytaLixCommon.CompareBytes(member.addon_low, 0, member.addon_high, 0, 4) != 0)
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 1;
                        else
                            DataLayout.DataLayout.AddressInfo.addon_range_match = 0;

                        // Type 'G' records get the add-on code 9999 in addon_low and addon_ntl, as
                        // in LoadLargeDataRecord.
                        if (member.rec_type[0] == 'G')
                        {
                            member.addon_low[0] = (0x39);
                            member.addon_low[1] = (0x39);
                            member.addon_low[2] = (0x39);
                            member.addon_low[3] = (0x39);
                            member.addon_ntl[0] = (0x39);
                            member.addon_ntl[1] = (0x39);
                            member.addon_ntl[2] = (0x39);
                            member.addon_ntl[3] = (0x39);
                        }
                        // prim_in receives ppnumAlen bytes of ppnumA, the form UpdataPrimaryAddr
                        // stores for a number that contains letters.
                        Array.Copy(Parser.CAccuParser.m_rAccuAddrRecord.ppnumA, 0, member.prim_in, 0, Parser.CAccuParser.m_rAccuAddrRecord.ppnumAlen);
                        Matcher.Matcher.Match(ref AddrMem.AddrMem.recData, ref member, ctyStaindex, inDataInfo);
                    }
                    else if (PrimaryDataCompare.PrimaryMatch == -1)
                    {
                        // A failed comparison that left PrimaryMatch at -1 ends the scan.
                        return true;
                    }

                    // At the end of compData, the next chained block is loaded and the walk
                    // restarts at its nStartRec; an nNextBlock of 0 ends the scan.
                    if (!(recPos < DataLayout.DataLayout.streetInfo.compData.Length))
                    {
                        if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
                        {
                            return true;
                        }
                        else
                        {
                            if (!ReadBlock())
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
            }
            catch (Exception Ex)
            {
                // Any exception ends the scan and is logged at Debug level with the current inputs
                // and the stack trace.
                log.Debug("LoadAPOData() " + Ex.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadAPOData() " + Ex.StackTrace + "\r\n");
            }
            return true;
        }
    }
}
