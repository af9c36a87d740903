using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace JsonParsing.Tests
{
    [TestClass]
    public class BsonBinaryReaderTests
    {
        private sealed class Recorder : IBsonHandler
        {
            public readonly List<string> Events = new List<string>();
            public void jQ(string name, int type) { Events.Add("start " + name + ":" + type); }
            public void oW(string value) { Events.Add("value " + (value ?? "<null>")); }
            public void ot(string name) { Events.Add("end " + name); }
            public void jf(int type, string value) { Events.Add("typed " + type + " " + value); }
        }

        // Minimal BSON writer for test data: element type byte, C-string name, value bytes.
        private sealed class Doc
        {
            private readonly MemoryStream body = new MemoryStream();

            private Doc Element(byte type, string name, byte[] value)
            {
                body.WriteByte(type);
                byte[] n = Encoding.UTF8.GetBytes(name);
                body.Write(n, 0, n.Length);
                body.WriteByte(0);
                body.Write(value, 0, value.Length);
                return this;
            }

            private static byte[] Str(string s)
            {
                byte[] b = Encoding.UTF8.GetBytes(s);
                return BitConverter.GetBytes(b.Length + 1).Concat(b).Concat(new byte[] { 0 }).ToArray();
            }

            private static byte[] CStr(string s) { return Encoding.UTF8.GetBytes(s).Concat(new byte[] { 0 }).ToArray(); }

            public Doc Double(string n, double v) { return Element(1, n, BitConverter.GetBytes(v)); }
            public Doc String(string n, string v) { return Element(2, n, Str(v)); }
            public Doc Document(string n, Doc d) { return Element(3, n, d.ToBytes()); }
            public Doc Array(string n, Doc d) { return Element(4, n, d.ToBytes()); }
            public Doc Binary(string n, byte subtype, byte[] v) { return Element(5, n, BitConverter.GetBytes(v.Length).Concat(new[] { subtype }).Concat(v).ToArray()); }
            public Doc ObjectId(string n, byte[] v) { return Element(7, n, v); }
            public Doc Bool(string n, bool v) { return Element(8, n, new[] { (byte)(v ? 1 : 0) }); }
            public Doc DateTime(string n, long ms) { return Element(9, n, BitConverter.GetBytes(ms)); }
            public Doc Null(string n) { return Element(10, n, new byte[0]); }
            public Doc Regex(string n, string p, string o) { return Element(11, n, CStr(p).Concat(CStr(o)).ToArray()); }
            public Doc Int32(string n, int v) { return Element(16, n, BitConverter.GetBytes(v)); }
            public Doc Int64(string n, long v) { return Element(18, n, BitConverter.GetBytes(v)); }
            public Doc Decimal128(string n, long low, long high) { return Element(19, n, BitConverter.GetBytes(low).Concat(BitConverter.GetBytes(high)).ToArray()); }
            public Doc MinKey(string n) { return Element(255, n, new byte[0]); }
            public Doc MaxKey(string n) { return Element(127, n, new byte[0]); }
            public Doc Raw(byte type, string n, byte[] v) { return Element(type, n, v); }

            public byte[] ToBytes()
            {
                byte[] b = body.ToArray();
                return BitConverter.GetBytes(b.Length + 5).Concat(b).Concat(new byte[] { 0 }).ToArray();
            }
        }

        private static List<string> Read(byte[] data, int chunk)
        {
            var recorder = new Recorder();
            var reader = new BsonBinaryReader(recorder);
            for (int pos = 0; pos < data.Length; pos += chunk)
            {
                // Each chunk sits at an offset inside a larger buffer, as a stream reader would pass it.
                int len = Math.Min(chunk, data.Length - pos);
                var buffer = new byte[len + 3];
                Array.Copy(data, pos, buffer, 3, len);
                reader.Read(buffer, 3, len);
            }
            return recorder.Events;
        }

        [TestMethod]
        public void ReadsBsonInChunksIntoHandlerEvents()
        {
            byte[] oid = Enumerable.Range(0x5f, 12).Select(i => (byte)i).ToArray();
            byte[] uuid = Enumerable.Range(0, 16).Select(i => (byte)(i * 17)).ToArray();
            byte[] doc = new Doc()
                .ObjectId("_id", oid)
                .String("name", "Zoë")
                .Int32("age", 42)
                .Int64("big", 3000000000L)
                .Double("score", 1.5)
                .Bool("ok", true)
                .DateTime("when", 1000)
                .Raw(17, "ts", BitConverter.GetBytes((1577836800L << 32) | 5))   // timestamp: increment 5 in the low half, seconds in the high half
                .Null("none")
                .Binary("uid", 4, uuid)
                .Binary("raw", 0, new byte[] { 1, 2, 0xE9 })
                .Regex("re", "a.*", "i")
                .Decimal128("price", 150, 6174L << 49)
                .MinKey("lo").MaxKey("hi")
                .Document("addr", new Doc().String("city", "Oslo"))
                .Array("tags", new Doc().String("0", "a").Int32("1", 2))
                .ToBytes();
            byte[] second = new Doc().Int32("n", 7).ToBytes();
            byte[] stream = doc.Concat(second).ToArray();

            List<string> whole = Read(stream, stream.Length);
            var expected = new List<string>
            {
                "start :3",
                "start _id:7", "value 5f606162636465666768696a", "end _id",
                "start name:2", "value Zoë", "end name",
                "start age:16", "value 42", "end age",
                "start big:18", "value 3000000000", "end big",
                "start score:1", "value 1.5", "end score",
                "start ok:8", "value true", "end ok",
                "start when:9", "value 1000", "end when",
                "start ts:17", "value 1577836800000", "end ts",
                "start none:10", "value <null>", "end none",
                "start uid:5", "value 00112233-4455-6677-8899-aabbccddeeff", "end uid",
                "start raw:5", "value \u0001\u0002é", "end raw",
                "start re:11", "value a.*,i", "end re",
                "start price:19", "value 1.50", "end price",
                "start lo:255", "value <null>", "end lo",
                "start hi:127", "value <null>", "end hi",
                "start addr:3", "start city:2", "value Oslo", "end city", "end addr",
                "start tags:4", "start 0:2", "value a", "end 0", "start 1:16", "value 2", "end 1", "end tags",
                "end ",
                "start :3", "start n:16", "value 7", "end n", "end ",
            };
            CollectionAssert.AreEqual(expected, whole, string.Join("\n", whole));

            // Any split of the input gives the same events.
            foreach (int chunk in new[] { 1, 2, 3, 5, 7, 13 })
            {
                CollectionAssert.AreEqual(whole, Read(stream, chunk), "chunk " + chunk);
            }
        }

        [TestMethod]
        public void RejectsInvalidLengths()
        {
            byte[] badString = new Doc().Raw(2, "s", BitConverter.GetBytes(0)).ToBytes();
            var ex = Assert.ThrowsException<ParseException>(() => Read(badString, badString.Length));
            Assert.AreEqual("The BSON message is invalid.", ex.Message);
            byte[] badCode = new Doc().Raw(15, "c", BitConverter.GetBytes(3)).ToBytes();
            Assert.ThrowsException<ParseException>(() => Read(badCode, badCode.Length));
        }

        [TestMethod]
        [Timeout(10000)]
        public void UnknownElementTypeIsRejected()
        {
            byte[] doc = new Doc().Raw(0x20, "x", BitConverter.GetBytes(1)).ToBytes();
            Assert.ThrowsException<ParseException>(() => Read(doc, doc.Length));
        }

        [TestMethod]
        public void DoublesUseAPointUnderAnyCulture()
        {
            var saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                byte[] doc = new Doc().Double("score", 1.5).ToBytes();
                CollectionAssert.Contains(Read(doc, doc.Length), "value 1.5");
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
