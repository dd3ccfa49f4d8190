using System.Collections.Generic;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// Fine search guidance: 0 cross, 1 arrow, 2 runway, 3 guided, 4 guided pro.
    /// </summary>
    public class SYVALIXByteToFineSearchGuidanceStringConverter : SYVALIXByteToStringConverterBase
    {
        private static readonly Dictionary<int, string> _keys = new()
        {
            { 0, "xd076_cross" },
            { 1, "xd075_arrow" },
            { 2, "xd074_runway" },
            { 3, "xd077_guided" },
            { 4, "xd078_guided_pro" },
        };

        protected override Dictionary<int, string> Keys => _keys;
    }
}
