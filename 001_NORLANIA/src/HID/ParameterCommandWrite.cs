/*
 * Turns the fields of a Prilano2 model into flash-parameter writes, each handed with its
 * FlashParameter id to WriteParameterCommand.Transmit. Text and two-state fields are mapped to
 * their byte key through ReverseLookup over the MappingDictionariesPrilano2 tables. Numeric fields
 * are cast straight to byte. The menu visibility set and the inventory number go out as byte
 * arrays. The writers are independent of one another, so callers choose which settings to send and
 * in what order.
 */
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Util;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NORLANIA.HID
{
    /// <summary>
    /// Each writer converts one Prilano2 setting into the byte form of one flash parameter and
    /// transmits it.
    /// </summary>
    public class ParameterCommandWrite
    {
        /// <summary>
        /// If Language holds a string that no dictionary entry has, ReverseLookup yields key 0, and
        /// index 0 is sent with no error.
        /// </summary>
        public static void writeLanguage(Prilano2 barry)
        {
            // map Language selected string to index
            byte lang = ReverseLookup(MappingDictionariesPrilano2.Language, barry.Language);
            WriteParameterCommand.Transmit(FlashParameter.USER_LANGUAGE, lang);
        }

        public static void writeVoiceEnable(Prilano2 barry)
        {
            byte enabled = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.VoiceGuidance);
            WriteParameterCommand.Transmit(FlashParameter.USER_VOICE_ENABLE, enabled);
        }

        public static void writeVoiceGuidanceUnlock(Prilano2 barry)
        {
            byte enabled = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.VoiceGuidanceUnlock);
            WriteParameterCommand.Transmit(FlashParameter.USER_SHOW_VOICE_MENU, enabled);
        }

        public static void writeProsearchMode(Prilano2 barry)
        {
            byte enabled = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.ProSearch);
            WriteParameterCommand.Transmit(FlashParameter.USER_PROSEARCH_MODE, enabled);
        }

        /// <summary>
        /// The explicit byte cast keeps only the low eight bits in unchecked code, so a value of
        /// 300 would be sent as 44.
        /// </summary>
        public static void writeToneMode(Prilano2 barry)
        {
            byte val = (byte)barry.AudioGuidance;
            WriteParameterCommand.Transmit(FlashParameter.USER_TONE_MODE, val);
        }

        public static void writePinpointLook(Prilano2 barry)
        {
            byte val = (byte)barry.FineSearchGuidance;
            WriteParameterCommand.Transmit(FlashParameter.USER_PINPOINT_LOOK, val);
        }

        public static void writeGroupcheckPro(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.ProCheck);
            WriteParameterCommand.Transmit(FlashParameter.USER_GROUPCHECK_PRO, val);
        }

        public static void writeAutoRevertSend(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.AutoRevertSearchToSend);
            WriteParameterCommand.Transmit(FlashParameter.USER_AUTO_REVERT_SEND, val);
        }

        /// <summary>
        /// The same truncation applies here: the timeout reaches the device unchanged only if it
        /// lies between 0 and 255.
        /// </summary>
        public static void writeRevertTimeout(Prilano2 barry)
        {
            byte val = (byte)barry.AutoRevertSearchToSendTimeout;
            WriteParameterCommand.Transmit(FlashParameter.USER_REVERT_TIMEOUT, val);
        }

        public static void writeVitalInfo(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.VitalData);
            WriteParameterCommand.Transmit(FlashParameter.USER_VITAL_INFO, val);
        }

        public static void writeGroupCheckMode(Prilano2 barry)
        {
            byte val = (byte)barry.GroupCheckDistance;
            WriteParameterCommand.Transmit(FlashParameter.USER_GROUPCHECK_MODE, val);
        }

        public static void writeBLEEnable(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.Bluetooth);
            WriteParameterCommand.Transmit(FlashParameter.USER_BLE_ENABLE, val);
        }

        public static void writeFactorySettings(Prilano2 barry)
        { }

        public static void writeDarkMode(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.DarkMode);
            WriteParameterCommand.Transmit(FlashParameter.USER_DARK_MODE, val);
        }

        public static void writeSilentMode(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.SilentMode);
            WriteParameterCommand.Transmit(FlashParameter.USER_SILENT_MODE, val);
        }

        public static void writeShowGroupCheck(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.ShowGroupCheckMenuVisibility);
            WriteParameterCommand.Transmit(FlashParameter.USER_SHOW_GROUPCHECK, val);
        }

        public static void writeShowUserSettings(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.ShowSettingsMenuVisibility);
            WriteParameterCommand.Transmit(FlashParameter.USER_SHOW_USER_SETTING, val);
        }

        public static void writeShowMenuService(Prilano2 barry)
        {
            byte val = ReverseLookup(MappingDictionariesPrilano2.EnableDisableState, barry.ShowServiceInfoMenuVisibility);
            WriteParameterCommand.Transmit(FlashParameter.USER_SHOW_MENU_SERVICE, val);
        }

        /// <summary>
        /// Sent as one multi-byte parameter in whatever raw form ToRaw produces.
        /// </summary>
        public static void writeCtlShowMenus(Prilano2 barry)
        {
            byte[] val = barry.CtlShowMenus.ToRaw();
            WriteParameterCommand.Transmit(FlashParameter.CTL_SHOW_MENUS, val);
        }

        /// <summary>
        /// PadRight fills with zero characters up to 12 but never shortens. "AB12" becomes 4 text
        /// bytes plus 8 zero bytes, while a 15-character number is sent as 15 bytes. Non-ASCII
        /// characters take more than one UTF-8 byte, so the byte count can exceed 12 even for
        /// shorter text. A null InventoryNumber throws.
        /// </summary>
        public static void writeInventoryNumber(Prilano2 barry)
        {
            char padding_char = (char)0x00;
            var byte_array = Encoding.UTF8.GetBytes(barry.InventoryNumber.PadRight(12, padding_char));
            WriteParameterCommand.Transmit(FlashParameter.USER_INVENTORY_NB, byte_array);
        }

        /// <summary>
        /// Get key in dictionary for a specific value
        /// </summary>
        private static byte ReverseLookup(Dictionary<byte, string> dict, string value)
        {
            // Returns the key of the first entry, in dictionary enumeration order, whose value
            // equals the argument. With no match, FirstOrDefault gives a default pair, so the key
            // is 0, which cannot be told apart from a real entry with key 0.
            return dict.FirstOrDefault(x => x.Value == value).Key;
        }

        /// <summary>
        /// Same search for two-state tables. If two keys map to the same bool, the first one
        /// enumerated wins, and with no match the result is 0.
        /// </summary>
        private static byte ReverseLookup(Dictionary<byte, bool> dict, bool value)
        {
            return dict.FirstOrDefault(x => x.Value == value).Key;
        }
    }
}
