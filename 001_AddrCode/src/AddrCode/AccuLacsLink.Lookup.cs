using System;
using System.IO;
using System.Text;
using AddrCode.ACommon;
using AddrCode.Parser;

namespace AddrCode
{
    /// <summary>
    /// The LACSLink and RDI lookups that CassProcess and AZGetRDI call, and the file readers
    /// of the LACSLink walk in Clks01C0 / GetRvIdx.
    ///
    /// llk.hs1 - llk.hs6 and llk.hsa (iFsClks[0..6]) are byte tables: a 4-byte window of the
    /// hash (high byte first) modulo the file length is the offset of the byte read.
    /// llk_rv9.dat records (22 bytes): bytes 0-9 primary number, 10-17 secondary number,
    /// 18-21 the record number (high byte first) of the street in llk_nam.dat, whose records are
    /// 40 bytes: pre-directional(2) street(28) suffix(4) post-directional(2) carrier route(4).
    /// </summary>
    public partial class AccuLacsLink
    {
        /// <summary>Slots of MemFiles.</summary>
        public enum luData
        {
            LacsHsl = 0,
            LacsStrName = 1,
            LacsLeftRite = 2,
            LacsMatchKey = 3,
            LacsRv9Idx = 4,
            LacsRv9Dat = 5
        }

        public const int NamRecLen = 40;

        /// <summary>The next hash in the chain: SHA-1 of the first len bytes of src.</summary>
        public static void GetNewSha(byte[] src, int len, ref byte[] dst)
        {
            CreateRdiSha1(src, dst, len);
        }

        /// <summary>Keeps the read index inside the 40-byte hash window.</summary>
        public static void getindexValue(ref int idx, int step)
        {
            // step is not read. 37 becomes 1, 0 becomes 36 and -1 becomes 35; the result always
            // lies in 1..36.
            if (idx < 1 || idx > 36) idx = 1 + ((idx - 1) % 36 + 36) % 36;
        }

        /// <summary>Reads the table byte of hash window pd from table slot.</summary>
        public static void GetHashByteFromFiles(byte[] pd, ref byte[] pe, int slot)
        {
            FileStream fs = iFsClks[slot];
            pe[0] = 0;
            // A missing or empty table makes the byte read as 0.
            if (fs == null || fs.Length == 0) return;
            // The bytes 01 02 03 04 give 16909060; the uint cast keeps the high bit of pd[0].
            uint v = (uint)(pd[0] << 24 | pd[1] << 16 | pd[2] << 8 | pd[3]);
            fs.Seek(v % fs.Length, SeekOrigin.Begin);
            pe[0] = (byte)fs.ReadByte();
        }

        /// <summary>Expands a 22-byte llk_rv9.dat record into the AccuOtLayout record outData.</summary>
        public static void GetUnCompressAddress(byte[] rec, ref byte[] outData)
        {
            Array.Copy(rec, 0, outData, AccuOtLayout.otPrimaryLoc, 10);
            Array.Copy(rec, 10, outData, AccuOtLayout.otSecyLoc, 8);
            uint n = (uint)(rec[18] << 24 | rec[19] << 16 | rec[20] << 8 | rec[21]);
            byte[] nam = new byte[NamRecLen];
            // Record n covers bytes n*40 to n*40+39. When it lies past the end, the street fields
            // of outData are left unchanged.
            if (MemFiles[8] != null && (n + 1) * NamRecLen <= MemFiles[8].Length)
            {
                MemFiles[8].Seek(n * NamRecLen, SeekOrigin.Begin);
                MemFiles[8].Read(nam, 0, NamRecLen);
                Array.Copy(nam, 0, outData, AccuOtLayout.otPreDirLoc, 2);
                Array.Copy(nam, 2, outData, AccuOtLayout.otStreetLoc, 28);
                Array.Copy(nam, 30, outData, AccuOtLayout.otSuffixLoc, 4);
                Array.Copy(nam, 34, outData, AccuOtLayout.otPostDirLoc, 2);
                Array.Copy(nam, 36, outData, AccuOtLayout.otCrrtLoc, 4);
            }
            // The move type and flags are written even when the name record is not read.
            outData[AccuOtLayout.otMoveLoc] = (byte)'S';
            outData[AccuOtLayout.otFlagLoc] = (byte)' ';
            outData[AccuOtLayout.otFlagLoc + 1] = (byte)' ';
        }

        /// <summary>
        /// Judges the decoded record against the new ZIP+4 in q11: Address is 2 when it has a
        /// secondary number (kept as the latest), 1 when it has none (kept for checking). With
        /// checkSecondary the record is valid only when its secondary number is the parsed one or
        /// the input had none.
        /// </summary>
        public static bool GetAddressInfo(byte[] q11, ref byte[] outData, bool checkSecondary, bool strict)
        {
            // A blank, NUL or '0' first byte means the record has no secondary number.
            bool hasSec = outData[AccuOtLayout.otSecyLoc] != ' ' && outData[AccuOtLayout.otSecyLoc] != 0 && outData[AccuOtLayout.otSecyLoc] != '0';
            // Address is set before the checkSecondary test, so unchecked calls update it too.
            Address = hasSec ? 2 : 1;
            if (!checkSecondary) return true;
            string inSec = Encoding.ASCII.GetString(CAccuParser.m_rAccuAddrRecord.psnumA).Trim('\0', ' ');
            // Leading zeros are dropped from the record only: "00000012" matches an input of "12"
            // but not "012".
            string sec = Encoding.ASCII.GetString(outData, AccuOtLayout.otSecyLoc, 8).Trim('\0', ' ').TrimStart('0');
            // With no input secondary the record is valid, unless strict is set and the record has
            // one.
            if (inSec.Length == 0) return !strict || !hasSec;
            return sec == inSec;
        }

        private static string Words(byte[] b, int pos, int len)
        {
            return Encoding.ASCII.GetString(b, pos, len).Trim('\0', ' ');
        }

        private static bool InStrNameList(string name)
        {
            if (MemFiles[1] == null || name.Length == 0) return false;
            MemFiles[1].Seek(0, SeekOrigin.Begin);
            // leaveOpen keeps MemFiles[1] usable; the list is read again from the start on every
            // call.
            StreamReader sr = new StreamReader(MemFiles[1], Encoding.ASCII, false, 1024, true);
            string l;
            while ((l = sr.ReadLine()) != null)
                if (l.Trim().Equals(name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>
        /// True when the matched record may need a LACSLink conversion: a rural route or
        /// highway contract record, or a street named in llk_strname.txt.
        /// </summary>
        public static bool CheckLLK_StrName(DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            if (iFsClks[0] == null) return false;
            // A record of type 'R' always qualifies.
            if (rec.rec_type[0] == (byte)'R') return true;
            return InStrNameList(Words(rec.str_name, 0, 28));
        }

        /// <summary>The same test on the input address line, for an address that was not matched.</summary>
        public static bool CheckLLK_InStrName(DataLayout.DataLayout.ACCU_INREC inRec)
        {
            if (iFsClks[0] == null) return false;
            string name = CAccuTools.CAccuTools.CharArrayToString(CAccuParser.m_rAccuAddrRecord.ppnam).Trim();
            // The prefixes are matched with case on the parsed name.
            if (name.StartsWith("RR ") || name.StartsWith("HC ") || name.StartsWith("RURAL ROUTE") || name.StartsWith("HIGHWAY CONTRACT")) return true;
            return InStrNameList(name);
        }

        /// <summary>
        /// LACSLink conversion: the SHA of the ZIP and the built address line is walked through
        /// the hash tables to the new ZIP+4 and its address. On a conversion the record holds the
        /// new address with its delivery point and eLOT, lacs_status 'A' and return code "A ";
        /// otherwise return code "00" unless the walk set "14" (found, cannot convert).
        /// </summary>
        public static void Dphs1Xc0(byte[] zip, ref DataLayout.DataLayout.ACCU_ADDR_REC rec, int mode)
        {
            byte[] address = new byte[50];
            byte[] empd = new byte[55];
            byte[] sha = new byte[20];
            byte[] q11 = new byte[11];
            BuildAddressLine(ref address);
            // The key is 55 bytes: the ZIP(5) and then the 50-byte address line.
            Array.Copy(zip, 0, empd, 0, 5);
            Array.Copy(address, 0, empd, 5, 50);
            CreateSha1(empd, sha, 0);
            returnCode[0] = (byte)' ';
            returnCode[1] = (byte)' ';
            rec.lacs_returnCode[0] = (byte)' ';
            rec.lacs_returnCode[1] = (byte)' ';
            // A conversion also needs a nonzero first byte in q11.
            bool converted = Clks01C0(sha, ref q11, ref rec) && q11[0] != 0;
            if (converted)
            {
                rec.lacs_status[0] = (byte)'A';
                rec.lacs_indicator = 'Y';
                rec.lacs_returnCode[0] = (byte)'A';
                rec.lacs_returnCode[1] = (byte)' ';
                // the delivery point (with its check digit) and eLOT of the new address
                Matcher.Matcher.FindElot(ref rec);
            }
            else if (!(rec.lacs_returnCode[0] == '1' && rec.lacs_returnCode[1] == '4'))
            {
                rec.lacs_returnCode[0] = (byte)'0';
                rec.lacs_returnCode[1] = (byte)'0';
            }
        }

        /// <summary>
        /// Residential delivery indicator: the ZIP+4 (with the delivery point, when given, the
        /// 11-digit key in R11, else the 9-digit key in R9) is looked up in the RDI bit table.
        /// 'Y' residential, 'N' not; left as is when the table is not open.
        /// </summary>
        public static void RdiXc0(ref DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            // Two digits in DPB give the 11-digit key, for example "12345" + "6789" + "01".
            bool eleven = rec.DPB[0] >= '0' && rec.DPB[0] <= '9' && rec.DPB[1] >= '0' && rec.DPB[1] <= '9';
            FileStream table = eleven ? MemFiles[10] : MemFiles[9];
            // With no table open, Rdi is left as it was.
            if (table == null) return;
            byte[] key = new byte[eleven ? 11 : 9];
            Array.Copy(rec.zip_code, 0, key, 0, 5);
            Array.Copy(rec.addon_low, 0, key, 5, 4);
            if (eleven) Array.Copy(rec.DPB, 0, key, 9, 2);
            rec.Rdi = AccuDPV.AccuDPV.InTable(table, key) ? (byte)'Y' : (byte)'N';
        }
    }
}
