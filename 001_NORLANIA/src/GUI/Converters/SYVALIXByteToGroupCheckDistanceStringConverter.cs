using System.Collections.Generic;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// Group check distance: 0 touring (1 m), 1 snowmobile (5 m).
    /// </summary>
    public class SYVALIXByteToGroupCheckDistanceStringConverter : SYVALIXByteToStringConverterBase
    {
        private static readonly Dictionary<int, string> _keys = new()
        {
            { 0, "xd091_touring_1m" },
            { 1, "xd093_snowmobile_5m" },
        };

        protected override Dictionary<int, string> Keys => _keys;
    }
}
