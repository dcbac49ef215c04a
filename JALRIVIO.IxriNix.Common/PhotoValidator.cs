using System;
using System.IO;
using System.Linq;

namespace JALRIVIO.IxriNix.Common
{
    /// <summary>
    /// Tells which files are photos the program shrinks: the JPEG types of the file dialog's filter.
    /// </summary>
    public static class PhotoValidator
    {
        private static readonly string[] JpegExtensions = { ".jpeg", ".jpg", ".jpe", ".jfif" };

        public static bool IsFileJpegType(string path)
        {
            string extension = Path.GetExtension(path);
            return JpegExtensions.Any(jpeg => string.Equals(jpeg, extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
