/*
 * Reads the street header of one compressed record group from the table stream chosen by
 * sndxInfo.tblNum, fills the shared streetInfo and sndxInfo state, and then drives the record
 * loaders over the data that follows. GetComData jumps comOffset bytes ahead, then decodes an
 * optional block index, the block size, the fixed-size street records and an optional alternate
 * name; flag bits pick the width of each length field, and the method counts the bytes it
 * consumed. Lookups whose primary number is non-numeric run the loaders once, while others first
 * skip to the block chosen by FindBlockIndex and then loop until a loader succeeds. Around each
 * LoadDataRecord call a suite-link retry may rewind the stream and swap secondary-number fields,
 * and at the end the stream goes back to where it stood before the jump.
 */
using System;
using System.IO;
using log4net;
using AddrCode.DataLayout;
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.CAccuTools;
using AddrCode.Matcher;
using AddrCode.Parser;

namespace AddrCode.DataDecom {
    public static partial class DataDecom {

        /// <summary>
        /// Returns false only when the jump of comOffset would pass the end of the stream. Every
        /// other path returns true, including one where an exception was caught and logged, so the
        /// result does not report whether a record was found. The outcome is left in the shared
        /// streetInfo, sndxInfo, m_rAccuAddrRecord and Matcher state, and the stream position is
        /// restored before returning.
        /// </summary>
        public static bool GetComData(DataLayout.DataLayout.AccuInputData inDataInfo, short index) {
            // Scratch buffer for length fields. It is replaced by the arrays that ReadBytes
            // returns, so its length follows the last read.
            byte[] temp4 = new byte[4];
            // Position before the jump, sought back to at the end so the caller's position is
            // unchanged.
            long tabPos_beforeJump = 0;
            // Position just after the jump; the remaining compressed length is reduced by the
            // bytes read from here on.
            long tabPos_afterJump_temp = 0;
            // Number of blocks to skip, as returned by FindBlockIndex.
            short b = 0;
            ushort j = 0;
            ushort keyLen = 0;
            ushort addrKeyInxAcc = 0;
            // Counts the bytes of the street-info size field, the street records, the
            // alternate-size field and the alternate data. The flag bytes, the block index and the
            // block-size field are not counted. The total is stored as nBytesRead and subtracted
            // from nBlockSize before blocks are skipped.
            ushort i = 0;
            int pSlen = 0;
            bool retVal = false;
            // Ten-byte scratch used to swap the unit, the secondary number and its length, and to
            // gather the digits of the secondary number. Eight digits at most fit.
            byte[] charsNumX = new byte[10];
            // Holds the flag byte seen before the first LoadDataRecord call, so that a suite-link
            // retry can restore it after rewinding.
            byte[] tempBitInfo = new byte[1];

            try
            {
                // Guard. If the jump would land past the stream's length, return false before
                // anything is read or moved.
                if (AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position + DataLayout.DataLayout.sndxInfo.comOffset > AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Length)
                    return false;

                tabPos_beforeJump = AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                // Relative seek from the current position. The calculation further on relies on
                // reads through iAZCFr advancing this same Position.
                AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.sndxInfo.comOffset, SeekOrigin.Current);
                tabPos_afterJump_temp = AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;

                // First flag byte. When bit 4 is clear a block index follows, and bit 3 then picks
                // a two-byte or a one-byte entry count.
                DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
                DataLayout.DataLayout.streetInfo.Clear();


                if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4))
                {
                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 3))
                    {
                        temp4 = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                        // Two-byte count, decoded by BitConverter in the machine's byte order.
                        DataLayout.DataLayout.streetInfo.nstblkSize = BitConverter.ToUInt16(temp4, 0);
                    }
                    else
                    {
                        temp4 = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
                        DataLayout.DataLayout.streetInfo.nstblkSize = (byte)temp4[0];
                    }

                    // Each block index entry takes 4 bytes, so a count of 3 reads 12 bytes.
                    if (DataLayout.DataLayout.streetInfo.streetBlock.Length < DataLayout.DataLayout.streetInfo.nstblkSize * 4)
                        DataLayout.DataLayout.streetInfo.streetBlock = new byte[DataLayout.DataLayout.streetInfo.nstblkSize * 4];

                    DataLayout.DataLayout.streetInfo.streetBlock = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(DataLayout.DataLayout.streetInfo.nstblkSize * 4);
                    // LoadBlockIndex decodes the index bytes just read into streetBlock.
                    // FindBlockIndex uses that result further on.
                    LoadBlockIndex();
                }

                // Get uncompressed block size.
                DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
                // Second flag byte. When bit 4 is clear, a two-byte block size follows and is
                // reduced by 2 when above 2: 300 becomes 298, while 2 or less stays as read. When
                // bit 4 is set, the block size is 0.
                if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4))
                {
                    temp4 = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                    DataLayout.DataLayout.streetInfo.nBlockSize = BitConverter.ToUInt16(temp4, 0);
                    if (DataLayout.DataLayout.streetInfo.nBlockSize > 2) DataLayout.DataLayout.streetInfo.nBlockSize -= 2;
                }
                else
                    DataLayout.DataLayout.streetInfo.nBlockSize = 0;

                // Bit 0 sets the width of the street-info count, two bytes when set and one byte
                // when clear. Bit 2 sets the record size: 11 bytes when set and 14 when clear,
                // each one byte more when CAccuParser.PuertoRico is set. The count is then turned
                // into a byte length, so 5 records of 11 bytes become 55.
                if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 0))
                {
                    temp4 = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                    i += 2;
                    DataLayout.DataLayout.streetInfo.nStInfoSize = BitConverter.ToUInt16(temp4, 0);

                    Array.Clear(temp4, 0, temp4.Length);
                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 2))
                    {
                        j = 11;
                        if (CAccuParser.PuertoRico)
                            j = 12;
                    }
                    else
                    {
                        j = 14;
                        if (CAccuParser.PuertoRico)
                            j = 15;
                    }
                    DataLayout.DataLayout.streetInfo.nStRecSize = j;
                    DataLayout.DataLayout.streetInfo.nStInfoSize *= j;
                }
                else
                {
                    // The one-byte path reads into the existing four-byte scratch, so it is
                    // cleared first to keep stale bytes from an earlier read out of it.
                    Array.Clear(temp4, 0, temp4.Length);
                    AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(temp4, 0, 1);
                    i += 1;
                    DataLayout.DataLayout.streetInfo.nStInfoSize = (byte)temp4[0];

                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 2))
                    {
                        j = 11;
                        if (CAccuParser.PuertoRico)
                            j = 12;
                    }
                    else
                    {
                        j = 14;
                        if (CAccuParser.PuertoRico)
                            j = 15;
                    }
                    DataLayout.DataLayout.streetInfo.nStRecSize = j;
                    DataLayout.DataLayout.streetInfo.nStInfoSize *= j;
                }

                // Reset before any record is loaded.
                DataLayout.DataLayout.streetInfo.nContCongData = 0;

                // Get street info.
                DataLayout.DataLayout.streetInfo.SetStreetDataValue();
                // Reads exactly nStInfoSize bytes into streetData. SetStreetDataValue, called just
                // before, prepares that buffer for this read.
                AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.streetData, 0, DataLayout.DataLayout.streetInfo.nStInfoSize);
                i += (ushort)(DataLayout.DataLayout.streetInfo.nStInfoSize);

                // Get possible alternate street name.
                if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 7))
                {
                    // The alternate-name length uses the same width rule as the street count,
                    // taken from bit 0 of this same flag byte.
                    if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 0))
                    {
                        Array.Clear(temp4, 0, temp4.Length);
                        temp4 = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                        i += 2;
                        DataLayout.DataLayout.streetInfo.nAltSize = BitConverter.ToInt16(temp4, 0);
                    }
                    else
                    {
                        temp4[0] = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadByte();
                        i += 1;
                        DataLayout.DataLayout.streetInfo.nAltSize = (byte)temp4[0];
                    }

                    // A zero length reads nothing and leaves altrData as it was.
                    if (DataLayout.DataLayout.streetInfo.nAltSize > 0)
                    {
                        if (DataLayout.DataLayout.streetInfo.altrData.Length < DataLayout.DataLayout.streetInfo.nAltSize)
                            DataLayout.DataLayout.streetInfo.altrData = new byte[DataLayout.DataLayout.streetInfo.nAltSize];
                        DataLayout.DataLayout.streetInfo.altrData = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(DataLayout.DataLayout.streetInfo.nAltSize);
                        i += (ushort)DataLayout.DataLayout.streetInfo.nAltSize;
                    }
                }
                else
                    DataLayout.DataLayout.streetInfo.nAltSize = 0;

                // Adjust remaining compressed data length.
                DataLayout.DataLayout.sndxInfo.compresslength -= (UInt32)(AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position - tabPos_afterJump_temp);

                // The record data starts at the current position, just after the header.
                DataLayout.DataLayout.sndxInfo.dataOffset = (UInt32)AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                DataLayout.DataLayout.sndxInfo.nBytesRead = i;
                DataLayout.DataLayout.sndxInfo.nBlockSize = DataLayout.DataLayout.streetInfo.nBlockSize;

                // When nothing compressed remains, the record position starts again from 0.
                if (DataLayout.DataLayout.sndxInfo.compresslength == 0)
                    recPos = 0;

                // When FindNonNumeric reports a non-numeric character in the primary-number
                // descriptor, the block index is not used. The loaders run once with
                // primarylkpType set to 1, and it is reset to 0 afterward.
                if (FindNonNumeric(CAccuParser.m_rAccuAddrRecord.ppnumdesc))
                {
                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 1;
                    // A zero custMilitaryZP sends the lookup to LoadDataRecord with a possible
                    // suite-link retry. Any other value sends it to LoadAPOData alone.
                    if (inDataInfo.custMilitaryZP == 0)
                    {
                        // The position and flag byte are marked before loading, so a suite-link
                        // retry can replay the same records from the same starting state.
                        long m_dwMarkPos = AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                        tempBitInfo[0] = DataLayout.DataLayout.streetInfo.bitInfo[0];
                        retVal = LoadDataRecord(inDataInfo, index);

                        // SuiteLinkSearchData sets rebuild when a second pass with suite-link
                        // values is wanted.
                        Matcher.Matcher.SuiteLinkSearchData();
                        if (CAccuParser.m_rAccuAddrRecord.rebuild)
                        {
                            // A relative seek by the difference, which returns the stream exactly
                            // to the marked position.
                            AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(m_dwMarkPos - AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position, SeekOrigin.Current);

                            DataLayout.DataLayout.streetInfo.bitInfo[0] = tempBitInfo[0];
                            Array.Clear(charsNumX, 0, charsNumX.Length);
                            // The current unit goes into addrftrash through an ASCII byte round
                            // trip, and ste_punit becomes the unit. If no highrise record turns
                            // up, the saved unit is copied back.
                            System.Text.Encoding.ASCII.GetBytes(CAccuParser.m_rAccuAddrRecord.punit, 0, 4, charsNumX, 0);
                            Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_punit, 0, CAccuParser.m_rAccuAddrRecord.punit, 0, 4);
                            System.Text.Encoding.ASCII.GetChars(charsNumX, 0, 4, CAccuParser.m_rAccuAddrRecord.addrftrash, 0);

                            Array.Clear(charsNumX, 0, charsNumX.Length);
                            // Swaps the eight-byte psnumA with ste_psnumA through the scratch
                            // buffer, so the suite value is searched and the original value is
                            // kept.
                            Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumA, 0, charsNumX, 0, 8);
                            Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                            Array.Copy(charsNumX, 0, CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, 8);

                            Array.Clear(charsNumX, 0, charsNumX.Length);
                            keyLen = 0;
                            addrKeyInxAcc = 0;
                            // Gathers only the ASCII digits of the new psnumA. For "12B" followed
                            // by spaces, the digits are "12", which parses to 12. Eight digits at
                            // most cannot overflow Int32.
                            for (addrKeyInxAcc = 0; addrKeyInxAcc < 8; addrKeyInxAcc++)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] >= 48 && CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] <= 57)
                                {
                                    charsNumX[keyLen++] = CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc];
                                }
                            }

                            // With no digits, ste_psnumN keeps its old value, and the swap below
                            // exchanges that value instead.
                            if (keyLen != 0)
                            {
                                pSlen = Int32.Parse(System.Text.Encoding.ASCII.GetString(charsNumX, 0, (int)keyLen));
                                CAccuParser.m_rAccuAddrRecord.ste_psnumN = BitConverter.GetBytes(pSlen);
                            }

                            Array.Clear(charsNumX, 0, charsNumX.Length);
                            // After this swap, psnumN holds the parsed number of the new psnumA,
                            // and ste_psnumN holds the earlier one.
                            Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumN, 0, charsNumX, 0, 4);
                            Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                            Array.Copy(charsNumX, 0, CAccuParser.m_rAccuAddrRecord.ste_psnumN, 0, 4);

                            Array.Clear(charsNumX, 0, charsNumX.Length);
                            // Swaps the length of the secondary number the same way. The length
                            // must fit in a byte for Convert.ToByte to succeed.
                            charsNumX[0] = Convert.ToByte(CAccuParser.m_rAccuAddrRecord.psnumAlen);
                            CAccuParser.m_rAccuAddrRecord.psnumAlen = CAccuParser.m_rAccuAddrRecord.ste_psnumAlen;
                            CAccuParser.m_rAccuAddrRecord.ste_psnumAlen = Convert.ToInt16(charsNumX[0]);

                            CAccuParser.m_rAccuAddrRecord.searchingSuiteLink = true;
                            // The second pass runs from the rewound position with
                            // searchingSuiteLink set.
                            retVal = LoadDataRecord(inDataInfo, index);
                            // No highrise records from the second pass, so the original unit, the
                            // secondary number, its numeric form and its length are put back,
                            // ste_punit is cleared, and suite-link mode ends.
                            if (Matcher.Matcher.m_RecordStack_2.HighriseCount == 0)
                            {
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.addrftrash, 0, CAccuParser.m_rAccuAddrRecord.punit, 0, 4);
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);

                                Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                                CAccuParser.m_rAccuAddrRecord.psnumAlen = CAccuParser.m_rAccuAddrRecord.ste_psnumAlen;
                                Array.Clear(CAccuParser.m_rAccuAddrRecord.ste_punit, 0, CAccuParser.m_rAccuAddrRecord.ste_punit.Length);

                                CAccuParser.m_rAccuAddrRecord.searchingSuiteLink = false;
                            }
                            else if (CAccuParser.m_rAccuAddrRecord.ste_psnumA[0] != 32 && CAccuParser.m_rAccuAddrRecord.ste_psnumA[0] != 0)
                            {
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumx, 0, 8);
                            }

                            // Cleared so that a later SuiteLinkSearchData call decides afresh
                            // whether to rebuild.
                            CAccuParser.m_rAccuAddrRecord.rebuild = false;
                        }
                    }
                    else
                        retVal = LoadAPOData(inDataInfo, index);

                    CAccuParser.m_rAccuAddrRecord.primarylkpType = 0;
                }
                else
                {

                    // With a block index present, jump straight to the block FindBlockIndex
                    // chooses instead of reading from the first block.
                    if (DataLayout.DataLayout.streetInfo.nstblkSize > 0)
                    {
                        b = FindBlockIndex();
                        // A primary number starting with the digit '0' always searches from the
                        // first block.
                        if (CAccuParser.m_rAccuAddrRecord.ppnumA[0] == 48 && b != 0)
                            b = 0;

                        if (b != 0)
                        {
                            // Turns the block size into the bytes left in the current block after
                            // the header counted in i, which the first seek skips.
                            DataLayout.DataLayout.streetInfo.nBlockSize -= i;
                        }

                        // Each pass skips the rest of one block and reads the next block's flag
                        // byte and size with the same rule as above. For b equal to 2, the loop
                        // skips block 0, reads block 1's header, skips block 1's data and reads
                        // block 2's header, so the stream ends at block 2's data.
                        while (b > 0)
                        {
                            AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(DataLayout.DataLayout.streetInfo.nBlockSize, SeekOrigin.Current);
                            DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
                            if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4))
                            {
                                temp4 = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
                                DataLayout.DataLayout.streetInfo.nBlockSize = BitConverter.ToUInt16(temp4, 0);
                                if (DataLayout.DataLayout.streetInfo.nBlockSize > 2) DataLayout.DataLayout.streetInfo.nBlockSize -= 2;
                            }
                            else
                                DataLayout.DataLayout.streetInfo.nBlockSize = 0;

                            b--;
                        }
                    }

                    // The record counters restart for the block now positioned.
                    recPos = 0;
                    curRec = 0;

                    // Keeps calling the loaders until one returns true. Ending the loop depends
                    // only on what they return.
                    while (!retVal)
                    {
                        if (inDataInfo.custMilitaryZP == 0)
                        {
                            long m_dwMarkPos = AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position;
                            tempBitInfo[0] = DataLayout.DataLayout.streetInfo.bitInfo[0];
                            retVal = LoadDataRecord(inDataInfo, index);

                            Matcher.Matcher.SuiteLinkSearchData();
                            if (CAccuParser.m_rAccuAddrRecord.rebuild)
                            {
                                AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(m_dwMarkPos - AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position, SeekOrigin.Current);

                                DataLayout.DataLayout.streetInfo.bitInfo[0] = tempBitInfo[0];
                                Array.Clear(charsNumX, 0, charsNumX.Length);
                                System.Text.Encoding.ASCII.GetBytes(CAccuParser.m_rAccuAddrRecord.punit, 0, 4, charsNumX, 0);
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_punit, 0, CAccuParser.m_rAccuAddrRecord.punit, 0, 4);
                                System.Text.Encoding.ASCII.GetChars(charsNumX, 0, 4, CAccuParser.m_rAccuAddrRecord.addrftrash, 0);


                                Array.Clear(charsNumX, 0, charsNumX.Length);
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumA, 0, charsNumX, 0, 8);
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);
                                Array.Copy(charsNumX, 0, CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, 8);

                                Array.Clear(charsNumX, 0, charsNumX.Length);
                                keyLen = 0;
                                addrKeyInxAcc = 0;
                                for (addrKeyInxAcc = 0; addrKeyInxAcc < 8; addrKeyInxAcc++)
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] >= 48 && CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] <= 57)
                                    {
                                        charsNumX[keyLen++] = CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc];
                                    }
                                }
                                if (keyLen != 0)
                                {
                                    pSlen = Int32.Parse(System.Text.Encoding.ASCII.GetString(charsNumX, 0, (int)keyLen));
                                    CAccuParser.m_rAccuAddrRecord.ste_psnumN = BitConverter.GetBytes(pSlen);
                                }

                                Array.Clear(charsNumX, 0, charsNumX.Length);
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumN, 0, charsNumX, 0, 4);
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                                Array.Copy(charsNumX, 0, CAccuParser.m_rAccuAddrRecord.ste_psnumN, 0, 4);

                                Array.Clear(charsNumX, 0, charsNumX.Length);
                                charsNumX[0] = Convert.ToByte(CAccuParser.m_rAccuAddrRecord.psnumAlen);
                                CAccuParser.m_rAccuAddrRecord.psnumAlen = CAccuParser.m_rAccuAddrRecord.ste_psnumAlen;
                                CAccuParser.m_rAccuAddrRecord.ste_psnumAlen = Convert.ToInt16(charsNumX[0]);

                                CAccuParser.m_rAccuAddrRecord.searchingSuiteLink = true;

                                // This path also rebuilds psnumdesc to match the swapped psnumA.
                                // The original descriptor is saved in ste_psnumdesc first, so it
                                // can be put back.
                                Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumdesc, 0, CAccuParser.m_rAccuAddrRecord.ste_psnumdesc, 0, CAccuParser.m_rAccuAddrRecord.ste_psnumdesc.Length);

                                keyLen = 0;
                                addrKeyInxAcc = 0;
                                // Maps each of the eight characters to a class letter. A
                                // CharId_Table value of 2 gives 'N' and a value of 1 gives 'A';
                                // '-' gives 'D', a slash or backslash gives 'F', a space or NUL
                                // gives 'S', and anything else gives 'A'. For example, "-"
                                // followed by seven spaces gives "DSSSSSSS" when the table returns
                                // neither 1 nor 2 for those characters.
                                for (addrKeyInxAcc = 0; addrKeyInxAcc < 8; addrKeyInxAcc++)
                                {
                                    if (DataLayout.DataLayout.CharId_Table[CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc]] == 2)
                                        CAccuParser.m_rAccuAddrRecord.psnumdesc[keyLen++] = 'N';
                                    else if (DataLayout.DataLayout.CharId_Table[CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc]] == 1)
                                        CAccuParser.m_rAccuAddrRecord.psnumdesc[keyLen++] = 'A';
                                    else if (CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] == '-')
                                        CAccuParser.m_rAccuAddrRecord.psnumdesc[keyLen++] = 'D';
                                    else if (CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] == '/' || CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] == '\\')
                                        CAccuParser.m_rAccuAddrRecord.psnumdesc[keyLen++] = 'F';
                                    else if (CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] == ' ' || CAccuParser.m_rAccuAddrRecord.psnumA[addrKeyInxAcc] == 0)
                                        CAccuParser.m_rAccuAddrRecord.psnumdesc[keyLen++] = 'S';
                                    else
                                        CAccuParser.m_rAccuAddrRecord.psnumdesc[keyLen++] = 'A';
                                }

                                retVal = LoadDataRecord(inDataInfo, index);
                                if (Matcher.Matcher.m_RecordStack_2.HighriseCount == 0)
                                {
                                    Array.Copy(CAccuParser.m_rAccuAddrRecord.addrftrash, 0, CAccuParser.m_rAccuAddrRecord.punit, 0, 4);
                                    Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8);

                                    Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumN, 0, CAccuParser.m_rAccuAddrRecord.psnumN, 0, 4);
                                    // Besides the fields the first path restores, this path also
                                    // puts back the descriptor and clears sSecondaryLow in
                                    // recData.
                                    Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumdesc, 0, CAccuParser.m_rAccuAddrRecord.psnumdesc, 0, 8);
                                    CAccuParser.m_rAccuAddrRecord.psnumAlen = CAccuParser.m_rAccuAddrRecord.ste_psnumAlen;
                                    Array.Clear(CAccuParser.m_rAccuAddrRecord.ste_punit, 0, CAccuParser.m_rAccuAddrRecord.ste_punit.Length);

                                    CAccuParser.m_rAccuAddrRecord.searchingSuiteLink = false;
                                    AddrMem.AddrMem.recData.sSecondaryLow = "";
                                }
                                else if (CAccuParser.m_rAccuAddrRecord.ste_psnumA[0] != 32 && CAccuParser.m_rAccuAddrRecord.ste_psnumA[0] != 0)
                                {
                                    Array.Copy(CAccuParser.m_rAccuAddrRecord.ste_psnumA, 0, CAccuParser.m_rAccuAddrRecord.psnumx, 0, 8);
                                }

                                CAccuParser.m_rAccuAddrRecord.rebuild = false;
                            }

                        }
                        else
                            retVal = LoadAPOData(inDataInfo, index);
                    }
                }

                // A relative seek by the difference, which puts the stream back at
                // tabPos_beforeJump whichever path ran.
                AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Seek(tabPos_beforeJump - AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position, SeekOrigin.Current);
            }
            catch (Exception e)
            {
                // Logs the message, the current inputs and the stack trace at debug level.
                // Execution then falls through to return true.
                log.Debug("GetComData() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("GetComData() " + e.StackTrace + "\r\n");
            }
            return (true);
        }
    }
}
