using System;
using System.Collections.Generic;
using System.Globalization;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// The product name printed as the report title for a device's hardware index (device info
    /// byte 4): 7 takes the B firmware (Prilano 2), 8 the S firmware (Prilano S2), see
    /// UpdateFirmwareCommand. Any other index (prototypes up to 6) is shown as the number itself; no
    /// value gives an empty text. Target type, parameter and culture may be null.
    /// </summary>
    public class SYVALIXByteToHardwareIndexToStringConverter
    {
        private static readonly Dictionary<int, string> _products = new()
        {
            { 7, "Prilano 2" },
            { 8, "Prilano S2" },
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible))
                return "";
            int index = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (_products.TryGetValue(index, out string product))
                return product;
            return index.ToString(CultureInfo.InvariantCulture);
        }
    }
}
