using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MyDownloader.Core
{
    public static class ByteFormatter
    {
        private const string Units = "KMGT";

        /// <summary>
        /// Size text such as "12.5MB", "300 K" or "4096" (bytes) to bytes; 0 when the text is no size.
        /// </summary>
        public static long getNumBySize(string size)
        {
            Match m = Regex.Match(size ?? "", @"^\s*(\d+(?:\.\d+)?)\s*([KMGT]?)B?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                return 0;
            }
            int power = m.Groups[2].Value.Length == 0 ? 0 : Units.IndexOf(char.ToUpperInvariant(m.Groups[2].Value[0])) + 1;
            return (long)(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * Math.Pow(1024, power));
        }

        public static long ToLong(string size)
        {
            return getNumBySize(size);
        }

        /// <summary>
        /// Bytes to text with the largest whole unit, e.g. 1536 to "1.5KB".
        /// </summary>
        public static string convertFileSize(long size)
        {
            double value = size;
            int power = 0;
            while (value >= 1024 && power < Units.Length)
            {
                value /= 1024;
                power++;
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture) + (power == 0 ? "" : Units[power - 1].ToString()) + "B";
        }
    }
}
