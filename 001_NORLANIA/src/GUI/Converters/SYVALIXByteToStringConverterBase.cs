using NORLANIA.Util;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NORLANIA.GUI.Converters
{
    /// <summary>
    /// Maps a setting code read from the device to its text in the current language. A code
    /// without an entry is shown as the number itself; no value gives an empty text. Target type,
    /// parameter and culture may be null: reports and server models call Convert directly, with the
    /// signature of a WPF value converter (no WPF type is needed, so it also runs without WPF).
    /// </summary>
    public abstract class SYVALIXByteToStringConverterBase
    {
        /// <summary>
        /// Resource key of the text for each code.
        /// </summary>
        protected abstract Dictionary<int, string> Keys { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible))
                return "";
            int code = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (Keys.TryGetValue(code, out string key))
                return TranslationSource.Instance[key];
            return code.ToString(CultureInfo.InvariantCulture);
        }
    }
}
