using System.Collections.Generic;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// Battery type: 0 alkaline, 1 lithium.
    /// </summary>
    public class SYVALIXByteToBatteryTypeStringConverter : SYVALIXByteToStringConverterBase
    {
        private static readonly Dictionary<int, string> _keys = new()
        {
            { 0, "xd215_alkaline" },
            { 1, "xd216_lithium" },
        };

        protected override Dictionary<int, string> Keys => _keys;
    }
}
