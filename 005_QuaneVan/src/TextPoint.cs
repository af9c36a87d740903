using System.Drawing;

namespace QuaneVan
{
    /// <summary>
    ///     A record count drawn centred on its point of the plot.
    /// </summary>
    public class TextPoint
    {
        /// <summary>
        /// X and Y mark the centre of the text, not its top-left corner.
        /// </summary>
        public float X { get; set; }
        public float Y { get; set; }
        public string Text { get; set; }
        public Color Color { get; set; }
    }
}
