using System;

namespace JALRIVIO.IxriNix.UI.Utils
{
    /// <summary>
    /// The units of saved space; their names are the texts shown (UiStringValues' unit texts).
    /// </summary>
    public enum Units
    {
        KB,
        MB,
        GB
    }

    public static class UnitConvertor
    {
        /// <summary>
        /// Splits a byte count into a whole part, a fraction rounded to the given decimals and the
        /// unit (1000-based) that keeps the whole part under 1000; GB holds any larger figure.
        /// Example: 2,500,000 bytes give 2, 0.5 and MB.
        /// </summary>
        public static void ConvertBytesTo(ulong bytes, int decimals, out int integer, out double fraction, out Units unit)
        {
            double value = bytes / 1000.0;
            unit = Units.KB;
            while (Math.Round(value, decimals) >= 1000 && unit < Units.GB)
            {
                value /= 1000;
                unit++;
            }

            value = Math.Round(value, decimals);
            integer = (int)value;
            fraction = Math.Round(value - integer, decimals);
        }
    }
}
