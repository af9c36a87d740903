using System.Drawing;
using System.Drawing.Drawing2D;

namespace PatternBuilder.Properties
{
    /// <summary>
    /// The toolbar images, drawn as plain 16x16 glyphs.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each image is drawn on first use and that same instance is returned on every later call,
        /// so a caller that disposes it spoils it for all other users.
        /// </summary>
        private static Image _add;
        private static Image _arrowRight;
        private static Image _configure;
        private static Image _vistaUpload;

        /// <summary>A green plus.</summary>
        internal static Image add
        {
            // Two 4-pixel bars crossing at the centre: the vertical one spans x 6 to 10, the
            // horizontal one y 6 to 10.
            get { return _add ?? (_add = Draw(g => { g.FillRectangle(Brushes.ForestGreen, 6, 2, 4, 12); g.FillRectangle(Brushes.ForestGreen, 2, 6, 12, 4); })); }
        }

        /// <summary>A blue arrow to the right.</summary>
        internal static Image Arrow_right
        {
            get
            {
                return _arrowRight ?? (_arrowRight = Draw(g =>
                {
                    g.FillRectangle(Brushes.RoyalBlue, 1, 6, 8, 4);
                    g.FillPolygon(Brushes.RoyalBlue, new[] { new Point(8, 2), new Point(15, 8), new Point(8, 14) });
                }));
            }
        }

        /// <summary>A grey wheel.</summary>
        internal static Image configure
        {
            get
            {
                return _configure ?? (_configure = Draw(g =>
                {
                    using (var pen = new Pen(Color.DimGray, 3))
                    {
                        g.DrawEllipse(pen, 3, 3, 10, 10);
                        g.DrawLine(pen, 8, 0, 8, 16);
                        g.DrawLine(pen, 0, 8, 16, 8);
                    }
                    // Drawn after the pen strokes so the white hub covers the point where the
                    // spokes cross.
                    g.FillEllipse(Brushes.White, 6, 6, 4, 4);
                }));
            }
        }

        /// <summary>An orange arrow up over a bar.</summary>
        internal static Image vista_upload
        {
            get
            {
                return _vistaUpload ?? (_vistaUpload = Draw(g =>
                {
                    g.FillPolygon(Brushes.DarkOrange, new[] { new Point(8, 1), new Point(14, 8), new Point(2, 8) });
                    g.FillRectangle(Brushes.DarkOrange, 6, 8, 4, 4);
                    g.FillRectangle(Brushes.DimGray, 2, 13, 12, 2);
                }));
            }
        }

        private static Image Draw(System.Action<Graphics> paint)
        {
            var image = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(image))
            {
                // Smooths the edges of the sloped and round shapes.
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Every pixel the glyph doesn't paint stays transparent.
                g.Clear(Color.Transparent);
                paint(g);
            }

            return image;
        }
    }
}
