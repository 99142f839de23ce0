using System;

namespace Prototype.Business.Model.Lib
{
    /// <summary>
    /// Helpers for the '/'-separated links (xlink:href) and relative paths of a submission, and
    /// the delimiter of the id lists ("|id|id|") matched against them.
    /// </summary>
    public static class HrefOptions
    {
        public const string Delimiter = "|";

        private static readonly char[] Separators = new char[] { '/', '\\' };

        /// <summary>The link without surrounding spaces and trailing separators.</summary>
        public static string PathTrim(string href)
        {
            string trimmed = (href ?? string.Empty).Trim();
            return trimmed.Length > 1 ? trimmed.TrimEnd(Separators) : trimmed;
        }

        /// <summary>The parts joined with one '/' between each two.</summary>
        public static string Combine(params string[] parts)
        {
            string href = string.Empty;
            for (int i = 0; i < parts.Length; i++)
            {
                string part = (parts[i] ?? string.Empty).Trim();
                if (part.Length == 0)
                {
                    continue;
                }
                href = href.Length == 0 ? part : href.TrimEnd(Separators) + "/" + part.TrimStart(Separators);
            }
            return href;
        }
    }
}
