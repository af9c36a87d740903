using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Text;

namespace QuaneVan
{
    /// <summary>
    ///     Renders the diagram. Currently supports 3 circles/dataset diagram. 
    ///     Circles data and Intersection Markers Data are taken from the VennDiagramBuilder object.
    /// </summary>
    public class VennDiagramRenderer
    {
        private VennDiagramBuilder _diagram;                            //container for data to be drawn
        private Color _strokeColor = Color.Black;                       //Marks standard color
        /// <summary>
        /// Shared by the count text and the legend; only the weight differs between them.
        /// </summary>
        private FontFamily _fontFamily = SystemFonts.DefaultFont.FontFamily;    //Sets standard font family to system default 
        private float _fontSize = 10;                                   //Sets standard font size to 10
        private FontStyle _fontStyle = FontStyle.Bold;                  //Bold Font to demark the intersection
        private readonly string[] _symbols = { "_", "\"", "!", "^", "%", "+", "-" };    //Symbols to tag overlapping markers

        /// <summary>
        ///     The data is stored in the plot to the bitmap.
        ///     The plot is set to 600px/600px dimension. This can be changed to larger size during geometry definition.
        ///     Main Consideration: Bitmap is cheaper to initialize
        /// </summary>
        public VennDiagramRenderer(VennDiagramBuilder builder)
        {
            _diagram = builder;
        }

        /// <summary>
        /// The plot is 600 by 600 pixels, and the layout coordinates are drawn on it unscaled;
        /// Render replaces it with a taller image that has the legend below.
        /// </summary>
        public Image Plot = new Bitmap(600, 600); // This is the plot to which are we drawing data.

        /// <summary>
        ///     Function to render the diagram onto the bitmap canvas
        /// </summary>
        public void Render()
        {
            //Removes circles with zero radius from the diagram
            var CircleData = _diagram.CircleData;
            // This changes the builder's own lists, so a second Render sees the reduced lists.
            CircleData.RemoveAll(c => c.R == 0);
            //Removes markers whose text is unknown
            _diagram.Marks.RemoveAll(c => c.Text == "Unknown");
            //Draws each circle onto the bitmap canvas
            var stroke_Colors = new Color[]
            {
                Color.FromArgb(100, Color.Red),
                Color.FromArgb(100,Color.Green),
                Color.FromArgb(100,Color.Blue),
                Color.FromArgb(100,Color.Orange),
                Color.FromArgb(100,Color.Gold)
            };
            // Only five colours exist, so more than five circles with a non-zero radius would
            // overflow the array.
            int i = 0;
            foreach (var c in CircleData)
            {
                c.Color = stroke_Colors[i++];
                DrawCircle(c);
            }

            //Writes markers with counts onto the bitmap canvas
            DrawTexts();

            //Adds circle label below the plot
            //Areas for labelling information
            if (CircleData.Count > 0)
                DrawPanel(CircleData);
        }

        /// <summary>
        ///     Function to draw each circle based on X,Y, R, IsVisible parameters
        /// </summary>
        /// <param name="c"></param>
        private void DrawCircle(Circle c)
        {
            var r = c.R;
            var _strokeColor = c.Color;

            using (Graphics g = Graphics.FromImage(Plot))
            using (Pen p = new Pen(_strokeColor))
            using (Brush b = new SolidBrush(_strokeColor))
            using (Font f = new Font(SystemFonts.DefaultFont.FontFamily, 10, FontStyle.Regular))
            {
                var upperLeftX = c.X - c.R;
                var upperLeftY = c.Y - c.R;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillEllipse(b, upperLeftX, upperLeftY, r * 2, r * 2);
            }
        }

        /// <summary>
        ///     Function to plot the panel at the bottom of the bitmap canvas, listing the color and label of each circle.
        /// </summary>
        /// <param name="listDataCircle"></param>
        private void DrawPanel(List<DataCircle> listDataCircle)
        {
            int x0 = 10, y0 = 10;                               //Origin relative to Panel

            int width = 600, border = 25,
                rowWidth = 30, rerctWidth = 15;                 //Rectangle Border Information relative to panel.

            // 30 pixels per legend row; three sources give a 600 by 90 panel, and the final image
            // is 600 by 690.
            Image plot_panel = new Bitmap(width, listDataCircle.Count * rowWidth); //Size of the panel i.e. 600+input datasources. 

            //Begin writing in to a Panel and draw each circle and its label.
            using (Graphics g = Graphics.FromImage(plot_panel))
            using (Font f = new Font(_fontFamily, _fontSize, FontStyle.Regular))
            using (Pen p = new Pen(Color.DarkRed))
            {
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                foreach (var item in listDataCircle)
                {
                    // The label starts at x0 + border = 35, so the text may use up to 565 pixels
                    // including the ellipsis.
                    var wrappedText = GetWrappedText(item.DataSourceName, g, f, x0 + border); //Texts exceeding the width are wrapped around with the addition of elipses.

                    using (Brush b = new SolidBrush(item.Color))
                        g.FillRectangle(b, x0, y0, rerctWidth, rerctWidth);                   //Draws Color side of each panel 

                    using (Brush b = new SolidBrush(_strokeColor))
                        g.DrawString(wrappedText, f, b, x0 + border, y0);                     //Draws corresponding Label name for each color. 

                    y0 += rowWidth;                                    //New Row location in the Panel
                }
            }

            //Appending panel to the bitmap canvas
            Image newImage = new Bitmap(plot_panel.Width, plot_panel.Height + Plot.Height, PixelFormat.Format32bppArgb); //Defines Size of the new canvas i.e. Panel + Bitmap

            using (Graphics newGraphicsObj = Graphics.FromImage(newImage))
            {
                newGraphicsObj.CompositingMode = CompositingMode.SourceOver;
                newGraphicsObj.DrawImage(Plot, 0, 0);                         //DrawPlot to the new canvas
                newGraphicsObj.DrawImage(plot_panel, 0, Plot.Height); //Draws the panel.
            }

            // Reassigned without disposing the previous bitmap or the panel.
            Plot = newImage; //Returns final Bitmap to Plot
        }

        /// <summary>
        ///     Function to display record count on circles. It gets Texts based on the marker postions.
        /// </summary>
        private void DrawTexts()
        {
            using (Graphics g = Graphics.FromImage(Plot))
            using (Font f = new Font(_fontFamily, _fontSize, _fontStyle))
            {
                // Markers are pushed apart before colours are sampled, so each colour is read at
                // the moved position.
                DrawTexts(g, f); //Moves apart markers that are too close to each other.

                //Assigns marker background color with transparency 150 
                foreach (var item in _diagram.Marks)
                {
                    // Markers at or left of or above the origin are skipped, both when sampling
                    // and when drawing.
                    if (item.X <= 0 || item.Y <= 0) continue;
                    // The text takes the colour of the plot pixel under it with alpha 150, so it
                    // blends with the region it labels.
                    item.Color = Color.FromArgb(150, ((Bitmap) Plot).GetPixel((int) item.X, (int) item.Y));
                }

                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                foreach (var txtPt in _diagram.Marks)
                {
                    if (txtPt.X <= 0 || txtPt.Y <= 0) continue;
                    // Centres the text on the marker, since DrawString places the top-left corner
                    // at the given point.
                    var x = txtPt.X - g.MeasureString(txtPt.Text, f).Width / 2;
                    var y = txtPt.Y - g.MeasureString(txtPt.Text, f).Height / 2;
                    using (Brush b = new SolidBrush(txtPt.Color))
                        g.DrawString(txtPt.Text, f, b, x, y);
                }
            }
        }

        /// <summary>
        ///     A subroutine to handle textual exceeds on the dimension of the area within the circle. It is not a very
        ///     intelligent technique so the area of the marked text should exceed the text. Text longer than the
        ///     available width is cut and ends with elipses.
        /// </summary>
        private string GetWrappedText(string wrappedText, Graphics g, Font f, float x0)
        {
            StringBuilder stBuilder;                  //String Builder to work on the text and append 
            float txtWidth;                           //Textwidth for the given font
            string elipses = "...";                   //Additional string variables for the approximation of text and string allocation within the chosen textbox
            SizeF len = g.MeasureString(elipses, f);  //Gets wrapped text based on the dimension of with-in elements.
            float elipses_Width = len.Width;
            stBuilder = new StringBuilder(wrappedText);
            bool textWrap = false;
            len = g.MeasureString(stBuilder.ToString(), f);
            txtWidth = len.Width;
            // Removes one character at a time until text plus ellipsis fits; text that already
            // fits is returned unchanged.
            while (txtWidth + elipses_Width > 600 - x0)
            {
                if (!textWrap) textWrap = true;
                stBuilder.Remove(stBuilder.Length - 1, 1);
                len = g.MeasureString(stBuilder.ToString(), f);
                txtWidth = len.Width;
            }
            if (textWrap)
            {
                stBuilder.Append(elipses);
            }
            return stBuilder.ToString();
        }

        /// <summary>
        ///     Moves apart markers that lie closer than one text line to each other and tags each of them
        ///     with its symbol.
        /// </summary>
        private void DrawTexts(Graphics g, Font f)
        {
            var txtPts = _diagram.Marks;

            // Uses the height of a line of capitals and digits as the minimum distance between
            // marker centres.
            float height = g.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWSXYZ0123456789", f).Height;

            for (int i = 0; i < txtPts.Count; i++)
                for (int j = i + 1; j < txtPts.Count; j++)
                    if (Math.Sqrt(Math.Pow(txtPts[i].X - txtPts[j].X, 2) + Math.Pow(txtPts[i].Y - txtPts[j].Y, 2)) <=
                        height)
                    {
                        // Each close pair is moved half a line apart vertically, and both get
                        // their own symbol; a marker close to several others is moved and tagged
                        // once per pair.
                        txtPts[i].Y -= height / 2;
                        // The symbol is chosen by marker index, so this works only while there are
                        // seven or fewer markers.
                        txtPts[i].Text += " | " + _symbols[i] + " | ";
                        txtPts[j].Y += height / 2;
                        txtPts[j].Text += " | " + _symbols[j] + " | ";
                    }
        }
    }
}
