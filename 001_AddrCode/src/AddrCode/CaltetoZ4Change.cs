/*
 * Checks whether a ZIP+4 pair has a change entry, using tables loaded once by Open and a two-level
 * cache held in static fields. VerifyZP4Change validates and parses the digits. It reloads the
 * IDX.27 slice for the ZIP's first digit, and the 26-byte-per-add-on bitmap block for its first
 * three digits, only when these differ from the previous call. It then tests one bit and, if that
 * bit is set, scans z4data for the add-on and returns the stored byte. Open must run before any
 * lookup, and results depend on state left by earlier calls.
 */
using System;
using System.IO;
using AddrCode.AddrMem;
using AddrCode.ACommon;

namespace AddrCode
{
#pragma warning disable 169
#pragma warning disable 168
#pragma warning disable 162
    public static class CaltetoZ4Change
    {
        public static int zp3 = 0;
        public static int zipcode = 0;
        public static int zplast2digit = 0;
        public static int zip4 = 0;
        public static int result_qt = 0;
        public static int result_rm = 0;
        /// <summary>
        /// Three-byte entry per five-digit ZIP at (zipcode - 1) * 3, read as a 24-bit index of
        /// three-byte z4data records.
        /// </summary>
        public static byte[] zpindx = new byte[300000];
        /// <summary>
        /// Four-byte start offset into z3Data for each three-digit prefix, at (prefix - 1) * 4.
        /// </summary>
        public static byte[] zp3indx = new byte[4000];
        /// <summary>
        /// Eight bytes per leading digit 0 to 9: a start offset into IDX.27 followed by the number
        /// of bytes to read.
        /// </summary>
        public static byte[] zp1indx= new byte[80];
        /// <summary>
        /// 260000 bytes gives 10000 rows of 26 bytes, one row per add-on value 0000 to 9999, each
        /// row holding 208 bits.
        /// </summary>
        public static byte[] zp4data = new byte[260000];
        public static byte[] z4data = new byte[1];
        public static byte[] z3Data = new byte[1];
        /// <summary>
        /// First three ZIP digits of the previous call; as zero bytes at start it never matches an
        /// ASCII digit, so the first call always loads both levels.
        /// </summary>
        public static byte[] preZp3 = new byte[3];
        /// <summary>
        /// Set by Open: 1 when IDX.27 was opened, 2 when it was missing; lookups proceed only on 1.
        /// </summary>
        public static byte z4ChangeData = 0;
        //AZIP + 4 CHANGE VERIFICATION
        public static int VerifyZP4Change(byte[] zip, byte[] zp4)//z4change
        {

            if (AddrMem.AddrMem.m_z4ChangeValue == 0)
                return 0;
            if (z4ChangeData != 1)
                return 0;
            if (!VerifyData(zip, zp4))
                return 0;

            byte[] bytedata = new byte[4];
            int startNum = 0;
            int endNum = 0;
            int ipos = 0;

            zp3 = Int16.Parse(System.Text.Encoding.ASCII.GetString(zip, 0, 3));
            zplast2digit = Int16.Parse(System.Text.Encoding.ASCII.GetString(zip, 3, 2));
            zipcode = Int32.Parse(System.Text.Encoding.ASCII.GetString(zip, 0, 5));
            zip4 = Int32.Parse(System.Text.Encoding.ASCII.GetString(zp4, 0, 4));


            // Each last-two-digit value owns two bits of the row; for 45, 90 / 8 gives byte 11 and
            // bit 2.
            result_qt = Math.DivRem(zplast2digit * 2, 8, out result_rm);

            // Both cache checks compare against the previous call's ZIP because preZp3 is
            // overwritten only after them.
            if (zip[0] != preZp3[0])
            {

                Array.Copy(zp1indx, (zip[0] - 48) * 8, bytedata, 0, 4);
                startNum = BitConverter.ToInt32(bytedata, 0);

                Array.Copy(zp1indx, ((zip[0] - 48) * 8) + 4, bytedata, 0, 4);
                endNum = BitConverter.ToInt32(bytedata, 0);

                AddrMem.AddrMem.iAZZ4ChangeFs[0].Seek(0, SeekOrigin.Begin);
                AddrMem.AddrMem.iAZZ4ChangeFs[0].Seek(startNum, SeekOrigin.Begin);

                // The second index value is a byte count, so z3Data holds exactly the slice for
                // this leading digit.
                z3Data = new byte[endNum];
                z3Data = AddrMem.AddrMem.iAZZ4ChangeFr[0].ReadBytes(endNum);
            }

            if (CytaLixCommon.CompareBytes(zip, 0, preZp3, 0, 3) != 0)
            {
                Array.Copy(zp3indx, (zp3 - 1) * 4, bytedata, 0, 4);
                startNum = BitConverter.ToInt32(bytedata, 0);
                // A stored offset of 1 is treated as the start of the slice.
                if (startNum == 1)
                    startNum = 0;
                Array.Copy(z3Data, startNum, zp4data, 0, zp4data.Length);
            }

            bytedata[0] = zp4data[(zip4 * 26) + result_qt];
            Array.Copy(zip, 0, preZp3, 0, 3);


            if (CytaLixCommon.BitIsOn(bytedata, result_rm))
            {
                Array.Clear(bytedata, 0, bytedata.Length);

                // The buffer was cleared so its fourth byte stays zero and the three copied bytes
                // form a 24-bit value; multiplying by 3 turns the record index into a byte offset.
                Array.Copy(zpindx, (zipcode - 1) * 3, bytedata, 0, 3);
                startNum = BitConverter.ToInt32(bytedata, 0);
                startNum = startNum * 3;
                int ilen = zp4data.Length;
                bytedata = BitConverter.GetBytes(zip4);

                while (true)
                {
                    // Each z4data record is three bytes: the two low bytes of the add-on as
                    // BitConverter lays them out, then the value returned on a match.
                    if (bytedata[0] == z4data[startNum] && bytedata[1] == z4data[startNum + 1])
                    {
                        return z4data[startNum + 2];
                    }
                    startNum += 3;
                    ipos += 1;
                    if (startNum == zp4data.Length)
                        return 0;
                }
            }
            return 0;
        }

        public static void Open()
        {
            string fs;

            // IDX.27 stays open for the per-digit seeks made by lookups, while the other two files
            // are read whole and closed.
            fs = AddrMem.AddrMem.m_sDataLocation + "IDX.27";

            if (File.Exists(fs))
            {
                AddrMem.AddrMem.iAZZ4ChangeFs[0] = new FileStream(fs, FileMode.Open, FileAccess.Read, FileShare.Read);
                AddrMem.AddrMem.iAZZ4ChangeFr[0] = new BinaryReader(AddrMem.AddrMem.iAZZ4ChangeFs[0]);
                z4ChangeData = 1;
            }
            else
                z4ChangeData = 2;

            fs = AddrMem.AddrMem.m_sDataLocation + "IDX.28";

            if (File.Exists(fs))
            {
                FileStream AZZ4Fs = new FileStream(fs, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader AZZ4Fr = new BinaryReader(AZZ4Fs);

                // IDX.28 holds the three index tables back to back: 80, 4000 and 300000 bytes.
                zp1indx = AZZ4Fr.ReadBytes(80);
                zp3indx = AZZ4Fr.ReadBytes(4000);
                zpindx = AZZ4Fr.ReadBytes(zpindx.Length);

                AZZ4Fs.Close();
                AZZ4Fr.Close();
            }

            fs = AddrMem.AddrMem.m_sDataLocation + "IDX.29";


            if (File.Exists(fs))
            {
                FileStream AZZ4Fs = new FileStream(fs, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader AZZ4Fr = new BinaryReader(AZZ4Fs);
                // IDX.29 is read into memory in full, sized from the stream length.
                z4data = new byte[AZZ4Fs.Length];
                z4data = AZZ4Fr.ReadBytes(z4data.Length);

                AZZ4Fs.Close();
                AZZ4Fr.Close();
            }
        }

        public static bool VerifyData(byte[] zip, byte[] zp4)
        {

            // zip must hold at least 5 bytes and zp4 at least 4, each an ASCII digit (48 to 57).
            for (Int16 i = 0; i < 5; i++)
            {
                if (zip[i] < 48 || zip[i] > 57)
                    return false;
            }

            for (Int16 i = 0; i < 4; i++)
            {
                if (zp4[i] < 48 || zp4[i] > 57)
                    return false;
            }
            return true;
        }
    }
}
