using System;
using System.IO;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TelreTix;
using AddrCode.DataLayout;

namespace AddrCode.Tests
{
    [TestClass]
    public class LookupTests
    {
        private TestData data;
        private AddrCode6 coder;

        [TestInitialize]
        public void Setup()
        {
            data = new TestData();
            data.WriteCityState(TestData.CityState("00501", 0, 0, "X00501", "HOLTSVILLE", "NY"));
        }

        [TestCleanup]
        public void Cleanup()
        {
            if (coder != null) coder.AZClose();
            for (int i = 9; i <= 10; i++)
            {
                if (AccuLacsLink.MemFiles[i] != null) AccuLacsLink.MemFiles[i].Close();
                AccuLacsLink.MemFiles[i] = null;
            }
            data.Dispose();
        }

        private void Open()
        {
            data.WriteIni();
            coder = new AddrCode6();
            Assert.AreEqual(0, coder.AZOpen(data.Ini));
        }

        private static DataLayout.DataLayout.ACCU_ADDR_REC Rec(string zip, string addon)
        {
            DataLayout.DataLayout.ACCU_ADDR_REC r = new DataLayout.DataLayout.ACCU_ADDR_REC();
            r.Init();
            r.Clear();
            Encoding.ASCII.GetBytes(zip, 0, 5, r.zip_code, 0);
            Encoding.ASCII.GetBytes(addon, 0, 4, r.addon_low, 0);
            return r;
        }

        [TestMethod]
        public void RdiIsRefusedByTheLicenceAndLooksUpBehindIt()
        {
            File.WriteAllBytes(data.Dir + "R9", BitTables.Build(4096, "005010034"));
            File.WriteAllBytes(data.Dir + "R11", BitTables.Build(4096, "00501003412"));
            Assert.AreEqual(69, new AddrCode6().AZGetRDI(data.Dir, "00501", "0034", "12"));

            // Behind the check: the R9/R11 files in the slots AZGetRDI opens them into.
            AccuLacsLink.MemFiles[9] = new FileStream(data.Dir + "R9", FileMode.Open, FileAccess.Read);
            AccuLacsLink.MemFiles[10] = new FileStream(data.Dir + "R11", FileMode.Open, FileAccess.Read);
            DataLayout.DataLayout.ACCU_ADDR_REC r = Rec("00501", "0034");
            r.DPB[0] = (byte)' ';
            AccuLacsLink.RdiXc0(ref r);
            Assert.AreEqual((byte)'Y', r.Rdi);
            r = Rec("00501", "0035");
            AccuLacsLink.RdiXc0(ref r);
            Assert.AreEqual((byte)'N', r.Rdi);
            r = Rec("00501", "0034");
            r.DPB[0] = (byte)'1'; r.DPB[1] = (byte)'2';
            AccuLacsLink.RdiXc0(ref r);
            Assert.AreEqual((byte)'Y', r.Rdi);
            r.DPB[1] = (byte)'3';
            AccuLacsLink.RdiXc0(ref r);
            Assert.AreEqual((byte)'N', r.Rdi);
        }

        [TestMethod]
        public void DpvConfirmsListedDeliveryPoints()
        {
            File.WriteAllBytes(data.Dir + "dph.hsa", BitTables.Build(8192, "00501003412"));
            Open();
            DataLayout.DataLayout.AccuDPVData d = new DataLayout.DataLayout.AccuDPVData();
            DataLayout.DataLayout.RecordData input = new DataLayout.DataLayout.RecordData();
            input.Clear();
            input.sPrimaryLow = "12";
            DataLayout.DataLayout.ACCU_ADDR_REC r = Rec("00501", "0034");
            Assert.IsTrue(AccuDPV.AccuDPV.VerifyDPV(ref r, input, ref d, 1));
            Assert.AreEqual('Y', r.DPVA1);
            input.sPrimaryLow = "14";
            r = Rec("00501", "0034");
            Assert.IsFalse(AccuDPV.AccuDPV.VerifyDPV(ref r, input, ref d, 1));
            Assert.AreEqual('N', r.DPVA1);
        }

        [TestMethod]
        public void DpvFlagTablesMarkTheCodedDeliveryPoint()
        {
            coder = null;
            using (TestData d = TestData.WithMainStreet())
            {
                File.WriteAllBytes(d.Dir + "dph.hsn", BitTables.Build(8192, "00501001212"));
                foreach (string f in new[] { "dph.hsu", "dph.hsy", "dph.hst" })
                    File.WriteAllBytes(d.Dir + f, BitTables.Build(8192, "00501001214"));
                d.WriteIni("EXTRA=" + d.Dir + "\r\n");
                AddrCode6 c = new AddrCode6();
                Assert.AreEqual(0, c.AZOpen(d.Ini));
                try
                {
                    string json = c.AZProcessJSONAddr("{\"Addr_Query\":[{\"AZSETQUERY_IADL1\":\"12 main st\",\"AZSETQUERY_ICTYI\":\"holtsville\",\"AZSETQUERY_ISTAI\":\"NY\",\"AZSETQUERY_IZIPC\":\"00501\"}]}");
                    Newtonsoft.Json.Linq.JToken a = Newtonsoft.Json.Linq.JObject.Parse(json)["Addr_Result"][0];
                    Assert.AreEqual("Y", (string)a["DPVfoot_A1"]);
                    Assert.AreEqual("Y", (string)a["DPVfoot_DN"]);
                    Assert.AreEqual("N", (string)a["DPVfoot_NS"]);
                    Assert.AreEqual("N", (string)a["DPVfoot_PO"]);
                }
                finally
                {
                    c.AZClose();
                }
            }
        }

        [TestMethod]
        public void UrbanizationWithAWordMoreThanTheRecordScoresBelowAFullMatch()
        {
            Assert.AreEqual(100, Matcher.UrbLookup.CompareUrbLines("URB VILLA", "Urbanization Villa"));
            Assert.AreEqual(60, Matcher.UrbLookup.CompareUrbLines("URB VILLA NUEVA", "URB VILLA"));
        }

        [TestMethod]
        public void ElotGivesTheLineOfTravel()
        {
            TestData.WriteElot(data.Dir, 34);
            Open();
            Assert.AreEqual("0123A", Elot("0034"));
            Assert.AreEqual("0000D", Elot("0077"));
        }

        /// <summary>The eLOT FindElot gives a street record of house number 12 on carrier route C001 in 00501.</summary>
        private string Elot(string addon)
        {
            Parser.CAccuParser.m_rAccuAddrRecord = new Parser.CAccuParser.AccuAddrRecord();
            Encoding.ASCII.GetBytes("12").CopyTo(Parser.CAccuParser.m_rAccuAddrRecord.ppnumA, 0);
            DataLayout.DataLayout.ACCU_ADDR_REC r = Rec("00501", addon);
            Encoding.ASCII.GetBytes("C001").CopyTo(r.carr_rt, 0);
            r.rec_type[0] = (byte)'S';
            Matcher.Matcher.FindElot(ref r);
            return Encoding.ASCII.GetString(r.elot, 0, 5);
        }

        [TestMethod]
        public void ElotFindsARecordAcrossTheDataReadBoundary()
        {
            TestData.WriteElot(data.Dir, 34);
            // 2043 five-byte and 3 seven-byte records of +2 00 put the 0034 record at byte 10236
            // of the first 10240-byte read, so it runs past its end
            MemoryStream m = new MemoryStream();
            byte[] hdr = new byte[16];
            BitConverter.GetBytes((short)16).CopyTo(hdr, 0);
            Encoding.ASCII.GetBytes("20260101").CopyTo(hdr, 2);
            m.Write(hdr, 0, 16);
            for (int i = 0; i < 2043; i++) m.Write(new byte[] { 0x40, 0, 99, 1, 0 }, 0, 5);
            for (int i = 0; i < 3; i++) m.Write(new byte[] { 0x42, 0, 99, 1, 0x20, 0x01, 0 }, 0, 7);
            m.Write(new byte[] { 0x42, 34, 99, 123, 0x20, 0x01, 0, 0x01 }, 0, 8);
            File.WriteAllBytes(data.Dir + "elot.dat", m.ToArray());
            Open();
            Assert.AreEqual("0123A", Elot("0034"));
        }

        [TestMethod]
        public void StreetExportWritesOneRowPerStreet()
        {
            // street index IDX.16: id 0 has 2 entries (pointer, suffix slot, pre/post code)
            byte[] idx = new byte[6 + 12];
            idx[3] = 2;
            byte[] e1 = { 0, 0, 0, 1, 1, 0 }, e2 = { 6, 0, 0, 0, 0, 4 };
            e1.CopyTo(idx, 6); e2.CopyTo(idx, 12);
            File.WriteAllBytes(data.Dir + "IDX.16", idx);
            byte[] names = new byte[13];
            names[0] = 6; Encoding.ASCII.GetBytes("MAIN").CopyTo(names, 1);
            names[6] = 7; Encoding.ASCII.GetBytes("HIGH ").CopyTo(names, 7);
            File.WriteAllBytes(data.Dir + "IDX.11", names);
            byte[] suf = new byte[12];
            Encoding.ASCII.GetBytes("  ST  ").CopyTo(suf, 6);
            File.WriteAllBytes(data.Dir + "IDX.24", suf);
            Open();
            string outFile = data.Dir + "streets.dat";
            Assert.IsTrue(CassProcess.CassProcess.GetStreetData("0", outFile));
            byte[] rows = File.ReadAllBytes(outFile);
            Assert.AreEqual(92, rows.Length);
            Assert.AreEqual("N MAIN                        ST    0         ", Encoding.ASCII.GetString(rows, 0, 46));
            Assert.AreEqual("  HIGH                            W 0         ", Encoding.ASCII.GetString(rows, 46, 46));
        }
    }
}

namespace AddrCode.Tests
{
    [TestClass]
    public class LacsLinkTests
    {
        /// <summary>
        /// LACSLink files for one conversion to 00501-0012 (delivery point 12), 12 MAIN ST,
        /// route C001: single-byte hash tables whose bytes are the base-254 digits of the new
        /// ZIP+4+DP, the ZIP index, the ZIP+4 index block, the reverse index and records.
        /// </summary>
        private static void WriteLacs(string dir)
        {
            long pn = 501001212;
            for (int k = 0; k < 5; k++)
            {
                File.WriteAllBytes(dir + "llk.hs" + (k + 1), new[] { (byte)(pn % 254 + 1) });
                pn /= 254;
            }
            File.WriteAllBytes(dir + "llk.hs6", new byte[] { 1 });
            File.WriteAllBytes(dir + "llk.hsa", new byte[] { 1 });
            File.WriteAllBytes(dir + "llk_strname.idx", new byte[24]);
            byte[] czp = new byte[1004];
            czp[1001] = 1;                                        // ZIP 00501 -> block 1
            File.WriteAllBytes(dir + "llk_czp.idx", czp);
            byte[] z4 = new byte[478];
            Encoding.ASCII.GetBytes("00501").CopyTo(z4, 0);
            z4[277] = 3;                                          // sector 0, segment 0 -> entry 1
            File.WriteAllBytes(dir + "llk_zipz4.idx", z4);
            byte[] idx = new byte[16];
            byte[] key = BitConverter.GetBytes(5010012);
            Array.Reverse(key);
            key.CopyTo(idx, 8);                                   // key 005010012, record 0
            File.WriteAllBytes(dir + "llk_rv9.idx", idx);
            File.WriteAllText(dir + "llk_rv9.dat", "0000000012" + "00000000" + "\0\0\0\0");
            File.WriteAllText(dir + "llk_nam.dat", "  " + "MAIN".PadRight(28) + "ST  " + "  " + "C001");
            string hdr = "ELE".PadRight(82);
            File.WriteAllText(dir + "llkhdr01.dat", hdr);
            foreach (string f in new[] { "llk_suf.dat", "llk_crd.dat", "llk_lln.dat", "llk_dsc.dat", "llk_hint.lst", "llk.hsl",
                                         "llk_strname.txt", "llk_leftrite.txt", "llk_lcd", "llk_pno.dat", "llk_sno.dat" })
                File.WriteAllBytes(dir + f, new byte[1]);
        }

        // The index scan starts at entry 1 (offset 8) and reads 8000-byte blocks; lower (zero) entries
        // come before the key. At 8008 the key is the first entry of the second block; at 16 it is the
        // second entry of the last block read. A box number longer than the new house number leaves none
        // of its digits in it.
        [DataTestMethod]
        [DataRow(16, 8, "5")]
        [DataRow(16016, 8008, "5")]
        [DataRow(24, 16, "5")]
        [DataRow(16, 8, "5678")]
        public void LacsLinkConvertsARuralRouteAddress(int length, int keyAt, string box)
        {
            using (TestData data = TestData.WithMainStreet())
            {
                WriteLacs(data.Dir);
                byte[] idx = new byte[length];
                Array.Copy(File.ReadAllBytes(data.Dir + "llk_rv9.idx"), 8, idx, keyAt, 8);
                File.WriteAllBytes(data.Dir + "llk_rv9.idx", idx);
                TestData.WriteElot(data.Dir, 12);
                AddrCode6 coder = new AddrCode6();
                Assert.AreEqual(0, coder.AZOpen(data.Ini));
                try
                {
                    Assert.IsTrue(coder.AZSetAddrBlock("RR 2 BOX " + box, "", "", "Holtsville", "NY", "00501", ""));
                    string s = "";
                    coder.AZGetResult_dadl1(ref s); Assert.AreEqual("12 MAIN ST", s);
                    coder.AZGetResult_zipc(ref s); Assert.AreEqual("00501", s);
                    coder.AZGetResult_addon(ref s); Assert.AreEqual("0012", s);
                    coder.AZGetResult_dpbc(ref s); Assert.AreEqual("128", s);
                    coder.AZGetResult_elot_num(ref s); Assert.AreEqual("0123", s);
                    coder.AZGetResult_cris(ref s); Assert.AreEqual("C001", s);
                    coder.AZGetLlkRc(ref s); Assert.AreEqual("A", s);
                    coder.AZGetLlkInd(ref s); Assert.AreEqual("Y", s);
                }
                finally
                {
                    coder.AZClose();
                }
            }
        }

        [TestMethod]
        public void AddressLineTakesTheNumericHouseNumberWhenTheAlphaOneIsBlank()
        {
            Parser.CAccuParser.m_rAccuAddrRecord = new Parser.CAccuParser.AccuAddrRecord();
            "12".CopyTo(0, Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, 2);
            "MAIN".CopyTo(0, Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, 4);
            byte[] line = new byte[50];
            AccuLacsLink.BuildAddressLine(ref line);
            Assert.AreEqual("12 MAIN", Encoding.ASCII.GetString(line).Trim());
        }

        [TestMethod]
        public void RdiFilesBesideTheLacsLinkTablesStayBehindTheLicence()
        {
            using (TestData data = TestData.WithMainStreet())
            {
                WriteLacs(data.Dir);
                File.WriteAllBytes(data.Dir + "R9", BitTables.Build(4096, "005010012"));
                File.WriteAllBytes(data.Dir + "R11", BitTables.Build(4096, "00501001212"));
                AddrCode6 coder = new AddrCode6();
                Assert.AreEqual(0, coder.AZOpen(data.Ini));
                try
                {
                    Assert.AreEqual(69, coder.AZGetRDI(data.Dir, "00501", "0012", "12"));
                    string json = coder.AZProcessJSONAddr("{\"Addr_Query\":[{\"AZSETQUERY_IADL1\":\"12 main st\",\"AZSETQUERY_ICTYI\":\"holtsville\",\"AZSETQUERY_ISTAI\":\"NY\",\"AZSETQUERY_IZIPC\":\"00501\"}]}");
                    Newtonsoft.Json.Linq.JToken a = Newtonsoft.Json.Linq.JObject.Parse(json)["Addr_Result"][0];
                    Assert.AreEqual("0012", (string)a["addon"]);
                    Assert.AreEqual("", (string)a["rdi"]);
                }
                finally
                {
                    coder.AZClose();
                }
            }
        }
    }
}
