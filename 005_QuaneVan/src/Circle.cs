using System.Drawing;

namespace QuaneVan
{
    /// <summary>
    ///     A circle of the plot: centre, radius and fill colour, in plot pixels.
    /// </summary>
    public class Circle
    {
        public float X { get; set; }
        public float Y { get; set; }
        /// <summary>
        /// The bounding square for drawing starts at X - R, Y - R and is 2R wide.
        /// </summary>
        public float R { get; set; }
        public Color Color { get; set; }
    }
}
