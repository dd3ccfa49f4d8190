/*
 * Reads device parameters and turns them into .NET values. Every method passes one FlashParameter
 * descriptor to Commands.ReadParameterCommand.Transmit, then decodes the payload that starts at
 * byte 4 of the response. Text fields are cut to 12 bytes and UTF-8 decoded, flags are mapped
 * through EnableDisableState, single-byte settings are returned as raw numbers, and dates, bit
 * fields and counters are built from 4 or 8 bytes. The methods keep no state between calls. A
 * response too short for the bytes a method reads makes SubArray throw ArgumentException, or makes
 * the indexer throw IndexOutOfRangeException.
 */
namespace NORLANIA.HID
{
    public class ParameterCommandRead
    {
        /// <summary>
        /// The 12 bytes taken match the ByteAmount of SERIAL_NUMBER. TrimStart('0') strips leading
        /// zero digit characters, not NULs, so "000012345678" comes back as "12345678".
        /// </summary>
        public static string ReadSerialNumber()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.SERIAL_NUMBER);
            response = response.SubArray(4, 12); // Byte 0-3 is the Parameter Number
            return System.Text.Encoding.UTF8.GetString(response).TrimStart('0');
        }

        /// <summary>
        /// The payload is NUL-padded text: TrimEnd('\0') removes trailing NUL characters, so
        /// "INV42" followed by seven NUL bytes gives "INV42". Leading zeros are kept here, unlike
        /// in the serial number reads.
        /// </summary>
        public static string ReadInventoryNumber()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_INVENTORY_NB);
            response = response.SubArray(4, 12); // Byte 0-3 is the Parameter Number
            return System.Text.Encoding.UTF8.GetString(response).TrimEnd('\0');
        }

        /// <summary>
        /// The language byte is used as a key into the Language dictionary. A byte with no entry
        /// falls back to the entry at key 255. If key 255 is also missing, the second lookup throws
        /// KeyNotFoundException to the caller.
        /// </summary>
        public static string ReadLanguage()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_LANGUAGE);
            try
            {
                return Util.MappingDictionariesPrilano2.Language[(byte) response[4]];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return Util.MappingDictionariesPrilano2.Language[255];
            }
        }

        /// <summary>
        /// Returns the raw setting byte, so the result is always between 0 and 255; no mapping or
        /// range check is applied.
        /// </summary>
        public static int ReadGroupCheckMode()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_GROUPCHECK_MODE);
            return response[4];
        }

        /// <summary>
        /// Unlike ReadLanguage, there is no fallback here: a byte that is not a key in
        /// EnableDisableState throws KeyNotFoundException. The same holds for every boolean reader
        /// below.
        /// </summary>
        public static bool ReadBLEEnable()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_BLE_ENABLE);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadProsearchMode()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_PROSEARCH_MODE);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        /// <summary>
        /// Raw byte from 0 to 255, returned without mapping.
        /// </summary>
        public static int ReadToneMode()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_TONE_MODE);
            return response[4];
        }

        public static int ReadPinpointLook()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_PINPOINT_LOOK);
            return response[4];
        }

        public static bool ReadGroupcheckPro()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_GROUPCHECK_PRO);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadAutoRevertSend()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_AUTO_REVERT_SEND);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        /// <summary>
        /// The raw byte is returned unchanged, with no unit conversion.
        /// </summary>
        public static int ReadRevertTimeout()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_REVERT_TIMEOUT);
            return response[4];
        }

        public static bool ReadVitalInfo()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_VITAL_INFO);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        /// <summary>
        /// Returns only response[4] as an int in the range 0 to 255.
        /// </summary>
        public static int ReadBatteryType()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.BATTERY_TYPE);
            return response[4];
        }

        /// <summary>
        /// The 8 bytes that follow the header are handed unchanged to the BarryDate constructor,
        /// which does the decoding. The other two date readers work the same way.
        /// </summary>
        public static Models.BarryDate ReadNextServiceDate()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.NEXT_SERVICE_DATE);
            byte[] bytes = response.SubArray(4, 8); // Byte 0-3 is the Parameter Number
            return new Models.BarryDate(bytes);
        }

        public static Models.BarryDate ReadLastServiceDate()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.LAST_SERVICE_DATE);
            byte[] bytes = response.SubArray(4, 8); // Byte 0-3 is the Parameter Number
            return new Models.BarryDate(bytes);
        }

        public static Models.BarryDate ReadManufactureDate()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.MANUFACT_DATE);
            byte[] bytes = response.SubArray(4, 8); // Byte 0-3 is the Parameter Number
            return new Models.BarryDate(bytes);
        }

        public static bool ReadShowGroupCheck()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_SHOW_GROUPCHECK);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadShowUserSettings()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_SHOW_USER_SETTING);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadShowMenuService()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_SHOW_MENU_SERVICE);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadVoiceEnable()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_VOICE_ENABLE);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadVoiceGuidanceUnlock()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_SHOW_VOICE_MENU);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadSilentMode()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_SILENT_MODE);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        public static bool ReadDarkMode()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.USER_DARK_MODE);
            return Util.MappingDictionariesPrilano2.EnableDisableState[response[4]];
        }

        /// <summary>
        /// The 4-byte payload is passed as-is to BarryBitField.
        /// </summary>
        public static Models.BarryBitField ReadCtlShowMenus()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.CTL_SHOW_MENUS);
            return new Models.BarryBitField(response.SubArray(4, 4));
        }

        /// <summary>
        /// BitConverter.ToInt32 reads the 4 bytes in the host's byte order. On a little-endian
        /// machine, 10 00 00 00 gives 16, and a payload whose top bit is set comes out negative.
        /// </summary>
        public static int ReadTotalOperatingDuration()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.CTL_DEVICE_LIFE_TIME);
            return System.BitConverter.ToInt32(response.SubArray(4, 4), 0);
        }

        /// <summary>
        /// Decoded in the same way as ReadTotalOperatingDuration: a signed 32-bit value in host
        /// byte order.
        /// </summary>
        public static int ReadTotalTimeInSearchMode()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.CTL_DEVICE_LIFE_TIME_IN_RX);
            return System.BitConverter.ToInt32(response.SubArray(4, 4), 0);
        }

        /// <summary>
        /// Decoded exactly like ReadSerialNumber: 12 bytes are UTF-8 decoded and leading '0'
        /// characters are stripped.
        /// </summary>
        public static string ReadSerialSupply()
        {
            var response = Commands.ReadParameterCommand.Transmit(FlashParameter.SERIAL_NUMBER_SUPPLY);
            response = response.SubArray(4, 12); // Byte 0-3 is the Parameter Number
            return System.Text.Encoding.UTF8.GetString(response).TrimStart('0');
        }
    }
}
