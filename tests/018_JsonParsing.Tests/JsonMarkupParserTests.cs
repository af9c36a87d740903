using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace JsonParsing.Tests
{
    [TestClass]
    public class JsonMarkupParserTests
    {
        private static BsonElement Parse(string json)
        {
            var parser = new JsonMarkupParser(0);
            parser.ParseString(json);
            return parser.GetContainer();
        }

        private static BsonElement Child(BsonElement e, string name)
        {
            return e.b.Single(c => c.p == name);
        }

        [TestMethod]
        public void ParsesShellLiteralsIntoElementTree()
        {
            BsonElement doc = Parse("{ _id: ObjectId(\"5f1d7a3e9b1e8a3c4d5e6f70\"), 'name': \"Ann, B\", n: NumberLong(3000000000), "
                + "i: 5, big: 3000000000, d: 1.5, when: ISODate(\"1970-01-01T00:00:01Z\"), ts: Timestamp(1, 2), bin: BinData(0, \"AQID\"), "
                + "ok: true, none: null, tags: [\"a\", 2, {x: 1}], sub: {y: [1,2]} }");

            Assert.AreEqual(3, doc.H);
            var expected = new[]
            {
                new { Name = "_id", Type = 7, Value = "5f1d7a3e9b1e8a3c4d5e6f70" },
                new { Name = "name", Type = 2, Value = "Ann, B" },
                new { Name = "n", Type = 18, Value = "3000000000" },
                new { Name = "i", Type = 16, Value = "5" },
                new { Name = "big", Type = 18, Value = "3000000000" },
                new { Name = "d", Type = 1, Value = "1.5" },
                new { Name = "when", Type = 9, Value = "1000" },
                new { Name = "ts", Type = 17, Value = "4294967298" },
                new { Name = "bin", Type = 5, Value = "AQID" },
                new { Name = "ok", Type = 8, Value = "true" },
                new { Name = "none", Type = 10, Value = "null" },
            };
            foreach (var e in expected)
            {
                BsonElement el = Child(doc, e.Name);
                Assert.AreEqual(e.Type, el.H, e.Name);
                Assert.AreEqual(e.Value, el.U, e.Name);
                Assert.AreSame(doc, el.C, e.Name);
            }

            BsonElement tags = Child(doc, "tags");
            Assert.AreEqual(4, tags.H);
            CollectionAssert.AreEqual(new[] { "0", "1", "2" }, tags.b.Select(c => c.p).ToArray());
            Assert.AreEqual("a", tags.b[0].U);
            Assert.AreEqual(3, tags.b[2].H);
            Assert.AreEqual("1", Child(tags.b[2], "x").U);
            BsonElement y = Child(Child(doc, "sub"), "y");
            CollectionAssert.AreEqual(new[] { "1", "2" }, y.b.Select(c => c.U).ToArray());
            Assert.AreEqual(0, Child(Parse("{e: [ ], n: 1}"), "e").b.Count, "an empty array has no items");
            Assert.AreEqual(13, doc.b.Count);

            // Pretty-printed text leaves line breaks after the last value of an object.
            BsonElement pretty = Parse("{\n  \"none\": null,\n  \"ok\": false\n}");
            Assert.AreEqual(10, Child(pretty, "none").H);
            Assert.AreEqual(8, Child(pretty, "ok").H);
            Assert.AreEqual("false", Child(pretty, "ok").U);
        }

        [TestMethod]
        public void ArrayKeepsCommaAndBracketInsideQuotedItem()
        {
            BsonElement tags = Child(Parse("{tags: [\"a, b\", \"[c]\", \"d(\"]}"), "tags");
            CollectionAssert.AreEqual(new[] { "a, b", "[c]", "d(" }, tags.b.Select(c => c.U).ToArray());
        }

        [TestMethod]
        public void MemberKeepsParenthesisInsideQuotedValue()
        {
            BsonElement doc = Parse("{note: \"see (1\", n: 2}");
            Assert.AreEqual("see (1", Child(doc, "note").U);
            Assert.AreEqual("2", Child(doc, "n").U);

            // An escaped quote does not close the string, so the comma after it stays in the value.
            doc = Parse("{q: \"say \\\"hi\\\", then\", t: ['it\\'s, ok'], n: 3}");
            Assert.AreEqual("say \\\"hi\\\", then", Child(doc, "q").U);
            Assert.AreEqual("it\\'s, ok", Child(doc, "t").b.Single().U);
            Assert.AreEqual("3", Child(doc, "n").U);
        }

        [TestMethod]
        public void RejectsBadMarkupAndUnknownFunctions()
        {
            var colon = Assert.ThrowsException<ParseException>(() => Parse("{\"a\" 1}"));
            StringAssert.Contains(colon.Message, "Expects a colon.");
            var function = Assert.ThrowsException<ParseException>(() => Parse("{a: objectid(\"x\")}"));
            StringAssert.Contains(function.Message, "objectid");
            Assert.ThrowsException<ParseException>(() => Parse("{a: Timestamp(1)}"));
        }
    }
}
