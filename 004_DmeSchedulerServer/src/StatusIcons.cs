using System.Drawing;

namespace DmeSchedulerServer
{
    /// <summary>
    /// 16x16 status icons drawn on demand: a filled circle in the colour of the status.
    /// </summary>
    public static class StatusIcons
    {
        /// <summary>
        /// Each call draws a new bitmap that the caller owns and should dispose; nothing is cached.
        /// </summary>
        public static Bitmap StatusNotStarted() { return Draw(Color.LightGray); }

        public static Bitmap StatusInProgress() { return Draw(Color.DodgerBlue); }

        public static Bitmap StatusSuccess() { return Draw(Color.Green); }

        public static Bitmap StatusFail() { return Draw(Color.Red); }

        public static Bitmap StatusCancelled() { return Draw(Color.DimGray); }

        public static Bitmap StatusWarning() { return Draw(Color.Orange); }

        private static Bitmap Draw(Color color)
        {
            var bitmap = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bitmap))
            using (var brush = new SolidBrush(color))
            {
                g.Clear(Color.Transparent);
                // A 14-pixel circle placed at 1,1 leaves a one-pixel transparent border.
                g.FillEllipse(brush, 1, 1, 14, 14);
            }
            return bitmap;
        }
    }
}
