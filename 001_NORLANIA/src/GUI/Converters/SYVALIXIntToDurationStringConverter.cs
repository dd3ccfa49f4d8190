using System;
using System.Globalization;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// A duration counted by the device in seconds, as hours, minutes and seconds ("1234:05:09 h").
    /// No value or a negative count gives an empty text. Target type, parameter and culture may be
    /// null.
    /// </summary>
    public class SYVALIXIntToDurationStringConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible))
                return "";
            long seconds = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (seconds < 0)
                return "";
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:D2}:{2:D2} h", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }
}
