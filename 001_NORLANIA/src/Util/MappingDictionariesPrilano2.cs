/*
 * Static lookup tables that turn raw device setting codes into booleans, language tags and display
 * labels, plus tables from bool to int and to display text. Using a key that is not listed with
 * the indexer throws KeyNotFoundException. LanguageReverseToInt is built from Language, which
 * works because static fields initialize in textual order; for example "en" maps back to 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORLANIA.Util
{
    public static class MappingDictionariesPrilano2
    {
        /// <summary>
        /// Keyed by byte like Language, while the label tables below use int keys.
        /// </summary>
        public static readonly Dictionary<byte, bool> EnableDisableState = new()
        {
            { 0, false },
            { 1, true },
        };
        
        /// <summary>
        /// Codes 0 to 12 map to short language tags and 255 to "user select"; codes 13 to 254 have
        /// no entry.
        /// </summary>
        public static readonly Dictionary<byte, string> Language = new()
        {
            { 0, "de" },
            { 1, "en" },
            { 2, "fr" },
            { 3, "it" },
            { 4, "es" },
            { 5, "sv" },
            { 6, "nb" },
            { 7, "ja" },
            { 8, "sk" },
            { 9, "pl" },
            { 10, "cs" },
            { 11, "ru" },
            { 12, "cn" },
            { 255, "user select" },
        };

        public static readonly Dictionary<int, string> AudioGuidance = new()
        {
            { 0, "Analog" },
            { 1, "Digital" },
        };

        public static readonly Dictionary<int, string> FineSearchGuidance = new()
        {
            { 0, "Cross" },
            { 1, "Arrow" },
            { 2, "Runway" },
            { 3, "Guided" },
            { 4, "Guided Pro" },
        };

        public static readonly Dictionary<int, string> AutoRevertSearchToSendTimeout = new()
        {
            { 0, "2min" },
            { 1, "4min" },
        };

        public static readonly Dictionary<int, string> GroupCheckDistance = new()
        {
            { 0, "Touring, 1m" },
            { 1, "Snowmobile, 5m" },
        };

        public static readonly Dictionary<int, string> BatteryType = new()
        {
            { 0, "al" },
            { 1, "li" },
        };

        /// <summary>
        /// Values are display strings, not numbers.
        /// </summary>
        public static readonly Dictionary<int, string> Family = new()
        {
            { 0, "2" },
            { 1, "S2" }
        };

        /// <summary>
        /// The inverse of EnableDisableState, but typed from bool to int rather than from byte to
        /// bool.
        /// </summary>
        public static readonly Dictionary<bool, int> BoolToInt = new()
        {
            { false, 0 },
            { true, 1 },
        };

        public static readonly Dictionary<bool, string> BoolToOnOffString = new()
        {
            { false, "Off" },
            { true, "On" },
        };

        public static readonly Dictionary<bool, string> BoolToPassedFailedString = new()
        {
            { false, "Failed" },
            { true, "Passed" },
        };

        /// <summary>
        /// Language read the other way round, from the tag to its code.
        /// </summary>
        public static readonly Dictionary<string, int> LanguageReverseToInt = Language.ToDictionary(entry => entry.Value, entry => (int)entry.Key);
    }
}
