using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using AddrCode.ACommon;

namespace AddrCode.AccuDPV
{
    /// <summary>
    /// Delivery point validation. The DPV table (dph.hsa in the DPV folder) is a bit table:
    /// the SHA-1 of the delivery point key gives nine 4-byte probes, each probe a byte offset
    /// (its low 29 bits, masked to the file size) and a bit number (its high 3 bits). The key is
    /// in the table when all nine bits are set.
    /// </summary>
    public static class AccuDPV
    {
        private static SHA1 sha;
        private static MemoryStream shaData = new MemoryStream();
        private static FileStream dpvStream;

        public static void shaInit()
        {
            // Discards the previous key's bytes; without this, the hash would cover both keys.
            shaData.SetLength(0);
        }

        public static void shaUpdate(byte[] buffer, ulong size)
        {
            // Throws when size is larger than the buffer.
            shaData.Write(buffer, 0, (int)size);
        }

        /// <summary>Writes the 20-byte SHA-1 of the data given since shaInit into shaOut.</summary>
        public static void shaFinish(byte[] shaOut)
        {
            if (sha == null) sha = SHA1.Create();
            byte[] h = sha.ComputeHash(shaData.ToArray());
            Array.Copy(h, 0, shaOut, 0, Math.Min(h.Length, shaOut.Length));
        }

        /// <summary>The bit number of a probe: the high 3 bits of the 4 bytes.</summary>
        public static void ShaHashTable3Bites(ref byte[] three, byte[] value)
        {
            // 0xE5 gives 7. BitIsOn counts bit 7 as mask 0x01.
            three[0] = (byte)(value[0] >> 5);
        }

        /// <summary>The offset of a probe: the low 29 bits of the 4 bytes, high byte first.</summary>
        public static void ShaHashTable29Bites(ref byte[] twentyNine, byte[] value)
        {
            // 0x1F keeps the low 5 bits. 0xE5 0x01 0x02 0x03 gives offset 0x05010203.
            twentyNine[0] = (byte)(value[0] & 0x1F);
            twentyNine[1] = value[1];
            twentyNine[2] = value[2];
            twentyNine[3] = value[3];
        }

        public static void Open(string dpvLocation)
        {
            Close();
            // A null folder is read as "". A missing file leaves dpvStream null, so VerifyDPV
            // answers false with DPVA1 blank.
            string path = Path.Combine(dpvLocation ?? "", "dph.hsa");
            if (File.Exists(path)) dpvStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public static void Close()
        {
            if (dpvStream != null) dpvStream.Close();
            dpvStream = null;
        }

        /// <summary>The delivery point key: ZIP, add-on and the primary number, upper case.</summary>
        public static byte[] DeliveryPointKey(byte[] zip, byte[] addon, char[] primary)
        {
            string p = new string(primary).Trim('\0', ' ').ToUpperInvariant();
            // "12345" + "6789" + "12A". Throws when zip has fewer than 5 bytes or addon fewer than
            // 4.
            return Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(zip, 0, 5) + Encoding.ASCII.GetString(addon, 0, 4) + p);
        }

        /// <summary>The SHA-1 of a key, as the bit tables are probed with it.</summary>
        public static byte[] KeySha(byte[] key)
        {
            byte[] h = new byte[20];
            shaInit();
            shaUpdate(key, (ulong)key.Length);
            shaFinish(h);
            return h;
        }

        /// <summary>
        /// The SHA-1 of the record's delivery point (see VerifyDPV), kept in rec.sha_of_emdp for
        /// the DPV flag tables.
        /// </summary>
        public static byte[] DeliveryPointSha(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.RecordData recData)
        {
            // The input's primary number is preferred over the record's low number.
            char[] primary = string.IsNullOrEmpty(recData.sPrimaryLow) ? rec.prim_low : recData.sPrimaryLow.ToCharArray();
            rec.sha_of_emdp = KeySha(DeliveryPointKey(rec.zip_code, rec.addon_low, primary));
            return rec.sha_of_emdp;
        }

        /// <summary>True when the key's nine probe bits are all set in the table.</summary>
        public static bool InTable(FileStream table, byte[] key)
        {
            // An empty table returns false before any modulo by zero.
            if (table == null || table.Length == 0) return false;
            return InTableSha(table, KeySha(key));
        }

        private static bool InTableSha(FileStream table, byte[] h)
        {
            byte[] probe = new byte[4], three = new byte[1], off = new byte[4], one = new byte[1];
            for (int i = 0; i < 9; i++)
            {
                // The probes overlap: probe i reads hash bytes 2i to 2i+3, so probe 8 reads bytes
                // 16-19, the last of the 20.
                Array.Copy(h, i * 2, probe, 0, 4);
                ShaHashTable3Bites(ref three, probe);
                ShaHashTable29Bites(ref off, probe);
                // Offset 0x05010203 (83952131) in a 1000000-byte table gives 952131.
                long o = ((long)off[0] << 24 | (long)off[1] << 16 | (long)off[2] << 8 | off[3]) % table.Length;
                table.Seek(o, SeekOrigin.Begin);
                // The first short read or clear bit ends the test with false.
                if (table.Read(one, 0, 1) != 1 || !CytaLixCommon.BitIsOn(one, three[0])) return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the delivery point (the record's ZIP and add-on with the input's primary
        /// number from recData, or the record's low primary number when the input has none)
        /// against the DPV table. On a hit DPVA1 and DPVRet are 'Y'; otherwise 'N'.
        /// With no table open the record is left unconfirmed (DPVA1 blank) and false returned.
        /// </summary>
        public static bool VerifyDPV(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.RecordData recData, ref DataLayout.DataLayout.AccuDPVData dpvData, int mode)
        {
            // Cleared first, so an earlier record's result never survives a missing table.
            rec.ClearDPV();
            if (dpvStream == null)
            {
                rec.DPVA1 = ' ';
                return false;
            }
            bool hit = InTableSha(dpvStream, DeliveryPointSha(ref rec, recData));
            rec.DPVA1 = hit ? 'Y' : 'N';
            rec.DPVRet = (byte)(hit ? 'Y' : 'N');
            return hit;
        }
    }
}
