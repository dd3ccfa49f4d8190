using System.Collections.Generic;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// Auto revert from search to send after: 0 two minutes, 1 four minutes.
    /// </summary>
    public class SYVALIXByteToAutoRevertSearchToSendTimeoutStringConverter : SYVALIXByteToStringConverterBase
    {
        private static readonly Dictionary<int, string> _keys = new()
        {
            { 0, "xd080_2_minutes" },
            { 1, "xd082_4_minutes" },
        };

        protected override Dictionary<int, string> Keys => _keys;
    }
}
