using System.Collections.Generic;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// Audio guidance: 0 analog, 1 digital.
    /// </summary>
    public class SYVALIXByteToAudioGuidanceStringConverter : SYVALIXByteToStringConverterBase
    {
        private static readonly Dictionary<int, string> _keys = new()
        {
            { 0, "xd068_analog" },
            { 1, "xd070_digital" },
        };

        protected override Dictionary<int, string> Keys => _keys;
    }
}
