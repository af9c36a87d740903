using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using QuaneVan;

namespace QuaneVan.Tests
{
    [TestClass]
    public class VennDiagramTests
    {
        [TestMethod]
        public void TwoSets_FromCounts_AreSizedLabelledAndRendered()
        {
            // The counts follow the names in this order: A, B, C, AB, AC, BC, ABC, then the number
            // of sets. The unused third set is null and 0.
            var builder = new VennDiagramBuilder("Matches", "Customers", "Orders", null, 100, 80, 0, 30, 0, 0, 0, 2);

            Assert.AreEqual(2, builder.Count);
            AssertLayout(builder, new[] { 100, 80 }, new Dictionary<int[], int> { { new[] { 0, 1 }, 30 } }, 0.01);
            AssertRendered(builder);
        }

        [TestMethod]
        public void ThreeSets_FromCounts_AreSizedLabelledAndRendered()
        {
            var builder = new VennDiagramBuilder("Matches", "A", "B", "C", 100, 80, 60, 30, 20, 25, 10, 3);

            Assert.AreEqual(3, builder.Count);
            // Three circles in general can't match every pairwise overlap exactly, so the
            // tolerance is looser than the 0.01 used for two sets.
            AssertLayout(builder, new[] { 100, 80, 60 }, ThreeSetOverlaps(), 0.15);
            AssertRendered(builder);
        }

        [TestMethod]
        public void ThreeSets_FromSummaryTable_TakeNamesAndCountsFromItsRows()
        {
            var builder = new VennDiagramBuilder(SummaryTable(true));
            builder.Build();

            CollectionAssert.AreEqual(new[] { "A", "B", "C" }, builder.CircleData.Select(c => c.DataSourceName).ToArray());
            AssertLayout(builder, new[] { 100, 80, 60 }, ThreeSetOverlaps(), 0.15);
        }

        [TestMethod]
        public void SummaryTable_WithoutARecordsColumn_IsRejected()
        {
            Assert.ThrowsException<ArgumentException>(() => new VennDiagramBuilder(SummaryTable(false)));
        }

        private static Dictionary<int[], int> ThreeSetOverlaps()
        {
            return new Dictionary<int[], int>
            {
                { new[] { 0, 1 }, 30 }, { new[] { 0, 2 }, 20 }, { new[] { 1, 2 }, 25 }, { new[] { 0, 1, 2 }, 10 }
            };
        }

        /// <summary>
        /// Summary report rows: name, total, then the records each source shares with A, B and C
        /// (the diagonal is the source itself); row 0's fifth column holds the count common to all.
        /// </summary>
        private static DataTable SummaryTable(bool withRecordsC)
        {
            var table = new DataTable();
            table.Columns.Add("DataSourceName");
            foreach (var name in new[] { "TotalRecords", "RecordsA", "RecordsB", "RecordsC", "PercentA" })
                table.Columns.Add(withRecordsC || name != "RecordsC" ? name : "Other", typeof(int));
            // A shares 30 records with B and 20 with C. The last value, 10, is the count common to
            // all three.
            table.Rows.Add("A", 100, 100, 30, 20, 10);
            table.Rows.Add("B", 80, 30, 80, 25, 0);
            table.Rows.Add("C", 60, 20, 25, 60, 0);
            return table;
        }

        /// <summary>
        /// Circle areas follow the set counts and pairwise lens areas the overlap counts (within
        /// tolerance, relative to set A); each count is written at a point inside exactly its sets.
        /// </summary>
        private static void AssertLayout(VennDiagramBuilder builder, int[] sets, Dictionary<int[], int> overlaps, double tolerance)
        {
            var circles = builder.CircleData;
            Assert.AreEqual(sets.Length, circles.Count);
            // Area per record, taken from set A. The tolerance is absolute in records, e.g. 100 *
            // 0.15 = 15.
            var unit = circles[0].R * circles[0].R * Math.PI / sets[0];
            for (var i = 1; i < sets.Length; i++)
                Assert.AreEqual(sets[i], circles[i].R * circles[i].R * Math.PI / unit, sets[0] * tolerance);
            foreach (var o in overlaps.Where(o => o.Key.Length == 2))
                Assert.AreEqual(o.Value, Lens(circles[o.Key[0]], circles[o.Key[1]]) / unit, sets[0] * tolerance);

            // Marks are expected in this order: each single set, then the overlaps as listed.
            var regions = Enumerable.Range(0, sets.Length).Select(i => new[] { i }).Concat(overlaps.Keys).ToList();
            var counts = sets.Concat(overlaps.Values).ToList();
            // Single-set marks show the set's total, e.g. "100" for A, yet must sit in the part of
            // that circle outside every other circle.
            Assert.AreEqual(regions.Count, builder.Marks.Count);
            for (var k = 0; k < regions.Count; k++)
            {
                var mark = builder.Marks[k];
                Assert.AreEqual(counts[k].ToString(), mark.Text);
                for (var i = 0; i < circles.Count; i++)
                {
                    // A mark must lie strictly inside; a mark exactly on an edge counts as
                    // outside.
                    var inside = Math.Sqrt(Math.Pow(mark.X - circles[i].X, 2) + Math.Pow(mark.Y - circles[i].Y, 2)) < circles[i].R;
                    Assert.AreEqual(regions[k].Contains(i), inside, "count " + mark.Text + ", circle " + i);
                }
            }
        }

        private static double Lens(Circle a, Circle b)
        {
            double d = Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)), r1 = a.R, r2 = b.R;
            // Area of the lens where two circles overlap. It is defined only when the circles
            // cross: for nested or separate circles an Acos argument leaves [-1, 1] and the result
            // is NaN.
            return r1 * r1 * Math.Acos((d * d + r1 * r1 - r2 * r2) / (2 * d * r1))
                   + r2 * r2 * Math.Acos((d * d + r2 * r2 - r1 * r1) / (2 * d * r2))
                   - 0.5 * Math.Sqrt((-d + r1 + r2) * (d + r1 - r2) * (d - r1 + r2) * (d + r1 + r2));
        }

        /// <summary>
        /// The plot gets a legend row per circle, and each circle is filled in its own colour at its
        /// layout position (sampled just inside its outermost edge).
        /// </summary>
        private static void AssertRendered(VennDiagramBuilder builder)
        {
            var renderer = new VennDiagramRenderer(builder);
            renderer.Render();

            var plot = (Bitmap) renderer.Plot;
            Assert.AreEqual(600, plot.Width);
            // There is one 30-pixel legend row per circle below a 600-pixel square, e.g. 660 high
            // for two sets.
            Assert.AreEqual(600 + 30 * builder.CircleData.Count, plot.Height);
            var left = builder.CircleData[0];
            var right = builder.CircleData[1];
            // Each pixel is sampled 4 pixels inside the far edge of one of the first two circles.
            // The first must be mostly red, the second mostly green.
            var red = plot.GetPixel((int) (left.X - left.R + 4), (int) left.Y);
            var green = plot.GetPixel((int) (right.X + right.R - 4), (int) right.Y);
            Assert.IsTrue(red.A > 0 && red.R > red.G && red.R > red.B, red.ToString());
            Assert.IsTrue(green.A > 0 && green.G > green.R && green.G > green.B, green.ToString());
        }
    }
}
