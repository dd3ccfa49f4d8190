/*
 * Holds language codes as compile-time string constants. Each use is inlined into the calling
 * assembly, so changing a value requires rebuilding its callers.
 */
namespace NORLANIA.Models
{
    /// <summary>
    /// Language Coutry Code Set, ISO 639-1
    /// </summary>
    public static class CultureCodes
    {
        /// <summary>
        /// Every value is a lowercase two-letter string, so case-sensitive comparisons need input
        /// in the same case.
        /// </summary>
        public const string Czech = "cs";
        public const string German = "de";
        public const string English = "en";
        public const string Spaish = "es";
        public const string French = "fr";
        public const string Italian = "it";
        public const string Japanese = "ja";
        public const string Norwegian = "no";
        public const string Polish = "pl";
        public const string Russian = "ru";
        public const string Slovenian = "sl";
        public const string Swedish = "sv";
        public const string Chinese = "cn";
    }
}
