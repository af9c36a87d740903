using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace JsonParsing.Tests
{
    [TestClass]
    public class BsonConvertTests
    {
        [TestMethod]
        public void ConvertsIsoDatesAndTimestamps()
        {
            Assert.AreEqual(1000L, BsonConvert.ParseIsoDate("1970-01-01T00:00:01Z"));
            Assert.AreEqual(1577836800000L, BsonConvert.ParseIsoDate("2020-01-01T01:00:00+01:00"));
            Assert.AreEqual(4294967298L, BsonConvert.ParseTimestamp("1, 2"));
            Assert.AreEqual("2020-01-01T00:00:00.250Z", BsonConvert.FormatIsoDate(1577836800250L));
            Assert.AreEqual("2020-01-01T00:00:00.250Z", BsonConvert.FormatIsoDate("1577836800250"));
            Assert.AreEqual(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime(), BsonConvert.ToLocalDateTime("1577836800000").Value);
        }

        [TestMethod]
        public void BadInputGivesEpochOrParseError()
        {
            Assert.AreEqual("1970-01-01T00:00:00.000Z", BsonConvert.FormatIsoDate("not a number"));
            Assert.AreEqual(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime(), BsonConvert.ToLocalDateTime(null).Value);
            Assert.ThrowsException<ParseException>(() => BsonConvert.ParseTimestamp("1"));
        }

        [TestMethod]
        public void FormatsIsoDatesUnderAnyCulture()
        {
            var saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                var thai = new System.Globalization.CultureInfo("th-TH");
                thai.DateTimeFormat.Calendar = new System.Globalization.ThaiBuddhistCalendar();
                System.Threading.Thread.CurrentThread.CurrentCulture = thai;
                Assert.AreEqual("2020-01-01T00:00:00.250Z", BsonConvert.FormatIsoDate(1577836800250L));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
