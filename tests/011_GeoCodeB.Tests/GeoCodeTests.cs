using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace GeoCodeB.Tests
{
    [TestClass]
    public class GeoCodeTests
    {
        private string _dir;
        private string _base;

        // 31-byte record as stored in the .dat file; null bytes pad the end.
        private static byte[] Record(string text)
        {
            // Text longer than 31 characters makes GetBytes throw. Non-ASCII characters become
            // '?'.
            var rec = new byte[31];
            Encoding.ASCII.GetBytes(text, 0, text.Length, rec, 0);
            return rec;
        }

        // One ZIP block of the .dat file: header words, records, LowPlus4 (high byte + count),
        // HighPlus4 (low byte + 1-based record number in largeData-1 bytes).
        private static byte[] Block(int largeData, params KeyValuePair<string, string>[] plus4Records)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // RecNo is the 1-based position in argument order, which is also the order the records
            // are written. Only the index tables use the order sorted by plus-4.
            var sorted = plus4Records.Select((p, i) => new { Plus4 = p.Key, RecNo = i + 1 }).OrderBy(p => p.Plus4).ToList();
            // The first two plus-4 digits are the high byte. Groups come out ascending because the
            // list is already sorted.
            var highs = sorted.GroupBy(p => byte.Parse(p.Plus4.Substring(0, 2))).ToList();
            // Record count, with bit 24 set for 4-byte entries: one record at largeData 4 gives
            // 0x01000001, two at 3 give 2.
            w.Write(plus4Records.Length | (largeData == 4 ? 1 << 24 : 0));
            w.Write((short)highs.Count);
            w.Write((short)sorted.Count);
            foreach (var p in plus4Records)
                w.Write(Record(p.Value));
            foreach (var h in highs)
            {
                w.Write(h.Key);
                w.Write((ushort)h.Count());
            }
            foreach (var p in sorted)
            {
                w.Write(byte.Parse(p.Plus4.Substring(2, 2)));
                // Writes the low largeData - 1 bytes of the record number on a little-endian
                // machine, so record 2 at largeData 3 becomes 02 00.
                w.Write(BitConverter.GetBytes(p.RecNo), 0, largeData - 1);
            }
            return ms.ToArray();
        }

        private static KeyValuePair<string, string> P(string plus4, string record)
        {
            return new KeyValuePair<string, string>(plus4, record);
        }

        /// <summary>
        /// ASCII only. CanadianPlaceNamesKeepTheirAccents writes its own UTF-8 file for that
        /// reason.
        /// </summary>
        private static void WriteGz(string path, string json)
        {
            using (var fs = File.Create(path))
            using (var gz = new GZipStream(fs, CompressionMode.Compress))
            {
                byte[] data = Encoding.ASCII.GetBytes(json);
                gz.Write(data, 0, data.Length);
            }
        }

        [TestInitialize]
        public void MakeData()
        {
            // Each test gets a fresh directory, so runs don't see each other's files.
            _dir = Path.Combine(Path.GetTempPath(), "geocode-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            _base = Path.Combine(_dir, "zip4");

            // ZIP 01001 sits at offset 0 (stored as 1 in the index); 01002 follows with 4-byte entries.
            byte[] first = Block(3, P("1234", "0100112SPRINGFIELD MA 4210 7250"), P("5601", "0100156AGAWAM\0\0\0\0\0\0MA 4207 7261"));
            byte[] second = Block(4, P("4321", "0100243CHICOPEE    MA 4214 7260"));
            // One 4-byte slot per ZIP, with ZIP n at (n - 1) * 4. Slots stay zero except for 01001
            // and 01002, and 99999 lies past the end.
            var idx = new byte[1003 * 4];
            BitConverter.GetBytes(1u).CopyTo(idx, (1001 - 1) * 4);
            // 01002's block starts right after 01001's.
            BitConverter.GetBytes((uint)first.Length).CopyTo(idx, (1002 - 1) * 4);
            File.WriteAllBytes(_base + ".idx", idx);
            File.WriteAllBytes(_base + ".dat", first.Concat(second).ToArray());

            string canada = Path.Combine(_dir, "Canada");
            Directory.CreateDirectory(canada);
            // Every checked file gets an empty object. A0 must be rewritten after this loop, or
            // its data would be replaced by "{}". K1 is not in this list.
            foreach (var name in new[] { "A0", "B0", "C0", "E1", "G0", "H0", "J0", "K0", "L0", "M0", "N0", "P0", "R0", "S0", "T0", "V0", "X0", "Y0" })
                WriteGz(Path.Combine(canada, name + ".json"), "{}");
            WriteGz(Path.Combine(canada, "A0.json"), "{\"A1A1A1\":\"47.5615,-52.7126,St. John's NL\"}");
            WriteGz(Path.Combine(canada, "K1.json"), "{\"K1A0B1\":\"45.4215,-75.6972,Ottawa ON\"}");
        }

        [TestCleanup]
        public void RemoveData()
        {
            // The static stream would keep the .dat file open and make Directory.Delete fail.
            if (iGeoCode.iAZGeoFs[0] != null)
                iGeoCode.iAZGeoFs[0].Close();
            Directory.Delete(_dir, true);
        }

        [TestMethod]
        public void UsZip4LookupReadsDatAndIdx()
        {
            var geo = new iGeoCode();
            Assert.IsTrue(geo.Open(_base));
            string output = null;
            Assert.IsTrue(geo.DataLookUp("010011234", ref output));
            // The 31-byte record comes back as 32 characters, with a space after the first seven.
            Assert.AreEqual("0100112 SPRINGFIELD MA 4210 7250", output);
            Assert.IsTrue(geo.DataLookUp(" 010015601 ", ref output));
            // Null padding in the record reads back as spaces.
            Assert.AreEqual("0100156 AGAWAM      MA 4207 7261", output);
            Assert.AreEqual("0100243 CHICOPEE    MA 4214 7260", geo.DataLookUp_AX("010024321"));
            geo.Close();
        }

        [TestMethod]
        public void UsZip4MissesGiveBlanks()
        {
            var geo = new iGeoCode();
            Assert.IsFalse(geo.Open(Path.Combine(_dir, "nothing")));
            Assert.IsTrue(geo.Open(_base));
            string blank = new string(' ', 32);
            string output = null;
            Assert.IsFalse(geo.DataLookUp("010011235", ref output), "low byte absent");
            Assert.AreEqual(blank, output);
            Assert.IsFalse(geo.DataLookUp("010031234", ref output), "ZIP without an index entry");
            Assert.AreEqual(blank, output);
            Assert.IsFalse(geo.DataLookUp("01001", ref output), "no plus-4");
            // 01001 has high bytes 12 and 56 only. 34 exists as a low byte under 12.
            Assert.IsFalse(geo.DataLookUp("010019934", ref output), "high byte past the last one, low byte used elsewhere");
            Assert.AreEqual(blank, geo.DataLookUp_AX("010019934"));
            Assert.AreEqual(blank, geo.DataLookUp_AX("010030000"));
            // After a failed ZIP the next lookup loads its block again.
            Assert.AreEqual("0100112 SPRINGFIELD MA 4210 7250", geo.DataLookUp_AX("010011234"));
            geo.Close();
        }

        [TestMethod]
        public void ZipPastTheIndexStaysAMissOnEveryLookup()
        {
            var geo = new iGeoCode();
            Assert.IsTrue(geo.Open(_base));
            string blank = new string(' ', 32);
            string output = null;
            Assert.AreEqual("0100112 SPRINGFIELD MA 4210 7250", geo.DataLookUp_AX("010011234"));
            // 99999 has no slot in the 1003-entry index.
            Assert.AreEqual(blank, geo.DataLookUp_AX("999991234"));
            Assert.AreEqual(blank, geo.DataLookUp_AX("999991234"), "second lookup of the same ZIP");
            Assert.IsTrue(geo.DataLookUp("010011234", ref output));
            Assert.IsFalse(geo.DataLookUp("999991234", ref output));
            Assert.IsFalse(geo.DataLookUp("999991234", ref output), "second lookup of the same ZIP");
            geo.Close();
        }

        [TestMethod]
        public void CanadianPlaceNamesKeepTheirAccents()
        {
            using (var fs = File.Create(Path.Combine(_dir, "Canada", "G1.json")))
            using (var gz = new GZipStream(fs, CompressionMode.Compress))
            {
                byte[] data = Encoding.UTF8.GetBytes("{\"G1R4P5\":\"46.8139,-71.2080,Québec QC\"}");
                gz.Write(data, 0, data.Length);
            }
            var geo = new iGeoCode();
            Assert.IsTrue(geo.Open(_base));
            Assert.AreEqual("46.8139,-71.2080,Québec QC", geo.DataLookUp_AX("G1R 4P5"));
            geo.Close();
        }

        [TestMethod]
        public void CanadianPostalCodeLookupReadsGzipJson()
        {
            var geo = new iGeoCode();
            Assert.IsTrue(geo.Open(_base));
            string output = null;
            Assert.IsTrue(geo.DataLookUp("k1a 0b1", ref output));
            Assert.AreEqual("45.4215,-75.6972,Ottawa ON", output);
            Assert.AreEqual("47.5615,-52.7126,St. John's NL", geo.DataLookUp_AX("A1A1A1"));
            // A miss in a loaded Canadian file gives an empty string, not the 32 blanks of a US
            // miss.
            Assert.AreEqual("", geo.DataLookUp_AX("K1A9Z9"));
            geo.Close();

            // Without every checked file the Canadian lookup is off and the code goes the US way.
            File.Delete(Path.Combine(_dir, "Canada", "Y0.json"));
            geo = new iGeoCode();
            Assert.IsTrue(geo.Open(_base));
            Assert.IsFalse(geo.DataLookUp("K1A 0B1", ref output));
            geo.Close();
        }

        [TestMethod]
        public void NativeGeocoderCallsThroughAccugc()
        {
            string data = Path.Combine(_dir, "accugc.txt");
            File.WriteAllLines(data, new[]
            {
                "202406",
                "010011234|42101500|-72589800|42102000|-72590000|MA|HAMPDEN|25|013|86012345|C001|8000|1123|800100|1001|L",
                "010011235|42102000|-72590000|42103000|-72591000|MA|HAMPDEN|25|013|86012346|C001|8000|1123|800100|1002|R",
                "010024321|42150000|-72600000|42151000|-72601000|MA|HAMPDEN|25|013|86019999|C002|8000|1123|800200|2001|L",
            });
            var geo = new iGeoCode();
            Assert.AreEqual(-1, geo.TORDARIX_OPEN(Path.Combine(_dir, "missing.txt")));
            int h = geo.TORDARIX_OPEN(data);
            Assert.IsTrue(h >= 0);
            string output = null;
            geo.TORDARIX_DATE(h, ref output);
            Assert.AreEqual("202406", output);
            Assert.AreEqual(2, geo.TORDARIX_INQUIRY(h, "01001"));
            // Record 2 is the second data line for 01001. Coordinates are zero-padded to ten
            // digits after the sign, the two latitudes come before the two longitudes, and the
            // fields 25 and 013 are dropped.
            Assert.AreEqual(0, geo.TORDARIX_RECORD(h, 2, ref output));
            Assert.AreEqual("010011235,0042102000,0042103000,-0072590000,-0072591000,MA,HAMPDEN,86012346,C001,8000,1123,800100,1002,R", output);
            Assert.AreEqual(0, geo.TORDARIX_SCROLL_FIRST(h, "01002", ref output));
            StringAssert.StartsWith(output, "010024321,0042150000,");
            // 01002 has one line, so a second scroll step fails.
            Assert.AreNotEqual(0, geo.TORDARIX_SCROLL_NEXT(h, ref output));
            Assert.AreEqual(0, geo.TORDARIX_CLOSE(h));
        }
    }
}
