/*
 * Writes the devices of a Prilano2Store to a delimiter-separated text file. Export builds one
 * header line and then one row for each entry in the store's List, all in a StringBuilder, and
 * writes the result in one call. BuildHeader and BuildRow pick their columns by the same checks:
 * the store's DeviceFamily equal to 1, and the licence level given at construction. The two
 * methods must therefore change together, or cells shift against their headers. Every row cell
 * passes through ConvertValueToString and Escape, which quote a value only when it holds the
 * delimiter or a double quote. Any exception while building or writing makes Export return false.
 */
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Collections.Generic;
using System.Text;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Holds only the delimiter and the licence level, both fixed at construction. One instance
    /// therefore gives the same column layout for every store with the same DeviceFamily.
    /// </summary>
    public class DeviceListFile
    {
        /// <summary>
        /// Decides whether the Developer and Organization columns appear, in the header and in the
        /// rows alike.
        /// </summary>
        private readonly LicenceLevel _licenceLevel;

        /// <summary>
        /// The constructor always replaces this initializer. A null, empty or whitespace argument
        /// gives ",", so later code can count on a non-empty delimiter.
        /// </summary>
        private readonly string _delimiter = ",";

        // ctor
        public DeviceListFile(string delimiter, LicenceLevel licenceLevel)
        {
            // if the delimiter is not set, default to ","
            _delimiter = string.IsNullOrWhiteSpace(delimiter) ? "," : delimiter;

            _licenceLevel = licenceLevel;
        }

        /// <summary>
        /// Returns true once the file is written. Any exception is swallowed and gives false, so
        /// callers learn no reason for a failure. An existing file at filePath is overwritten, and
        /// an empty List yields a file with only the header line.
        /// </summary>
        public bool Export(string filePath, Prilano2Store prilano2Store)
        {
            try
            {
                // The whole text is built in memory first, so an exception while building a row
                // leaves any existing file at filePath untouched.
                var sb = new StringBuilder();
                sb.AppendLine(this.BuildHeader(prilano2Store));
                // Rows keep the order of the store's List.
                foreach (var prilano in prilano2Store.List)
                {
                    sb.AppendLine(this.BuildRow(prilano2Store, prilano));
                }
                // AppendLine ends each line with Environment.NewLine. Encoding.UTF8 makes
                // WriteAllText put a UTF-8 byte order mark before the text.
                System.IO.File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Column counts traced from the checks below: 24 columns always. DeviceFamily 1 adds 6
        /// (language, four settings, group check distance). A level at or above Developer adds 2. A
        /// level at or above Organization together with DeviceFamily 1 adds 12. A family 1 export
        /// at a level that meets both licence checks has 24 + 6 + 2 + 12 = 44 columns.
        /// </summary>
        private string BuildHeader(Prilano2Store prilano2Store)
        {
            // Labels come from TranslationSource, so the header text follows the active language
            // while the column order stays fixed.
            var csvSb = new List<string>();

            csvSb.Add(TranslationSource.Instance["xd142_serial_number"]);
            csvSb.Add(TranslationSource.Instance["xd141_inventory_number"]);
            csvSb.Add(TranslationSource.Instance["xh065_last_service_date"]);
            csvSb.Add(TranslationSource.Instance["xh021_next_maintenance"]);
            csvSb.Add(TranslationSource.Instance["xd200_self_test"]);
            csvSb.Add(TranslationSource.Instance["xd202_battery"]);
            csvSb.Add(TranslationSource.Instance["xd203_battery_type"]);
            csvSb.Add(TranslationSource.Instance["xd149_warranty_expiration"]);
            csvSb.Add(TranslationSource.Instance["xd005_fw"]);
            csvSb.Add(TranslationSource.Instance["xd006_hw"]);
            csvSb.Add(TranslationSource.Instance["xd201_bootloader"]);

            // DeviceFamily is read from the store, not from each device, so every row gets the
            // same columns whatever the device's own Family is.
            if (prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(TranslationSource.Instance["xg035_language"]);
            }
            csvSb.Add(TranslationSource.Instance["xd210_family"]);

            // Relies on the enum order: any level at or above Developer gets these columns.
            if (_licenceLevel >= LicenceLevel.Developer)
            {
                csvSb.Add(TranslationSource.Instance["xd204_manufacturing_date"]);
                csvSb.Add(TranslationSource.Instance["xd217_serial_number_supply"]);
            }

            // Settings
            if (prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(TranslationSource.Instance["xd061_pro_search"]);
                csvSb.Add(TranslationSource.Instance["xd062_audio_guidance"]);
                csvSb.Add(TranslationSource.Instance["xd063_fine_search_guidance"]);
                csvSb.Add(TranslationSource.Instance["xd064_pro_check"]);
            }
            
            csvSb.Add(TranslationSource.Instance["xd065_auto_revert_to_send"]);
            csvSb.Add(TranslationSource.Instance["xd066_auto_revert_to_send_timeout"]);
            csvSb.Add(TranslationSource.Instance["xd067_vital_data"]);

            // Both conditions must hold: for any other family, an Organization-level licence adds
            // no columns here.
            if (_licenceLevel >= LicenceLevel.Organization && prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(TranslationSource.Instance["xd110_dark_mode"]);
                csvSb.Add(TranslationSource.Instance["xd120_silent_mode"]);
            }
            
            if (prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(TranslationSource.Instance["xd090_group_check_distance"]);
            }
            

            // Statistics
            csvSb.Add(TranslationSource.Instance["xd143_total_operating_duration"]);
            // Both statistics labels pair with durations that BuildRow formats as days, hours and
            // minutes.
            csvSb.Add(TranslationSource.Instance["xd144_time_in_search_mode"]);

            csvSb.Add(TranslationSource.Instance["xd056_voice_unlock_short"]);
            csvSb.Add(TranslationSource.Instance["xd214_voice_guidance"]);
            csvSb.Add(TranslationSource.Instance["xd225_audio_voice_type"]);
            csvSb.Add(TranslationSource.Instance["xd209_audio_version"]);
            csvSb.Add(TranslationSource.Instance["xd208_gui_version"]);
            csvSb.Add(TranslationSource.Instance["xd206_firmware_ble_version"]);
            csvSb.Add(TranslationSource.Instance["xd207_bootloader_ble_version"]);

            //Menu Visibility
            if (_licenceLevel >= LicenceLevel.Organization && prilano2Store.DeviceFamily == 1)
            {
                // These ten labels match the ten visibility flags in BuildRow by position only;
                // for example, the show_startup_text label sits over the OwnerMenuVisibility
                // value.
                csvSb.Add(TranslationSource.Instance["xd211_show_group_check"]); //MenuGroupCheckVisibility
                csvSb.Add(TranslationSource.Instance["xd212_show_device_settings"]);
                csvSb.Add(TranslationSource.Instance["xd213_show_service_info"]);
                csvSb.Add(TranslationSource.Instance["xd218_show_display_language"]);
                csvSb.Add(TranslationSource.Instance["xd219_show_voice_guidance"]);
                csvSb.Add(TranslationSource.Instance["xd220_show_startup_text"]);
                csvSb.Add(TranslationSource.Instance["xd221_show_advanced_settings"]);
                csvSb.Add(TranslationSource.Instance["xd222_show_group_check_distance"]);
                csvSb.Add(TranslationSource.Instance["xd223_show_bluetooth"]);
                csvSb.Add(TranslationSource.Instance["xd224_show_factory_settings"]);
            }

            // The labels are joined as they are, without passing through Escape.
            return string.Join(_delimiter ?? ",", csvSb);
        }

        /// <summary>
        /// Produces one data line for a device. Each Add must sit at the same position, and under
        /// the same condition, as its label in BuildHeader. Mapped values such as SelfTest or
        /// BatteryType are looked up in MappingDictionariesPrilano2 by their raw property value; if
        /// a lookup throws, Export returns false.
        /// </summary>
        private string BuildRow(Prilano2Store prilano2Store, Prilano2 prilano)
        {
            var csvSb = new List<string>();
            csvSb.Add(this.ConvertValueToString(prilano.SerialNumber));
            csvSb.Add(this.ConvertValueToString(prilano.InventoryNumber));
            csvSb.Add(this.ConvertValueToString(prilano.LastServiceDate));
            csvSb.Add(this.ConvertValueToString(prilano.NextServiceDate));
            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToPassedFailedString[prilano.SelfTest]));
            csvSb.Add(this.ConvertValueToString(prilano.BatteryLevel));
            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BatteryType[prilano.BatteryType]));
            csvSb.Add(this.ConvertValueToString(prilano.WarrantyExpires));
            csvSb.Add(this.ConvertValueToString(prilano.FirmwareVersionWithSVN));
            csvSb.Add(this.ConvertValueToString(prilano.HardwareIndex));
            csvSb.Add(this.ConvertValueToString(prilano.BootloaderVersionWithSVN));
            if (prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(this.ConvertValueToString(prilano.Language));
            }
            
            // This cell shows each device's own Family mapped to text, apart from the store's
            // DeviceFamily that chose the columns.
            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.Family[prilano.Family]));

            if (_licenceLevel >= LicenceLevel.Developer)
            {
                csvSb.Add(this.ConvertValueToString(prilano.ManufacturingDate));
                csvSb.Add(this.ConvertValueToString(prilano.SerialSupply));
            }

            // Settings
            if (prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.ProSearch]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.AudioGuidance[prilano.AudioGuidance]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.FineSearchGuidance[prilano.FineSearchGuidance]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.ProCheck]));
            }
            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.AutoRevertSearchToSend]));
            // The timeout goes through its own mapping table rather than being written as a
            // number.
            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.AutoRevertSearchToSendTimeout[prilano.AutoRevertSearchToSendTimeout]));
            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.VitalData]));

            if (_licenceLevel >= LicenceLevel.Organization && prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.DarkMode]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.SilentMode]));
            }
            if (prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.GroupCheckDistance[prilano.GroupCheckDistance]));
            }
            

            // Statistics
            csvSb.Add(this.ConvertValueToString(TimeSpan.FromSeconds(prilano.TotalOperatingDuration).ToString(@"d\d\ hh\h\ mm\m")));
            // Both durations are held in seconds and shown as days, hours and minutes, with
            // seconds dropped. For example, 90061 s (86400 + 3600 + 60 + 1) becomes "1d 01h 01m".
            // Days are not padded, so ten days shows as "10d".
            csvSb.Add(this.ConvertValueToString(TimeSpan.FromSeconds(prilano.TotalTimeInSearchMode).ToString(@"d\d\ hh\h\ mm\m")));

            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.VoiceGuidanceUnlock]));
            csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.VoiceGuidance]));
            // These version and type values are written through their ToString, with no mapping.
            csvSb.Add(this.ConvertValueToString(prilano.AudioVoiceType));
            csvSb.Add(this.ConvertValueToString(prilano.AudioVersion));
            csvSb.Add(this.ConvertValueToString(prilano.GUIVersion));
            csvSb.Add(this.ConvertValueToString(prilano.FirmwareBLEVersionWithSVN));
            csvSb.Add(this.ConvertValueToString(prilano.BootloaderBLEVersionWithSVN));

            //Menu Visibility
            if (_licenceLevel >= LicenceLevel.Organization && prilano2Store.DeviceFamily == 1)
            {
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.ShowGroupCheckMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.ShowSettingsMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.ShowServiceInfoMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.LanguageMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.VoiceGuidanceMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.OwnerMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.AdvancedSearchSettingsMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.GroupCheckDistanceMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.BluetoothMenuVisibility]));
                csvSb.Add(this.ConvertValueToString(MappingDictionariesPrilano2.BoolToOnOffString[prilano.ResetToFactorySettingsMenuVisibility]));
            }
            // Each cell is already escaped, so this join only adds the same delimiter the header
            // uses.
            return string.Join(this._delimiter, csvSb);
        }

        /// <summary>
        /// Null becomes an empty cell. Any other object goes through its ToString and then Escape,
        /// so culture-sensitive values such as DateTime render in the current culture.
        /// </summary>
        private string ConvertValueToString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Strings skip the ToString call; both paths end in Escape.
            if (value is string str)
            {
                return this.Escape(str);
            }
            return this.Escape(value.ToString());
        }

        /// <summary>
        /// Applies CSV-style quoting with the instance delimiter: a value holding the delimiter or
        /// a double quote is wrapped in quotes, with inner quotes doubled. With delimiter ";" the
        /// value a;b becomes "a;b", and say "hi" becomes "say ""hi""". Null or empty input returns
        /// an empty string.
        /// </summary>
        private string Escape(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            // A delimiter of several characters is matched only as a whole substring.
            if (str.Contains(this._delimiter) || str.Contains("\""))
            {
                return "\"" + str.Replace("\"", "\"\"") + "\"";
            }
            return str;
        }
    }
}
