using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AddrCode.Tests
{
    /// <summary>
    /// Builds a small data folder in the layouts the coder reads: the output template (a dBase
    /// header), the INI file and the city-state table.
    /// </summary>
    internal sealed class TestData : IDisposable
    {
        /// <summary>The template fields in the column order of the delimited output.</summary>
        internal static readonly string[] Fields = (
            "RECNUM IADL1 IADL2 ICTYI ISTAI IZIPC IPRURB IADL3 DADL3 DADL1 DADL2 DLAST DPRURB DCTYS DSTAS DCTYA ABCTY DSTAA ZIPC ADDON DPBC CRIS " +
            "COUNTY_NO RESPN RETCC ADRKEY AUTO_ZONE LOTNUM LOTCODE LACS_RC LACS_IND PPNUM PSNUM PROTE PUNIT PPRE1 PPRE2 PSUF1 PSUF2 PPST1 PPST2 PPNAM " +
            "MPNUM MSNUM PMBUNIT PMBNUM FOOTNOTES STELINK PUNIT2 PSNUM2 FOOTA FOOTB FOOTC FOOTD FOOTE FOOTF FOOTG FOOTH FOOTI FOOTJ FOOTK FOOTL FOOTM " +
            "FOOTN FOOTO FOOTP FOOTQ FOOTR FOOTS FOOTT FOOTU FOOTV FOOTW FOOTX FOOTY FOOTZ FOOT00 FOOT01 FOOT02 FOOT03 FOOT04 FOOT05 FILLER ZIP_CODE " +
            "UPDATE_KEY ACTION REC_TYPE CARR_RT PRE_DIR STR_NAME SUFFIX POST_DIR PRIM_LOW PRIM_HIGH PRIM_CODE SEC_NAME UNIT SEC_LOW SEC_HIGH SEC_CODE " +
            "ADDON_LOW ADDON_HIGH BASE LACS FINANCE STATE COUNTY CONGRESS MUNI URBAN LAST_LINE DPVHSA DPVHSC DPVHSF DPVHSV DPVHSX DPVAA DPVA1 DPVBB " +
            "DPVCC DPVN1 DPVM1 DPVM3 DPVP1 DPVP3 DPVRR DPVR1 DPVF1 DPVG1 DPVU1 DPVR7 DPVPB MISC ERRORS FOREIGNID ICOUNTRY POSTALCODE DPV_EXTEND DPVTA " +
            "DPVDN DPVNS DPVND DPVX1 DPVX2 DPVX3 DPVX4 DPVX5 DPV01 DPV02 DPV03 DPV04 DPV05 DPVPO").Split(' ');

        private static readonly Dictionary<string, int> Widths = new Dictionary<string, int>
        {
            { "RECNUM", 10 }, { "IADL1", 50 }, { "IADL2", 50 }, { "IADL3", 50 }, { "ICTYI", 28 }, { "ISTAI", 2 }, { "IZIPC", 10 },
            { "IPRURB", 28 }, { "DADL1", 50 }, { "DADL2", 50 }, { "DADL3", 50 }, { "DLAST", 40 }, { "DPRURB", 28 }, { "DCTYS", 28 },
            { "DSTAS", 2 }, { "DCTYA", 13 }, { "ABCTY", 13 }, { "DSTAA", 2 }, { "ZIPC", 5 }, { "ADDON", 4 }, { "DPBC", 3 }, { "CRIS", 4 },
            { "COUNTY_NO", 3 }, { "RESPN", 3 }, { "RETCC", 3 }, { "LOTNUM", 4 }, { "LOTCODE", 1 }, { "LACS_RC", 2 }, { "LACS_IND", 1 },
            { "PPNUM", 10 }, { "PSNUM", 8 }, { "PUNIT", 4 }, { "PPRE1", 2 }, { "PPRE2", 2 }, { "PSUF1", 4 }, { "PSUF2", 4 },
            { "PPST1", 2 }, { "PPST2", 2 }, { "PPNAM", 28 }, { "FOOTNOTES", 20 }, { "FILLER", 1 }, { "ZIP_CODE", 5 }, { "REC_TYPE", 1 },
            { "CARR_RT", 4 }, { "PRE_DIR", 2 }, { "STR_NAME", 28 }, { "SUFFIX", 4 }, { "POST_DIR", 2 }, { "PRIM_LOW", 10 },
            { "PRIM_HIGH", 10 }, { "PRIM_CODE", 1 }, { "SEC_NAME", 40 }, { "UNIT", 4 }, { "SEC_LOW", 8 }, { "SEC_HIGH", 8 },
            { "SEC_CODE", 1 }, { "ADDON_LOW", 4 }, { "ADDON_HIGH", 4 }, { "FINANCE", 6 }, { "STATE", 2 }, { "LAST_LINE", 6 },
            { "ERRORS", 20 }, { "FOREIGNID", 20 }, { "ICOUNTRY", 20 }, { "POSTALCODE", 10 }
        };

        public readonly string Dir;
        public readonly string Template;
        public readonly string Ini;

        public TestData()
        {
            // Dir ends in a separator, so callers join file names with +.
            Dir = Path.Combine(Path.GetTempPath(), "addrcode-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Dir);
            Template = Dir + "template.dbf";
            // Only the template is written here; WriteIni must run before AZOpen.
            File.WriteAllBytes(Template, DbfHeader(Fields));
            Ini = Dir + "addrcode.ini";
        }

        public static int Width(string field)
        {
            int w;
            return Widths.TryGetValue(field, out w) ? w : 1;
        }

        /// <summary>A dBase III header: 32-byte file header, 32-byte field descriptors, 0x0D.</summary>
        public static byte[] DbfHeader(string[] fields)
        {
            // For 3 fields: 32 + 96 + 1 = 129 bytes.
            int hdr = 32 + 32 * fields.Length + 1;
            byte[] b = new byte[hdr];
            b[0] = 0x03;
            b[1] = 126; b[2] = 1; b[3] = 1;
            BitConverter.GetBytes((short)hdr).CopyTo(b, 8);
            // Starts at 1 for the deletion-flag byte that begins each record.
            int rec = 1;
            for (int i = 0; i < fields.Length; i++)
            {
                int p = 32 + 32 * i;
                // Name slots are 11 bytes, so names must stay at 10 characters or fewer to keep a
                // zero terminator; the longest here are 10.
                Encoding.ASCII.GetBytes(fields[i]).CopyTo(b, p);
                b[p + 11] = (byte)'C';
                // A width must fit in a byte; fields missing from Widths get 1.
                b[p + 16] = (byte)Width(fields[i]);
                rec += Width(fields[i]);
            }
            BitConverter.GetBytes((short)rec).CopyTo(b, 10);
            b[hdr - 1] = 0x0D;
            return b;
        }

        /// <summary>Writes the INI file; sections [CONFIG], [SYSTEM], [MISC].</summary>
        public string WriteIni(string extraConfig = "")
        {
            File.WriteAllText(Ini,
                "[CONFIG]\r\nNATIONAL=" + Dir + "\r\nLOT=" + Dir + "\r\nEWS=" + Dir + "\r\nDPV=" + Dir + "\r\nLACSLINK=" + Dir +
                "\r\nSUITELINK=" + Dir + "\r\nLOGGINGENABLED=0\r\n" + extraConfig +
                "[SYSTEM]\r\nOUTPUT=" + Template + "\r\n[MISC]\r\nDEBUG=0\r\n");
            return Ini;
        }

        /// <summary>
        /// One line of the city-state table (IDX.22): ZIP, table, offset, last line key, city,
        /// state, city type, compress bits.
        /// </summary>
        public static string CityState(string zip, int table, long offset, string key, string city, string state, char type = 'D')
        {
            // Fixed columns: 5 ZIP, 1 table digit, 10 offset, 6 key, 28 city, 2 state, type, "00"
            // — 55 characters. The table must be one digit, and neither city nor state is cut to
            // size.
            return zip + table + offset.ToString("D10") + key.PadRight(6).Substring(0, 6) + city.PadRight(28) + state + type + "00";
        }

        public void WriteCityState(params string[] lines)
        {
            // Lines end in \n, including the last.
            File.WriteAllText(Dir + "IDX.22", string.Join("\n", lines) + "\n");
        }

        /// <summary>
        /// ZIP 00501 (HOLTSVILLE NY, street table 1 at offset 0) with MAIN ST 1-99, ZIP+4 0012,
        /// route C001, and the delivery point 12 MAIN ST in the DPV table.
        /// </summary>
        public static TestData WithMainStreet()
        {
            TestData d = new TestData();
            d.WriteCityState(CityState("00501", 1, 0, "X00501", "HOLTSVILLE", "NY"));
            StreetTables.Write(d.Dir, "MAIN", "ST", 1, 98, "0012", "0012");
            File.WriteAllBytes(d.Dir + "dph.hsa", BitTables.Build(8192, "00501001212"));
            d.WriteIni();
            return d;
        }

        /// <summary>eLOT data/index in the layout ElotReader.cs describes, for ZIP+4 00501-00nn.</summary>
        public static void WriteElot(string dir, byte addon)
        {
            byte[] hdr = new byte[16];
            BitConverter.GetBytes((short)16).CopyTo(hdr, 0);
            Encoding.ASCII.GetBytes("20260101").CopyTo(hdr, 2);
            byte[] dat = new byte[64];
            hdr.CopyTo(dat, 0);
            // flag A + keep route; +2 = add-on, DP high 99, sequence 123, route C001 (BCD), DP low 0; end
            byte[] rec = { 0x42, addon, 99, 123, 0x20, 0x01, 0, 0x01 };
            rec.CopyTo(dat, 16);
            File.WriteAllBytes(dir + "elot.dat", dat);
            // One 4-byte slot per ZIP+4 hundred after the 16-byte header. For add-on 34, 5010034 /
            // 100 = 50100, and 50100 * 4 + 16 = 200416. Add-on 12 uses the same slot.
            int index = ((addon + 501 * 10000) / 100) * 4 + 16;
            byte[] idx = new byte[index + 8];
            hdr.CopyTo(idx, 0);
            // The slot points at offset 16, the first data record.
            BitConverter.GetBytes(16).CopyTo(idx, index);
            File.WriteAllBytes(dir + "elot.idx", idx);
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so files still held open leave the folder behind.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}

namespace AddrCode.Tests
{
    internal static class BitTables
    {
        /// <summary>
        /// A bit table (DPV dph.hsa, RDI R9/R11): each key's SHA-1 gives nine 4-byte probes, the
        /// high 3 bits a bit number (0 = 0x80) and the low 29 bits a byte offset modulo the size.
        /// </summary>
        public static byte[] Build(int size, params string[] keys)
        {
            byte[] t = new byte[size];
            using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
            {
                foreach (string k in keys)
                {
                    byte[] h = sha.ComputeHash(Encoding.ASCII.GetBytes(k));
                    for (int i = 0; i < 9; i++)
                    {
                        int bit = h[i * 2] >> 5;
                        // Probe i reads hash bytes 2i to 2i+3, so the windows overlap, and probe 8
                        // ends on byte 19, the last of the 20-byte SHA-1.
                        long off = ((long)(h[i * 2] & 0x1F) << 24 | (long)h[i * 2 + 1] << 16 | (long)h[i * 2 + 2] << 8 | h[i * 2 + 3]) % size;
                        // Bit 0 is the high bit: a top three of 5 gives the mask 0x80 >> 5 = 0x04.
                        t[off] |= (byte)(0x80 >> bit);
                    }
                }
            }
            return t;
        }
    }
}

namespace AddrCode.Tests
{
    internal static class StreetTables
    {
        /// <summary>The soundex id the coder looks a street name up by.</summary>
        public static byte[] SoundexId(string name)
        {
            byte[] n = new byte[28];
            Encoding.ASCII.GetBytes(name).CopyTo(n, 0);
            byte[] id = new byte[10];
            DataLayout.DataLayout.AccuInputData info = new DataLayout.DataLayout.AccuInputData();
            // preSndxID is static, so it is cleared before and after to keep earlier calls and
            // this one from leaving values in it for the coder.
            Array.Clear(DataDecom.DataDecom.preSndxID, 0, DataDecom.DataDecom.preSndxID.Length);
            DataDecom.DataDecom.GetSoundxID(n, ref id, 0, info, 0);
            Array.Clear(DataDecom.DataDecom.preSndxID, 0, DataDecom.DataDecom.preSndxID.Length);
            return id;
        }

        /// <summary>
        /// One finance area with one street (name at offset 0 of IDX.11, suffix slot 1, carrier
        /// route C001) and one house range low..low+width with add-on index 0: IDX.1 (at offset
        /// 0), IDX.11, IDX.24, IDX.25; with ranges 2 a second range low+100..low+100+width.
        /// </summary>
        public static void Write(string dir, string street, string suffix, int low, int width, string addonLow, string addonHigh, int ranges = 1)
        {
            MemoryStream m = new MemoryStream();
            byte[] sx = SoundexId(street);
            byte[] data = new byte[] {
                0x08, 0x08, 1,
                0, 0, 1, 0, 0, (byte)'S', (byte)'C', (byte)'0', (byte)'0', (byte)'1', 0, 0, 0, 0,
                (byte)ranges, 0x00, (byte)(low & 0xFF), (byte)(low >> 8), (byte)width, 0, 0, 0, 0, 0 };
            if (ranges == 2)
                data = data.Take(26).Concat(new byte[] { 0x00, (byte)(low + 100), 0, (byte)width, 0, 0, 0, 0, 0 }).ToArray();
            m.Write(new byte[] { 0xD2, 0x04, 0 }, 0, 3);                 // finance number 1234
            m.Write(BitConverter.GetBytes((ushort)(120 + 1)), 0, 2);      // 120 + one soundex entry
            m.Write(BitConverter.GetBytes((uint)data.Length), 0, 4);      // compressed length
            m.Write(new byte[120], 0, 120);                               // index table
            // 3 soundex-id bytes, then a 3-byte data offset of 0.
            m.Write(new byte[] { sx[0], sx[1], sx[2], 0, 0, 0 }, 0, 6);   // soundex entry -> offset 0
            m.Write(data, 0, data.Length);
            File.WriteAllBytes(dir + "IDX.1", m.ToArray());
            byte[] names = new byte[2 + street.Length];
            // The length byte counts itself and a trailing zero byte, the layout LookupTests also
            // writes.
            names[0] = (byte)(street.Length + 2);
            Encoding.ASCII.GetBytes(street).CopyTo(names, 1);
            File.WriteAllBytes(dir + "IDX.11", names);
            // Slot 0 is blank and slot 1 holds the suffix after two spaces, the same 6-byte slots
            // as LookupTests.
            File.WriteAllText(dir + "IDX.24", "      " + "  " + suffix.PadRight(4));
            // One 20-byte add-on entry, index 0: low, high, then 12 zero bytes.
            File.WriteAllText(dir + "IDX.25", addonLow + addonHigh + new string('\0', 12));
        }
    }
}
