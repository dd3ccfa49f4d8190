using System.Collections.Generic;

namespace NORLANIA.Util
{
    /// <summary>
    /// Maps raw setting bytes read from the device to display values. Indexing with a code that has
    /// no entry throws KeyNotFoundException, so use TryGetValue where a device may report an
    /// unlisted code.
    /// </summary>
    public static class SYVALIXLookUpTable
    {
        public static readonly Dictionary<byte, bool> EnableDisableState = new()
        {
            { 0, false },
            { 1, true },
        };
        
        /// <summary>
        /// Codes 0 to 12 are contiguous language tags; 255 stands apart and maps to a label instead
        /// of a tag.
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

        public static readonly Dictionary<byte, string> AudioGuidance = new()
        {
            { 0, "Analog" },
            { 1, "Digital" },
        };

        public static readonly Dictionary<byte, string> FineSearchGuidance = new()
        {
            { 0, "Cross" },
            { 1, "Arrow" },
            { 2, "Runway" },
            { 3, "Guided" },
            { 4, "Guided Pro" },
        };

        public static readonly Dictionary<byte, string> AutoRevertSearchToSendTimeout = new()
        {
            { 0, "2min" },
            { 1, "4min" },
        };

        public static readonly Dictionary<byte, string> GroupCheckDistance = new()
        {
            { 0, "Touring, 1m" },
            { 1, "Snowmobile, 5m" },
        };

        public static readonly Dictionary<byte, string> BatteryType = new()
        {
            { 0, "al" },
            { 1, "li" },
        };

        public static readonly Dictionary<byte, string> Family = new()
        {
            { 0, "2" },
            { 1, "S2" }
        };
    }
}
