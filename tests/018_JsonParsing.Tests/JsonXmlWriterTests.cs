using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace JsonParsing.Tests
{
    [TestClass]
    public class JsonXmlWriterTests
    {
        private const string Json = "{\"store\":\"A\",\"items\":[{\"id\":1,\"name\":\"x\",\"tags\":[\"a\",\"b\"],\"dim\":{\"w\":3}},"
            + "{\"id\":2,\"name\":\"y\\\"q\",\"tags\":[]},{\"id\":3,\"name\":null}]}";

        private sealed class Sink : rn
        {
            public readonly List<List<rWj>> Batches = new List<List<rWj>>();
            public void P(riQ writer) { Batches.Add(new List<rWj> { writer.dt() }); }
            public void H(rbD<rWj> rows) { Batches.Add(rows.ToList()); }
        }

        private static string Cell(object value)
        {
            var list = value as ruj;
            if (list == null)
                return (string)value ?? "<null>";
            return "[" + string.Join("|", Enumerable.Range(0, list.D()).Select(i => Cell(list.E(i)))) + "]";
        }

        private static string Row(rWj row)
        {
            var parts = new List<string>();
            rug names = row.Cells.T();
            while (names.XQ())
            {
                string name = (string)names.Xf();
                parts.Add(name + "=" + Cell(row.Cells.E(name)));
            }
            return string.Join("; ", parts);
        }

        private static List<string> Rows(string arrayMode)
        {
            var output = new riQ();
            var columns = new StringMap<string, string>();
            columns.b("$.store", "store");
            new JsonXmlWriter(output, null, new[] { "$.items" }, columns, arrayMode, 0).Write(Json);
            return output.Rows.Select(Row).ToList();
        }

        [TestMethod]
        public void TurnsRepeatedElementsIntoRows()
        {
            CollectionAssert.AreEqual(new[]
            {
                "id=1; name=x; tags=[a|b]; dim.w=3; store=A",
                "id=2; name=y\"q; tags=<null>; dim.w=<null>; store=A",
                "id=3; name=<null>; tags=<null>; dim.w=<null>; store=A",
            }, Rows(JsonXmlWriter.PushEachEntryOption));
        }

        [TestMethod]
        public void ArrayModesJoinOrIndexTheItems()
        {
            Assert.AreEqual("id=1; name=x; tags=a,b; dim.w=3; store=A", Rows(JsonXmlWriter.PushAsDelimitedOption)[0]);
            Assert.AreEqual("id=1; name=x; tags.0=a; tags.1=b; dim.w=3; store=A", Rows(JsonXmlWriter.PushWithIndexOption)[0]);
        }

        [TestMethod]
        public void HandsRowsToTheSinkInBatches()
        {
            var sink = new Sink();
            var output = new riQ();
            new JsonXmlWriter(output, sink, new[] { "/items" }, null, JsonXmlWriter.PushEachEntryOption, 2).Write(Json);
            CollectionAssert.AreEqual(new[] { 2, 1 }, sink.Batches.Select(b => b.Count).ToArray());
            Assert.AreEqual("id=3; name=<null>", Row(sink.Batches[1][0]));
            Assert.AreEqual(0, output.Rows.Count);

            Assert.ThrowsException<ParseException>(() => new JsonXmlWriter(new riQ(), null, new[] { "/items" }, null, "", 0).Write("{\"items\":[1,}"));
        }
            [TestMethod]
        public void ThreeKeysWithOneColumnNameKeepEachColumn()
        {
            var output = new riQ();
            var columns = new StringMap<string, string>();
            columns.b("$.items.a", "v");
            columns.b("$.items.b", "v");
            columns.b("$.items.c", "v");
            new JsonXmlWriter(output, null, new[] { "$.items" }, columns, JsonXmlWriter.PushEachEntryOption, 0).Write("{\"items\":[{\"a\":1,\"b\":2,\"c\":3}]}");
            Assert.AreEqual("v=1; dupe:v=2; dupe:dupe:v=3", Row(output.Rows[0]));
        }
    }
}
