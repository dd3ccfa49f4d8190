/*
 * Maps numeric access levels, spaced by ten, to their names, plus the inverse name-to-number map.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORLANIA.Util
{
    internal class LicenceNameLookup
    {
        //AccessLevel
        public static readonly Dictionary<int, string> AccessLevel = new Dictionary<int, string>
        {
            { 0, "NONE" },
            { 10, "BASIC" },
            { 20, "SERVICE" },
            { 30, "ADMINISTRATION" },
            { 40, "PRODUCTION" },
            { 50, "DEVELOPER" }
        };

        /// <summary>
        /// ToDictionary throws on duplicate names; the six names above are distinct.
        /// </summary>
        public static readonly Dictionary<string, int> AccessLevelReverse = AccessLevel.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
    }
}
