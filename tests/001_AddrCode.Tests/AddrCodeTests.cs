using System;
using System.IO;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TelreTix;
using AddrCode.AddrMem;
using AddrCode.DataLayout;

namespace AddrCode.Tests
{
    [TestClass]
    public class AddrCodeTests
    {
        private TestData data;
        private AddrCode6 coder;

        [TestInitialize]
        public void Setup()
        {
            data = TestData.WithMainStreet();
            coder = new AddrCode6();
        }

        [TestCleanup]
        public void Cleanup()
        {
            coder.AZClose();
            data.Dispose();
        }

        [TestMethod]
        public void OpenReadsConfigurationAndTemplate()
        {
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
            Assert.AreEqual(data.Dir, AddrMem.AddrMem.m_sDataLocation);
            Assert.AreEqual(data.Template, AddrMem.AddrMem.m_SystemLocation);
            Assert.AreEqual(50, DataLayout.DataLayout.dbfHdr.dadl1Len);
            Assert.AreEqual(5, DataLayout.DataLayout.dbfHdr.zipcLen);
            // The template lists DADL1 before ZIPC, so the header parsed from it must place ZIPC
            // further into the record.
            Assert.IsTrue(DataLayout.DataLayout.dbfHdr.zipcLoc > DataLayout.DataLayout.dbfHdr.dadl1Loc);
            coder.AZClose();

            // the data it cannot do without: the city-state table and the output template
            File.Move(data.Dir + "IDX.22", data.Dir + "IDX.22.off");
            // Without the city-state table AZOpen returns 3; without the template it returns 2.
            // Each test gets a fresh folder, so this damage stays local.
            Assert.AreEqual(3, coder.AZOpen(data.Ini));
            // IDX.22 is restored before the template is deleted, so the second failure code comes
            // from the template alone.
            File.Move(data.Dir + "IDX.22.off", data.Dir + "IDX.22");
            File.Delete(data.Template);
            Assert.AreEqual(2, coder.AZOpen(data.Ini));
        }

        [TestMethod]
        public void CodesAnAddressAndReadsItThroughTheGetters()
        {
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
            // A null last argument is accepted; LacsLinkTests passes an empty string instead.
            Assert.IsTrue(coder.AZSetAddrBlock("12 main street", "", "", "Holtsville", "NY", "00501", null));
            string s = "";
            coder.AZGetResult_dadl1(ref s); Assert.AreEqual("12 MAIN ST", s);
            coder.AZGetResult_dctys(ref s); Assert.AreEqual("HOLTSVILLE", s);
            coder.AZGetResult_dstaa(ref s); Assert.AreEqual("NY", s);
            coder.AZGetResult_zipc(ref s); Assert.AreEqual("00501", s);
            coder.AZGetResult_addon(ref s); Assert.AreEqual("0012", s);
            // The delivery point 12 comes from the house number, and the check digit is 8: the
            // digits of 00501 0012 12 sum to 12, and 12 + 8 is a multiple of 10.
            coder.AZGetResult_dpbc(ref s); Assert.AreEqual("128", s);
            coder.AZGetResult_cris(ref s); Assert.AreEqual("C001", s);
            coder.AZGetResult_dlast(ref s); Assert.AreEqual("HOLTSVILLE NY 00501-0012", s);
            coder.AZGetAddr_str_name(ref s); Assert.AreEqual("MAIN", s.Trim());
            coder.AZGetResult_ppnum(ref s); Assert.AreEqual("12", s);
            coder.AZGetResult_psuf1(ref s); Assert.AreEqual("ST", s);
        }

        [TestMethod]
        public void CodesAnAddressGivenCityAndStateWithoutZip()
        {
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
            Assert.IsTrue(coder.AZSetAddrBlock("12 main st", "", "", "Holtsville", "NY", "", null));
            string s = "";
            coder.AZGetResult_zipc(ref s); Assert.AreEqual("00501", s);
            coder.AZGetResult_addon(ref s); Assert.AreEqual("0012", s);
        }

        [TestMethod]
        public void AddressThatCannotBeFoundGetsNoZipPlus4()
        {
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
            string s = "";
            // unknown street: the parsed line comes back, standardised, without ZIP+4
            Assert.IsTrue(coder.AZSetAddrBlock("123 n oak avenue apt 4", "", "", "Holtsville", "NY", "00501", null));
            coder.AZGetResult_addon(ref s); Assert.AreEqual("", s);
            coder.AZGetResult_dpbc(ref s); Assert.AreEqual("", s);
            coder.AZGetResult_dadl1(ref s); Assert.AreEqual("123 N OAK AVE APT 4", s);
            coder.AZGetResult_ppre1(ref s); Assert.AreEqual("N", s);
            coder.AZGetResult_punit(ref s); Assert.AreEqual("APT", s);
            coder.AZGetResult_psnum(ref s); Assert.AreEqual("4", s);
            // known street, house number outside its range
            Assert.IsTrue(coder.AZSetAddrBlock("500 main st", "", "", "Holtsville", "NY", "00501", null));
            coder.AZGetResult_addon(ref s); Assert.AreEqual("", s);
            // 500 lies outside the single range 1 to 99 that WithMainStreet writes for MAIN ST.
            coder.AZGetResult_dadl1(ref s); Assert.AreEqual("500 MAIN ST", s);
        }
    }
}

namespace AddrCode.Tests
{
    [TestClass]
    public class BatchTests
    {
        private TestData data;
        private AddrCode6 coder;

        [TestInitialize]
        public void Setup()
        {
            data = TestData.WithMainStreet();
            coder = new AddrCode6();
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
        }

        [TestCleanup]
        public void Cleanup()
        {
            // seperatorChar, outputFileNameGiven and m_outputFile are static on AddrMem and
            // outlive the test. They are reset here so a delimited run cannot turn a later test's
            // DataProcess into CSV output.
            AddrMem.AddrMem.seperatorChar = 0;
            AddrMem.AddrMem.outputFileNameGiven = 0;
            AddrMem.AddrMem.m_outputFile = "";
            coder.AZClose();
            data.Dispose();
        }

        [TestMethod]
        public void JsonBatchGivesOneResultPerAddress()
        {
            string json = "{\"Addr_Query\":[{\"AZSETQUERY_IRECID\":\"1\",\"AZSETQUERY_IADL1\":\"12 main st\",\"AZSETQUERY_ICTYI\":\"holtsville\"," +
                          "\"AZSETQUERY_ISTAI\":\"NY\",\"AZSETQUERY_IZIPC\":\"00501\"},{\"AZSETQUERY_IRECID\":\"2\",\"AZSETQUERY_IADL1\":\"PO BOX 7\"," +
                          "\"AZSETQUERY_ICTYI\":\"holtsville\",\"AZSETQUERY_ISTAI\":\"NY\",\"AZSETQUERY_IZIPC\":\"00501\"}]}";
            string result = coder.AZProcessJSONAddr(json);
            Assert.AreNotEqual("ERROR", result);
            Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Parse(result);
            Newtonsoft.Json.Linq.JArray a = (Newtonsoft.Json.Linq.JArray)o["Addr_Result"];
            Assert.AreEqual(2, a.Count);
            Assert.AreEqual("12 MAIN ST", (string)a[0]["dadl1"]);
            Assert.AreEqual("0012", (string)a[0]["addon"]);
            Assert.AreEqual("PO BOX 7", (string)a[1]["dadl1"]);
            // A null query returns the literal "ERROR" instead of throwing.
            Assert.AreEqual("ERROR", coder.AZProcessJSONAddr(null));
        }

        [TestMethod]
        public void JsonResultStaysValidWhenAFieldEndsInABackslash()
        {
            // the 20-character foreign id keeps only the first backslash of the escaped pair
            string json = "{\"Addr_Query\":[{\"AZSETQUERY_IRECID\":\"1\",\"AZSETQUERY_IADL1\":\"12 main st\",\"AZSETQUERY_ICTYI\":\"holtsville\"," +
                          "\"AZSETQUERY_ISTAI\":\"NY\",\"AZSETQUERY_IZIPC\":\"00501\",\"AZSETQUERY_IFOREIGNID\":\"ABCDEFGHIJKLMNOPQRS\\\\\"}]}";
            string result = coder.AZProcessJSONAddr(json);
            Assert.AreNotEqual("ERROR", result);
            Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Parse(result);
            Newtonsoft.Json.Linq.JArray a = (Newtonsoft.Json.Linq.JArray)o["Addr_Result"];
            Assert.AreEqual("12 MAIN ST", (string)a[0]["dadl1"]);
            Assert.AreEqual("ABCDEFGHIJKLMNOPQRS", (string)a[0]["foreignid"]);
            // a whole escaped backslash passes through
            result = coder.AZProcessJSONAddr(json.Replace("ABCDEFGHIJKLMNOPQRS", "DEPT"));
            a = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.Linq.JObject.Parse(result)["Addr_Result"];
            // A four-character id leaves room for the whole escaped backslash within the
            // 20-character width.
            Assert.AreEqual("DEPT\\", (string)a[0]["foreignid"]);
        }
    }
}

namespace AddrCode.Tests
{
    [TestClass]
    public class BatchFileTests
    {
        private TestData data;
        private AddrCode6 coder;
        private string input;

        [TestInitialize]
        public void Setup()
        {
            data = TestData.WithMainStreet();
            coder = new AddrCode6();
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
            input = data.Dir + "batch.txt";
            File.WriteAllText(input, "RECNUM\tADL1\tADL2\tCITY\tST\tZIP\r\n" +
                                     "1\t12 main st\t\tholtsville\tNY\t00501\r\n" +
                                     "2\tpo box 7\t\tholtsville\tNY\t00501\r\n");
        }

        [TestCleanup]
        public void Cleanup()
        {
            // Same static reset as BatchTests, because BatchFileToDelimited sets all three.
            AddrMem.AddrMem.seperatorChar = 0;
            AddrMem.AddrMem.outputFileNameGiven = 0;
            AddrMem.AddrMem.m_outputFile = "";
            coder.AZClose();
            data.Dispose();
        }

        private static string Field(byte[] rec, string name)
        {
            // loc starts at 1 to skip the deletion-flag byte that starts every dBase record. The
            // walk follows the template order and widths, and an unknown name runs off the end of
            // Fields.
            int loc = 1, i = 0;
            for (; TestData.Fields[i] != name; i++) loc += TestData.Width(TestData.Fields[i]);
            return Encoding.ASCII.GetString(rec, loc, TestData.Width(name)).Trim();
        }

        [TestMethod]
        public void BatchFileToDbf()
        {
            Assert.IsTrue(CassProcess.CassProcess.DataProcess(input, 0));
            byte[] dbf = File.ReadAllBytes(data.Dir + "batch.dbf");
            // dBase header: the int32 at byte 4 is the record count, the int16 at 8 is the header
            // length and the int16 at 10 is the record length.
            int hdr = BitConverter.ToInt16(dbf, 8), len = BitConverter.ToInt16(dbf, 10);
            Assert.AreEqual(2, BitConverter.ToInt32(dbf, 4));
            // An exact length of header plus two records means no byte follows the last record.
            Assert.AreEqual(hdr + 2 * len, dbf.Length);
            byte[] r2 = new byte[len];
            Array.Copy(dbf, hdr, r2, 0, len);
            Assert.AreEqual("12 MAIN ST", Field(r2, "DADL1"));
            Assert.AreEqual("0012", Field(r2, "ADDON"));
            Array.Copy(dbf, hdr + len, r2, 0, len);
            Assert.AreEqual("2", Field(r2, "RECNUM"));
            Assert.AreEqual("PO BOX 7", Field(r2, "DADL1"));
            // ICTYI keeps the input city as given, so it is compared case-insensitively.
            Assert.AreEqual("HOLTSVILLE", Field(r2, "ICTYI").ToUpperInvariant());
        }

        [TestMethod]
        public void StreetProcessWritesARowPerRecordOfTheStreet()
        {
            // The coder is closed while the street tables are rewritten with two ranges and opened
            // again afterwards.
            coder.AZClose();
            StreetTables.Write(data.Dir, "MAIN", "ST", 1, 98, "0012", "0012", 2);
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
            byte[] street = Encoding.ASCII.GetBytes("  " + "MAIN".PadRight(28) + "ST  " + "  " + "HOLTSVILLE".PadRight(28) + "NY");
            Assert.IsTrue(CassProcess.CassProcess.StreetProcess(data.Dir + "main.txt", street));
            byte[] dbf = File.ReadAllBytes(data.Dir + "main.dbf");
            int hdr = BitConverter.ToInt16(dbf, 8), len = BitConverter.ToInt16(dbf, 10);
            Assert.AreEqual(2, BitConverter.ToInt32(dbf, 4));
            Assert.AreEqual(hdr + 2 * len, dbf.Length);
            byte[] r = new byte[len];
            for (int i = 0; i < 2; i++)
            {
                Array.Copy(dbf, hdr + i * len, r, 0, len);
                Assert.AreEqual("MAIN", Field(r, "STR_NAME"));
                Assert.AreEqual("ST", Field(r, "SUFFIX"));
                // A width of 98 gives 1 to 99, and the second range starts 100 higher: 101 to 199.
                Assert.AreEqual(i == 0 ? "0000000001" : "0000000101", Field(r, "PRIM_LOW"));
                Assert.AreEqual(i == 0 ? "0000000099" : "0000000199", Field(r, "PRIM_HIGH"));
                Assert.AreEqual("0012", Field(r, "ADDON_LOW"));
                Assert.AreEqual("00501", Field(r, "ZIPC"));
            }
        }

        [TestMethod]
        public void BatchFileToDelimited()
        {
            AddrMem.AddrMem.seperatorChar = '|';
            AddrMem.AddrMem.outputFileNameGiven = 1;
            AddrMem.AddrMem.m_outputFile = "batch.csv";
            Assert.IsTrue(CassProcess.CassProcess.DataProcess(input, 0));
            // RemoveEmptyEntries drops the empty piece after the final CRLF, leaving the header
            // plus two records.
            string[] lines = File.ReadAllText(data.Dir + "batch.csv").Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.AreEqual(3, lines.Length);
            string[] names = lines[0].Split('|');
            string[] row = lines[2].Split('|');
            // One column more than the template. Every value is written in double quotes, so names
            // and values are compared with their quotes.
            Assert.AreEqual(TestData.Fields.Length + 1, names.Length);
            Assert.AreEqual(names.Length, row.Length);
            Assert.AreEqual("\"2\"", row[Array.IndexOf(names, "\"RECNUM\"")]);
            Assert.AreEqual("\"PO BOX 7\"", row[Array.IndexOf(names, "\"DADL1\"")]);
            Assert.AreEqual("\"0012\"", lines[1].Split('|')[Array.IndexOf(names, "\"ADDON\"")]);
        }
    }
}
