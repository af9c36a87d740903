using System;
using System.IO;
using System.Text;
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.Parser;

namespace AddrCode.DataDecom
{
    /// <summary>
    /// The soundex lookup and the record decoders of the street tables.
    ///
    /// Soundex entries (sndxTblInfo.sndxData, read by GetFinanceData) are 6 bytes each: the
    /// soundex id (first letter and a 2-byte code, as GetSoundxID builds it) and the 3-byte
    /// offset of the street's compressed data, counted from the end of the finance header.
    ///
    /// House number records (8 bytes, in streetInfo.compData): byte 0 flags (as LoadDataRecord
    /// reads them; bit 3 here: the range holds one side only, the side of its low number),
    /// bytes 1-2 the low house number (low byte first), byte 3 the range width (high = low +
    /// width), byte 4 the street index, byte 5 the firm index, bytes 6-7 the add-on index in
    /// zp4data ("  " for none).
    ///
    /// Street entries (streetInfo.streetData, nStRecSize bytes each): byte 0 pre-directional
    /// code, byte 1 post-directional code (DirectionalDecomp), byte 2 suffix slot in
    /// AddrMem.sSuffixTable, byte 5 record type, bytes 6-9 carrier route, bytes 10-12 the offset
    /// of the street name in the street name file (iAZCassFs[1]: a length byte counting 2 more
    /// than the name, then the name).
    /// </summary>
    public static partial class DataDecom
    {
        /// <summary>
        /// Finds the soundex id in the soundex entries of the current finance area and sets
        /// sndxInfo.comOffset to the street's compressed data. A perfect name hit is flagged in
        /// streetInfo.PerfectStreetNameIsFound. False when the id is not there.
        /// </summary>
        public static bool GetStdSndxData(ref byte[] sndxNumber, byte[] name, DataLayout.DataLayout.AccuInputData inDataInfo, short lkpType)
        {
            byte[] data = DataLayout.DataLayout.sndxTblInfo.sndxData;
            if (data == null) return false;
            for (int i = 0; i + 6 <= data.Length; i += 6)
            {
                if (data[i] == sndxNumber[0] && data[i + 1] == sndxNumber[1] && data[i + 2] == sndxNumber[2])
                {
                    // The offset is three bytes, low byte first. For example, bytes 0x10, 0x27,
                    // 0x00 give 10000. The loop stops at the last whole 6-byte entry, so trailing
                    // bytes are ignored.
                    DataLayout.DataLayout.sndxInfo.comOffset = data[i + 3] | (data[i + 4] << 8) | (data[i + 5] << 16);
                    // Only the low byte of the offset is kept in cmoffset.
                    DataLayout.DataLayout.sndxInfo.cmoffset[0] = data[i + 3];
                    // This copies all four bytes of comOffset, in machine byte order, so
                    // lastBlkOffset must hold at least 4 bytes.
                    Array.Copy(BitConverter.GetBytes(DataLayout.DataLayout.sndxInfo.comOffset), 0, DataLayout.DataLayout.sndxInfo.lastBlkOffset, 0, 4);
                    // Only lookup type 0 sets the flag. Nothing here clears it.
                    if (lkpType == 0) DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound = 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Reverse lookup: the street of a ZIP+4 record lies at the record's own offset.</summary>
        public static bool GetStdSndxData(DataLayout.DataLayout.AccuRev9 rv)
        {
            DataLayout.DataLayout.sndxInfo.comOffset = 0;
            return true;
        }

        /// <summary>Decodes one 8-byte house number record into AddressInfo.</summary>
        public static bool GetAddress(byte[] rec, ref short pos)
        {
            // A null or short record returns false before any state is touched.
            if (rec == null || rec.Length < 8) return false;
            byte[] flags = { rec[0] };
            // For example, bytes 0x2C, 0x01 give low 300. A width byte of 10 then gives high 310.
            int low = rec[1] | (rec[2] << 8);
            int width = rec[3];
            DataLayout.DataLayout.AddressInfo.primaryData = 1;
            DataLayout.DataLayout.AddressInfo.secondaryData = 0;
            string sLow = low.ToString();
            // pri_Num_Addr is always 4 bytes. Shorter numbers are padded on the right, and longer
            // ones are cut, so 12345 becomes "1234".
            DataLayout.DataLayout.AddressInfo.pri_Num_Addr = Encoding.ASCII.GetBytes(sLow.PadRight(4).Substring(0, 4));
            // The range is kept in statics for UpdateAddrRec, so that call must follow GetAddress
            // for the same record.
            curLow = sLow;
            curHigh = (low + width).ToString();
            // With bit 3 set, an odd low gives 'O' and an even low gives 'E'; for example, 301
            // gives 'O'. Otherwise 'B' marks both sides.
            curSide = CytaLixCommon.BitIsOn(flags, 3) ? (low % 2 == 1 ? (byte)'O' : (byte)'E') : (byte)'B';
            pos += 8;
            return true;
        }

        private static string curLow = "", curHigh = "";
        private static byte curSide = (byte)'B';

        /// <summary>Puts the range decoded by GetAddress into the candidate record.</summary>
        public static void UpdateAddrRec(ref DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            // "300" becomes "0000000300". Fill then pads or cuts it to the field's length.
            Fill(rec.prim_low, curLow.PadLeft(10, '0'));
            Fill(rec.prim_high, curHigh.PadLeft(10, '0'));
            rec.prim_code[0] = curSide;
        }

        /// <summary>
        /// Fills the street fields of the candidate from street entry index: directionals,
        /// suffix, carrier route, street name, and the ZIP, finance and last line key of the
        /// current finance area.
        /// </summary>
        public static void BuildStreetRec(int index, ref DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            int size = DataLayout.DataLayout.streetInfo.nStRecSize;
            byte[] sd = DataLayout.DataLayout.streetInfo.streetData;
            // A zero record size or an index past the table leaves rec untouched.
            if (size <= 0 || (index + 1) * size > sd.Length) return;
            int p = index * size;
            // These are blanked first because DirectionalDecomp leaves the field as it is for code
            // 0 or an unknown code.
            Fill(rec.pre_dir, "");
            Fill(rec.post_dir, "");
            DirectionalDecomp(new byte[] { sd[p] }, ref rec.pre_dir);
            DirectionalDecomp(new byte[] { sd[p + 1] }, ref rec.post_dir);
            int suf = sd[p + 2];
            // Suffix table entries are 6 bytes, and the suffix is bytes 2-5 of the entry. For
            // example, slot 3 copies bytes 20-23. Slot 0 means no suffix.
            if (suf > 0 && AddrMem.AddrMem.sSuffixTable.Length >= suf * 6 + 6)
                Array.Copy(AddrMem.AddrMem.sSuffixTable, suf * 6 + 2, rec.suffix, 0, 4);
            else
                Fill(rec.suffix, "");
            Array.Copy(sd, p + 6, rec.carr_rt, 0, 4);
            Fill(rec.str_name, "");
            int name = sd[p + 10] | (sd[p + 11] << 8) | (sd[p + 12] << 16);
            System.IO.FileStream names = AddrMem.AddrMem.iAZCassFs[1];
            // An offset at or past the end of the name file leaves the name blank.
            if (names != null && name < names.Length)
            {
                names.Seek(name, SeekOrigin.Begin);
                // A length byte of 12 means 10 name bytes. At end of file ReadByte gives -1, so
                // len is -3 and nothing is read. The name is capped at 28 bytes.
                int len = names.ReadByte() - 2;
                if (len > 0) names.Read(rec.str_name, 0, Math.Min(len, 28));
            }
            // Only the first six bytes, the first key gathered by GetCompressDataOffset, are used.
            Array.Copy(DataLayout.DataLayout.sndxInfo.finNum, 0, rec.finance, 0, 6);
            Array.Copy(DataLayout.DataLayout.sndxInfo.inPLLKey, 0, rec.last_line, 0, 6);
            Fill(rec.zip_code, FinanceAreaZip());
        }

        /// <summary>
        /// The ZIP of the finance area being searched: the first city-state entry whose street
        /// table and offset (GetCompressDataOffset) are the current ones; else the input ZIP.
        /// </summary>
        private static string FinanceAreaZip()
        {
            foreach (DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT z in AddrMem.AddrMem.Get_ZipCode_Struct)
            {
                if (z.output_financenum == null || z.output_financenum[0] != DataLayout.DataLayout.sndxInfo.tblNum) continue;
                uint offset = BitConverter.ToUInt32(z.output_financenum, 1);
                // An offset of 1 counts as 0 here too, so it compares equal to sndxOffset as
                // GetCompressDataOffset stored it.
                if ((offset == 1 ? 0 : offset) == DataLayout.DataLayout.sndxInfo.sndxOffset)
                    return BitConverter.ToInt32(z.output_zipcode, 0).ToString("D5");
            }
            return Encoding.ASCII.GetString(AccuCityStateParse.AccuCityStateParse.inZipCode, 0, 5);
        }

        /// <summary>The record type letter of a street entry type byte (a letter is kept as is).</summary>
        public static void GetRecordType(byte[] typeByte, ref byte[] recType, ref DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            byte t = typeByte[0];
            // Any byte that is not 'A'-'Z', 0 included, gives 'S'.
            recType[0] = (t >= (byte)'A' && t <= (byte)'Z') ? t : (byte)'S';
        }

        /// <summary>True when the number description holds anything but digits.</summary>
        public static bool FindNonNumeric(char[] desc)
        {
            foreach (char c in desc)
            {
                // 'N' marks a digit position, spaces are ignored, and a NUL ends the description.
                // An empty array gives false.
                if (c == '\0') break;
                if (c != 'N' && c != ' ') return true;
            }
            return false;
        }

        /// <summary>
        /// Block index entries (4 bytes each in streetInfo.streetBlock): the lowest house number
        /// of the block (3 bytes) and the block's record count. LoadBlockIndex keeps the count.
        /// </summary>
        public static void LoadBlockIndex()
        {
            DataLayout.DataLayout.streetInfo.nblockCnt = DataLayout.DataLayout.streetInfo.nstblkSize;
        }

        /// <summary>The block whose lowest house number is the highest not above the parsed number.</summary>
        public static short FindBlockIndex()
        {
            int n;
            string num = Encoding.ASCII.GetString(CAccuParser.m_rAccuAddrRecord.ppnumN).Trim('\0', ' ');
            // A number that does not parse, such as an empty or alphanumeric one, falls back to
            // block 0.
            if (!int.TryParse(num, out n)) return 0;
            short best = 0;
            byte[] b = DataLayout.DataLayout.streetInfo.streetBlock;
            for (short i = 0; i < DataLayout.DataLayout.streetInfo.nstblkSize && i * 4 + 3 < b.Length; i++)
            {
                int low = b[i * 4] | (b[i * 4 + 1] << 8) | (b[i * 4 + 2] << 16);
                // The loop never breaks, so with lows 1, 100 and 500 and number 250 it picks block
                // 1. If no low is at or below the number, it returns 0.
                if (low <= n) best = i;
            }
            return best;
        }

        /// <summary>
        /// StreetProcess: every house number record of the current street (its blocks, as
        /// LoadDataRecord walks them) goes with its street entry and add-on into outRec at the
        /// template's fields, as the batch path writes a coded address, and is appended with
        /// DbaseWrite.
        /// </summary>
        public static bool LoadStreetDataRecord(byte[] outRec, DataLayout.DataLayout.AccuInputData inDataInfo, short index)
        {
            // One blank input record serves for every output record.
            DataLayout.DataLayout.ACCU_INREC noInput = new DataLayout.DataLayout.ACCU_INREC();
            noInput.Init();
            // Reading starts at the stream's current position, so it must already be at the
            // street's first block.
            bool more = ReadBlock();
            while (more)
            {
                byte[] comp = DataLayout.DataLayout.streetInfo.compData;
                // ReadBlock sets nStartRec to 0 and sizes compData to nRecords * 8, so every
                // record of the block is written exactly once.
                for (int p = DataLayout.DataLayout.streetInfo.nStartRec * 8; p + 8 <= comp.Length; p += 8)
                {
                    byte[] r = new byte[8];
                    Array.Copy(comp, p, r, 0, 8);
                    DataLayout.DataLayout.ACCU_ADDR_REC rec = new DataLayout.DataLayout.ACCU_ADDR_REC();
                    rec.Init();
                    rec.Clear();
                    short pos = 0;
                    GetAddress(r, ref pos);
                    UpdateAddrRec(ref rec);
                    BuildStreetRec(r[4], ref rec);
                    int type = r[4] * DataLayout.DataLayout.streetInfo.nStRecSize + 5;
                    if (type < DataLayout.DataLayout.streetInfo.streetData.Length)
                        GetRecordType(new[] { DataLayout.DataLayout.streetInfo.streetData[type] }, ref rec.rec_type, ref rec);
                    // Add-on entries in zp4data are 20 bytes: low at 0-3, high at 4-7. For
                    // example, index 3 starts at byte 60.
                    int addon = BitConverter.ToUInt16(r, 6) * 20;
                    if (!(r[6] == 0x20 && r[7] == 0x20) && addon + 8 <= AddrMem.AddrMem.zp4data.Length)
                    {
                        Array.Copy(AddrMem.AddrMem.zp4data, addon, rec.addon_low, 0, 4);
                        Array.Copy(AddrMem.AddrMem.zp4data, addon + 4, rec.addon_high, 0, 4);
                    }
                    // outRec is reset to spaces before every record, so no field is carried over
                    // from the one before.
                    for (int i = 0; i < outRec.Length; i++) outRec[i] = DataLayout.DataLayout.SPACE;
                    BuildRecord.BuildRecord.UpdateRecord(rec, noInput, new DataLayout.DataLayout.AccuMatchingData(), ref outRec, AddrMem.AddrMem.Get_ZipCode_Struct, inDataInfo);
                    DataFile.DbaseWrite.WriteBuffer(outRec);
                }
                // The next block is read only when the block just read set its multi-block flag.
                more = DataLayout.DataLayout.streetInfo.nNextBlock > 0 && ReadBlock();
            }
            return true;
        }

        private static readonly string[] Directionals = { "  ", "N ", "S ", "E ", "W ", "NE", "NW", "SE", "SW" };

        /// <summary>The directional of code recData[0] (1 N, 2 S, 3 E, 4 W, 5 NE, 6 NW, 7 SE, 8 SW).</summary>
        public static void DirectionalDecomp(byte[] recData, ref byte[] dir)
        {
            int c = recData[0];
            // Code 0 or codes 9 and up leave dir unchanged.
            if (c <= 0 || c >= Directionals.Length) return;
            dir[0] = (byte)Directionals[c][0];
            dir[1] = (byte)Directionals[c][1];
        }

        /// <summary>Loads the ZIP+4 records of the reverse lookup's street into the stack.</summary>
        public static bool GetZP4Data(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.AccuRev9 rv, DataLayout.DataLayout.AccuInputData inDataInfo, int type)
        {
            return LoadZP4DataRecord(ref rec, rv, inDataInfo, (short)type);
        }

        /// <summary>Loads the alternate records of the reverse lookup's street into the stack.</summary>
        public static bool GetAlternateData(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.AccuRev9 rv, DataLayout.DataLayout.AccuInputData inDataInfo, int type)
        {
            return LoadAlternateDataRecord(ref rec, rv, inDataInfo, (short)type);
        }

        private static void Fill(char[] b, string s)
        {
            // The buffer length wins: a longer string is cut, and a shorter one is padded with
            // spaces.
            for (int i = 0; i < b.Length; i++) b[i] = i < s.Length ? s[i] : ' ';
        }

        private static void Fill(byte[] b, string s)
        {
            for (int i = 0; i < b.Length; i++) b[i] = i < s.Length ? (byte)s[i] : (byte)0x20;
        }
    }
}
