using System;
using System.Globalization;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// The product name printed as the report title for a device's hardware index (status byte 23,
    /// bits 5-7, so 0 to 7). Any other value is shown as the number itself; no value gives an empty
    /// text. Target type, parameter and culture may be null.
    /// </summary>
    public class SYVALIXByteToHardwareIndexToStringConverter
    {
        public const string PRODUCT_NAME = "Prilano®";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible))
                return "";
            int index = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (index >= 0 && index <= 7)
                return PRODUCT_NAME;
            return index.ToString(CultureInfo.InvariantCulture);
        }
    }
}
