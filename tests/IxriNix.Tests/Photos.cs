/*
 * Builds a 200×150 bitmap filled with a coloured pattern plus per-pixel noise and saves it through
 * the system's JPEG encoder at the given quality, returning the path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace JALRIVIO.IxriNix.Tests
{
    /// <summary>
    /// Makes JPEG photos for the tests: at quality 100 one shrinks when re-encoded, at quality 5 it does not.
    /// </summary>
    internal static class Photos
    {
        public static string Make(string folder, string name, long quality)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            // Seeding from the name's hash gives the same pixels for the same name within one run.
            var random = new Random(name.GetHashCode());
            using (var bitmap = new Bitmap(200, 150))
            using (var parameters = new EncoderParameters(1))
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        // Red is x, which stays below 200, so it never needs wrapping. The random
                        // 0–39 offset on green adds detail that high-quality JPEG keeps and
                        // re-encoding can shed.
                        bitmap.SetPixel(x, y, Color.FromArgb(x, (y + random.Next(40)) % 256, (x + y) % 256));
                    }
                }
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                // First throws if no encoder reports the JPEG format.
                bitmap.Save(path, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
            }
            return path;
        }
    }
}
