/*
 * Gathers Prilano2 units so a user can view and edit their settings as one, and then turns the
 * result back into a single Prilano2. The constructor pairs each Merged* property with a private
 * getter method below. Units enter through Add and leave through Remove or Clear, and emptying the
 * list reverts all edits. get_snapshot flattens edits and merged values into a new Prilano2.
 * get_copy builds a second view over the same units that carries only the edits. MimicDevice loads
 * one device's settings as edits.
 */
using System.Collections.Generic;
using System.Windows.Data;
using NORLANIA.Models.Barry2;

namespace NORLANIA.Models
{
    /// <summary>
    /// Combines the Prilano2 units in List into one view. Each property wraps a getter that reads
    /// one field from every unit. A setting counts as defined only when all units agree or it has
    /// been edited, and an edit stays with its property until it is reverted.
    /// </summary>
    public class MergedPrilano2
    {
        /// <summary>
        /// Each of these is wired by hand in four places: the constructor, Revert, get_snapshot and
        /// get_copy. A new one left out of Revert keeps its edit after Clear. Left out of
        /// get_snapshot, its field stays as new Prilano2() sets it. Left out of get_copy, its edit
        /// is missing from copies.
        /// </summary>
        public MergedString Language { get; }
        public MergedBinary VoiceGuidance { get; }
        public MergedBinary ProSearch { get; }
        public MergedNumber AudioGuidance { get; }
        public MergedNumber FineSearchGuidance { get; }
        public MergedBinary ProCheck { get; }
        public MergedBinary AutoRevertSearchToSend { get; }
        public MergedNumber AutoRevertSearchToSendTimeout { get; }
        public MergedBinary VitalData { get; }
        public MergedNumber GroupCheckDistance { get; }
        public MergedBinary Bluetooth { get; }
        public MergedNumber FactorySettings { get; }
        public MergedBinary VoiceGuidanceUnlock { get; }
        public MergedBinary ShowGroupCheckMenuVisibility { get; }
        public MergedBinary ShowSettingsMenuVisibility { get; }
        public MergedBinary ShowServiceInfoMenuVisibility { get; }
        /// <summary>
        /// Edited bit by bit through Data, keyed by BarryBitField, rather than through one Value.
        /// That is why get_copy and get_snapshot handle it apart from the rest.
        /// </summary>
        public MergedBitField CtlShowMenus { get; }
        public MergedBinary DarkMode { get; }
        public MergedBinary SilentMode { get; }
        public MergedNumber Family { get; }
        public MergedNumber DeviceType { get; }
        public MergedNumber HardwareIndex { get; }
        public MergedVersion FirmwareVersionWithSVN { get; }
        public MergedVersion BootloaderVersionWithSVN { get; }
        public MergedVersion FirmwareBLEVersionWithSVN { get; }
        public MergedVersion BootloaderBLEVersionWithSVN { get; }
        public MergedVersion GUIVersion { get; }
        public MergedVersion AudioVersion { get; }
        public MergedNumber AudioVoiceType { get; }
        public MergedNumber BatteryLevel { get; }
        public MergedNumber BatteryType { get; }
        public MergedString SerialNumber { get; }
        public MergedBinary SelfTest { get; }
        public MergedString InventoryNumber { get; }
        public MergedDate ManufacturingDate { get; }
        public MergedDate WarrantyExpires { get; }
        public MergedDate NextServiceDate { get; }
        public MergedDate LastServiceDate { get; }
        public MergedNumber TotalOperatingDuration { get; }
        public MergedNumber TotalTimeInSearchMode { get; }

        /// <summary>
        /// The units being merged; MergedBinary reads it through its parent reference on every
        /// read. Remove and Clear revert all edits once it is empty, while adding to or removing
        /// from it directly does not.
        /// </summary>
        public ContentObservableCollection<Prilano2> List { get; } = new ContentObservableCollection<Prilano2>();
		/// <summary>
		/// Static, so every MergedPrilano2 instance shares this one lock object for its List.
		/// </summary>
		private static object _lock = new object();
		
		/// <summary>
		/// Every wrapper is created here and never replaced, since the properties are get-only.
		/// Each wrapper holds this instance, so a view and its wrappers belong together.
		/// </summary>
		public MergedPrilano2()
        {
			// Registers List with WPF so bound views take _lock whenever they access it. Code that
			// changes List from another thread is expected to hold the same lock while doing so.
			BindingOperations.EnableCollectionSynchronization(List, _lock);
            // MergedBinary, for one, reads List only when Value or Defined is asked for, so units
            // added after construction are included.
            this.Language = new MergedString(this, get_language);
            this.VoiceGuidance = new MergedBinary(this, get_voice_guidance);
            this.ProSearch = new MergedBinary(this, get_pro_search);
            this.AudioGuidance = new MergedNumber(this, get_audio_guidance);
            this.FineSearchGuidance = new MergedNumber(this, get_fine_search_guidance);
            this.ProCheck = new MergedBinary(this, get_pro_check);
            this.AutoRevertSearchToSend = new MergedBinary(this, get_auto_revert_search_to_send);
            this.AutoRevertSearchToSendTimeout = new MergedNumber(this, get_auto_revert_search_to_send_timeout);
            this.VitalData = new MergedBinary(this, get_vital_data);
            this.GroupCheckDistance = new MergedNumber(this, get_group_check_distance);
            this.Bluetooth = new MergedBinary(this, get_bluetooth);
            this.FactorySettings = new MergedNumber(this, get_factory_settings);
            this.VoiceGuidanceUnlock = new MergedBinary(this, get_voice_guidance_unlock);
            this.ShowGroupCheckMenuVisibility = new MergedBinary(this, get_show_group_check_menu_visibility);
            this.ShowSettingsMenuVisibility = new MergedBinary(this, get_show_settings_menu_visibility);
            this.ShowServiceInfoMenuVisibility = new MergedBinary(this, get_show_service_info_menu_visibility);
            this.CtlShowMenus = new MergedBitField(this, get_ctl_show_menus);
            this.DarkMode = new MergedBinary(this, get_dark_mode);
            this.SilentMode = new MergedBinary(this, get_silent_mode);
            this.Family = new MergedNumber(this, get_family);
            this.DeviceType = new MergedNumber(this, get_device_type);
            this.HardwareIndex = new MergedNumber(this, get_hardware_index);
            this.FirmwareVersionWithSVN = new MergedVersion(this, get_firmware_version_with_svn);
            this.BootloaderVersionWithSVN = new MergedVersion(this, get_bootloader_version_with_svn);
            this.FirmwareBLEVersionWithSVN = new MergedVersion(this, get_firmware_ble_version_with_svn);
            this.BootloaderBLEVersionWithSVN = new MergedVersion(this, get_bootloader_ble_version_with_svn);
            this.GUIVersion = new MergedVersion(this, get_gui_version);
            this.AudioVersion = new MergedVersion(this, get_audio_version);
            this.AudioVoiceType = new MergedNumber(this, get_audio_voice_type);
            this.BatteryLevel = new MergedNumber(this, get_battery_level);
            this.BatteryType = new MergedNumber(this, get_battery_type);
            this.SerialNumber = new MergedString(this, get_serial_number);
            this.SelfTest = new MergedBinary(this, get_self_test);
            this.InventoryNumber = new MergedString(this, get_inventory_number);
            this.ManufacturingDate = new MergedDate(this, get_manufacturing_date);
            this.WarrantyExpires = new MergedDate(this, get_warranty_expires);
            this.NextServiceDate = new MergedDate(this, get_next_service_date);
            this.LastServiceDate = new MergedDate(this, get_last_service_date);
            this.TotalOperatingDuration = new MergedNumber(this, get_total_operating_duration);
            this.TotalTimeInSearchMode = new MergedNumber(this, get_total_time_in_search_mode);
        }

        /// <summary>
        /// Drops the edit held by each wrapper, so every property falls back to the value merged
        /// from List. Remove and Clear reach it through restart once the list is empty.
        /// </summary>
        public void Revert()
        {
            // For MergedBinary, Revert clears only its own flag, so the order of these calls does
            // not matter for those wrappers.
            this.Language.Revert();
            this.VoiceGuidance.Revert();
            this.ProSearch.Revert();
            this.AudioGuidance.Revert();
            this.FineSearchGuidance.Revert();
            this.ProCheck.Revert();
            this.AutoRevertSearchToSend.Revert();
            this.AutoRevertSearchToSendTimeout.Revert();
            this.VitalData.Revert();
            this.GroupCheckDistance.Revert();
            this.Bluetooth.Revert();
            this.FactorySettings.Revert();
            this.VoiceGuidanceUnlock.Revert();
            this.ShowGroupCheckMenuVisibility.Revert();
            this.ShowSettingsMenuVisibility.Revert();
            this.ShowServiceInfoMenuVisibility.Revert();
            this.DarkMode.Revert();
            this.SilentMode.Revert();
            this.Family.Revert();
            this.DeviceType.Revert();
            this.HardwareIndex.Revert();
            this.FirmwareVersionWithSVN.Revert();
            this.BootloaderVersionWithSVN.Revert();
            this.FirmwareBLEVersionWithSVN.Revert();
            this.BootloaderBLEVersionWithSVN.Revert();
            this.GUIVersion.Revert();
            this.AudioVersion.Revert();
            this.AudioVoiceType.Revert();
            this.BatteryLevel.Revert();
            this.BatteryType.Revert();
            this.SerialNumber.Revert();
            this.SelfTest.Revert();
            this.InventoryNumber.Revert();
            this.ManufacturingDate.Revert();
            this.WarrantyExpires.Revert();
            this.NextServiceDate.Revert();
            this.LastServiceDate.Revert();
            this.TotalOperatingDuration.Revert();
            this.TotalTimeInSearchMode.Revert();
            this.CtlShowMenus.Revert();
        }

        /// <summary>
        /// Flattens the view into one new Prilano2. Each field takes the wrapper's Value, which is
        /// the edit if one is held and otherwise the merged value. Disagreement among units is not
        /// flagged here; an unedited MergedBinary over disagreeing units simply yields false.
        /// </summary>
        public Prilano2 get_snapshot()
        {
            // Starts from a fresh Prilano2. Any field not assigned below, such as Owner, keeps
            // whatever its constructor gives it.
            Prilano2 b  = new Prilano2();
            b.Language = this.Language.Value;
            b.VoiceGuidance = this.VoiceGuidance.Value;
            b.ProSearch = this.ProSearch.Value;
            b.AudioGuidance = this.AudioGuidance.Value;
            b.FineSearchGuidance = this.FineSearchGuidance.Value;
            b.ProCheck = this.ProCheck.Value;
            b.AutoRevertSearchToSend = this.AutoRevertSearchToSend.Value;
            b.AutoRevertSearchToSendTimeout = this.AutoRevertSearchToSendTimeout.Value;
            b.VitalData = this.VitalData.Value;
            b.GroupCheckDistance = this.GroupCheckDistance.Value;
            b.Bluetooth = this.Bluetooth.Value;
            b.FactorySettings = this.FactorySettings.Value;
            b.VoiceGuidanceUnlock = this.VoiceGuidanceUnlock.Value;
            b.ShowGroupCheckMenuVisibility = this.ShowGroupCheckMenuVisibility.Value;
            b.ShowSettingsMenuVisibility = this.ShowSettingsMenuVisibility.Value;
            b.ShowServiceInfoMenuVisibility = this.ShowServiceInfoMenuVisibility.Value;
            // The bit field provides its own snapshot method instead of a Value.
            b.CtlShowMenus = this.CtlShowMenus.get_snapshot();
            b.DarkMode = this.DarkMode.Value;
            b.SilentMode = this.SilentMode.Value;
            // Family, DeviceType, HardwareIndex and AudioVoiceType are narrowed to byte. In C#'s
            // default unchecked context, an integer above 255 keeps only its low eight bits, so
            // 300 becomes 44.
            b.Family = (byte)this.Family.Value;
            b.DeviceType = (byte)this.DeviceType.Value;
            b.HardwareIndex = (byte)this.HardwareIndex.Value;
            b.FirmwareVersionWithSVN = this.FirmwareVersionWithSVN.Value;
            b.BootloaderVersionWithSVN = this.BootloaderVersionWithSVN.Value;
            b.FirmwareBLEVersionWithSVN = this.FirmwareBLEVersionWithSVN.Value;
            b.BootloaderBLEVersionWithSVN = this.BootloaderBLEVersionWithSVN.Value;
            b.GUIVersion = this.GUIVersion.Value;
            b.AudioVersion = this.AudioVersion.Value;
            b.AudioVoiceType = (byte)this.AudioVoiceType.Value;
            b.BatteryLevel = this.BatteryLevel.Value;
            b.BatteryType = this.BatteryType.Value;
            b.SerialNumber = this.SerialNumber.Value;
            b.SelfTest = this.SelfTest.Value;
            // InventoryNumber is the one field checked for Defined. When the units disagree or
            // List is empty and nothing was edited, it gets an empty string instead of whatever
            // MergedString returns in that case.
            if (this.InventoryNumber.Defined)
            {
                b.InventoryNumber = this.InventoryNumber.Value;
            }
            else
            {
                b.InventoryNumber = "";
            }
            b.ManufacturingDate = this.ManufacturingDate.Value;
            b.WarrantyExpires = this.WarrantyExpires.Value;
            b.NextServiceDate = this.NextServiceDate.Value;
            b.LastServiceDate = this.LastServiceDate.Value;
            b.TotalOperatingDuration = this.TotalOperatingDuration.Value;
            b.TotalTimeInSearchMode = this.TotalTimeInSearchMode.Value;
            return b;
        }

        /// <summary>
        /// Builds a second view over the same units and replays only the properties marked Changed,
        /// so unedited properties keep merging from List in the copy. The copy has its own
        /// wrappers, so a later edit or Revert on either view leaves the other's wrappers
        /// untouched.
        /// </summary>
        public MergedPrilano2 get_copy()
        {
            // The new view registers its own List in its constructor, but it shares the static
            // _lock with this one.
            MergedPrilano2 b  = new MergedPrilano2();
            foreach (Prilano2 d in List)
            {
                b.Add(d);
            }
            if (this.Language.Changed)
            {
                // Assigning Value is what marks the copy's wrapper as Changed. For MergedBinary,
                // reading Value here returns the edit because Changed is true.
                b.Language.Value = this.Language.Value;
            }
            if (this.VoiceGuidance.Changed)
            {
                b.VoiceGuidance.Value = this.VoiceGuidance.Value;
            }
            if (this.ProSearch.Changed)
            {
                b.ProSearch.Value = this.ProSearch.Value;
            }
            if (this.AudioGuidance.Changed)
            {
                b.AudioGuidance.Value = this.AudioGuidance.Value;
            }
            if (this.FineSearchGuidance.Changed)
            {
                b.FineSearchGuidance.Value = this.FineSearchGuidance.Value;
            }
            if (this.ProCheck.Changed)
            {
                b.ProCheck.Value = this.ProCheck.Value;
            }
            if (this.AutoRevertSearchToSend.Changed)
            {
                b.AutoRevertSearchToSend.Value = this.AutoRevertSearchToSend.Value;
            }
            if (this.AutoRevertSearchToSendTimeout.Changed)
            {
                b.AutoRevertSearchToSendTimeout.Value = this.AutoRevertSearchToSendTimeout.Value;
            }
            if (this.VitalData.Changed)
            {
                b.VitalData.Value = this.VitalData.Value;
            }
            if (this.GroupCheckDistance.Changed)
            {
                b.GroupCheckDistance.Value = this.GroupCheckDistance.Value;
            }
            if (this.Bluetooth.Changed)
            {
                b.Bluetooth.Value = this.Bluetooth.Value;
            }
            if (this.FactorySettings.Changed)
            {
                b.FactorySettings.Value = this.FactorySettings.Value;
            }
            if (this.VoiceGuidanceUnlock.Changed)
            {
                b.VoiceGuidanceUnlock.Value = this.VoiceGuidanceUnlock.Value;
            }
            if (this.ShowGroupCheckMenuVisibility.Changed)
            {
                b.ShowGroupCheckMenuVisibility.Value = this.ShowGroupCheckMenuVisibility.Value;
            }
            if (this.ShowSettingsMenuVisibility.Changed)
            {
                b.ShowSettingsMenuVisibility.Value = this.ShowSettingsMenuVisibility.Value;
            }
            if (this.ShowServiceInfoMenuVisibility.Changed)
            {
                b.ShowServiceInfoMenuVisibility.Value = this.ShowServiceInfoMenuVisibility.Value;
            }
            // Bit-field edits are carried per named bit. Only the seven BarryBitField keys listed
            // here are replayed, and each one only when that bit was edited.
            if (this.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Changed)
            {
                b.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Value = this.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Value;
            }
            if (this.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Changed)
            {
                b.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Value = this.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Value;
            }
            if (this.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Changed)
            {
                b.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Value = this.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Value;
            }
            if (this.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Changed)
            {
                b.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Value = this.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Value;
            }
            if (this.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Changed)
            {
                b.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Value = this.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Value;
            }
            if (this.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Changed)
            {
                b.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Value = this.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Value;
            }
            if (this.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Changed)
            {
                b.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value = this.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value;
            }
            if (this.DarkMode.Changed)
            {
                b.DarkMode.Value = this.DarkMode.Value;
            }
            if (this.SilentMode.Changed)
            {
                b.SilentMode.Value = this.SilentMode.Value;
            }
            // Identity, version, battery and date properties are replayed like the settings, so an
            // edit to any of them also carries into the copy.
            if (this.Family.Changed)
            {
                b.Family.Value = this.Family.Value;
            }
            if (this.DeviceType.Changed)
            {
                b.DeviceType.Value = this.DeviceType.Value;
            }
            if (this.HardwareIndex.Changed)
            {
                b.HardwareIndex.Value = this.HardwareIndex.Value;
            }
            if (this.FirmwareVersionWithSVN.Changed)
            {
                b.FirmwareVersionWithSVN.Value = this.FirmwareVersionWithSVN.Value;
            }
            if (this.BootloaderVersionWithSVN.Changed)
            {
                b.BootloaderVersionWithSVN.Value = this.BootloaderVersionWithSVN.Value;
            }
            if (this.FirmwareBLEVersionWithSVN.Changed)
            {
                b.FirmwareBLEVersionWithSVN.Value = this.FirmwareBLEVersionWithSVN.Value;
            }
            if (this.BootloaderBLEVersionWithSVN.Changed)
            {
                b.BootloaderBLEVersionWithSVN.Value = this.BootloaderBLEVersionWithSVN.Value;
            }
            if (this.GUIVersion.Changed)
            {
                b.GUIVersion.Value = this.GUIVersion.Value;
            }
            if (this.AudioVersion.Changed)
            {
                b.AudioVersion.Value = this.AudioVersion.Value;
            }
            if (this.AudioVoiceType.Changed)
            {
                b.AudioVoiceType.Value = this.AudioVoiceType.Value;
            }
            if (this.BatteryLevel.Changed)
            {
                b.BatteryLevel.Value = this.BatteryLevel.Value;
            }
            if (this.BatteryType.Changed)
            {
                b.BatteryType.Value = this.BatteryType.Value;
            }
            if (this.SerialNumber.Changed)
            {
                b.SerialNumber.Value = this.SerialNumber.Value;
            }
            if (this.SelfTest.Changed)
            {
                b.SelfTest.Value = this.SelfTest.Value;
            }
            // Replayed only when edited. An unedited copy merges InventoryNumber from its units
            // again, and get_snapshot applies its empty-string rule there.
            if (this.InventoryNumber.Changed)
            {
                b.InventoryNumber.Value = this.InventoryNumber.Value;
            }
            if (this.ManufacturingDate.Changed)
            {
                b.ManufacturingDate.Value = this.ManufacturingDate.Value;
            }
            if (this.WarrantyExpires.Changed)
            {
                b.WarrantyExpires.Value = this.WarrantyExpires.Value;
            }
            if (this.NextServiceDate.Changed)
            {
                b.NextServiceDate.Value = this.NextServiceDate.Value;
            }
            if (this.LastServiceDate.Changed)
            {
                b.LastServiceDate.Value = this.LastServiceDate.Value;
            }
            if (this.TotalOperatingDuration.Changed)
            {
                b.TotalOperatingDuration.Value = this.TotalOperatingDuration.Value;
            }
            if (this.TotalTimeInSearchMode.Changed)
            {
                b.TotalTimeInSearchMode.Value = this.TotalTimeInSearchMode.Value;
            }
            return b;
        }

        /// <summary>
        /// Loads one device's settings as edits, so each assigned property reports Changed and
        /// keeps that value until Revert, whatever the units in List hold. Only the settings
        /// assigned below are touched. VoiceGuidance, Bluetooth, FactorySettings,
        /// VoiceGuidanceUnlock and the identity, version, battery, date and counter fields keep
        /// their current edit or merged value.
        /// </summary>
        public void MimicDevice(Prilano2 mimic, bool is_inventory_read_allowed)
        {
            // Each assignment sets the wrapper's edit; for MergedBinary that makes Defined true
            // even when the units disagree.
            this.Language.Value = mimic.Language;
            this.ProSearch.Value = mimic.ProSearch;
            this.AudioGuidance.Value = mimic.AudioGuidance;
            this.FineSearchGuidance.Value = mimic.FineSearchGuidance;
            this.ProCheck.Value = mimic.ProCheck;
            this.AutoRevertSearchToSend.Value = mimic.AutoRevertSearchToSend;
            this.AutoRevertSearchToSendTimeout.Value = mimic.AutoRevertSearchToSendTimeout;
            this.VitalData.Value = mimic.VitalData;
            this.GroupCheckDistance.Value = mimic.GroupCheckDistance;
            this.DarkMode.Value = mimic.DarkMode;
            this.SilentMode.Value = mimic.SilentMode;
            // The whole bit field is handed to MergedBitField.Mimic rather than set bit by bit.
            this.CtlShowMenus.Mimic(mimic.CtlShowMenus);
            // The three Show*Visibility booleans are set separately from CtlShowMenus, so both
            // kinds of menu setting follow the device.
            this.ShowGroupCheckMenuVisibility.Value = mimic.ShowGroupCheckMenuVisibility;
            this.ShowSettingsMenuVisibility.Value = mimic.ShowSettingsMenuVisibility;
            this.ShowServiceInfoMenuVisibility.Value = mimic.ShowServiceInfoMenuVisibility;
            // InventoryNumber is taken only when the caller allows it. Otherwise the view keeps
            // its own edit or merged inventory number.
            if (is_inventory_read_allowed)
            {
                this.InventoryNumber.Value = mimic.InventoryNumber;
            }
        }

        /// <summary>
        /// Nothing checks for duplicates. For MergedBinary, a unit listed twice cannot change the
        /// agreement result, since it always matches itself.
        /// </summary>
        public void Add(Prilano2 v) {
            List.Add(v);
        }

        /// <summary>
        /// Edits survive a removal while any unit is left. Once the last one goes they are
        /// reverted, so a refilled view starts from merged values.
        /// </summary>
        public void Remove(Prilano2 v) {
            List.Remove(v);
            // Count is checked after the removal, so removing a unit that is not in a one-unit
            // list leaves edits in place.
            if (List.Count == 0) {
                restart();
            }
        }

        /// <summary>
        /// Always reverts, even when List was already empty.
        /// </summary>
        public void Clear() {
            List.Clear();
            restart();
        }

        /// <summary>
        /// Reset step shared by Remove and Clear; it only reverts edits.
        /// </summary>
        void restart() {
            this.Revert();
        }

        /// <summary>
        /// Field getters that the constructor hands to the wrappers. MergedBinary calls its getter
        /// on units in List order and stops at the first unit that differs from the first one.
        /// </summary>
        string get_language(Prilano2 barry) {
            return barry.Language;
        }
        bool get_voice_guidance(Prilano2 barry) {
            return barry.VoiceGuidance;
        }
        string get_owner(Prilano2 barry) {
            return barry.Owner;
        }
        bool get_pro_search(Prilano2 barry) {
            return barry.ProSearch;
        }
        int get_audio_guidance(Prilano2 barry) {
            return barry.AudioGuidance;
        }
        int get_fine_search_guidance(Prilano2 barry) {
            return barry.FineSearchGuidance;
        }
        bool get_pro_check(Prilano2 barry) {
            return barry.ProCheck;
        }
        bool get_auto_revert_search_to_send(Prilano2 barry) {
            return barry.AutoRevertSearchToSend;
        }
        int get_auto_revert_search_to_send_timeout(Prilano2 barry) {
            return barry.AutoRevertSearchToSendTimeout;
        }
        bool get_vital_data(Prilano2 barry) {
            return barry.VitalData;
        }
        int get_group_check_distance(Prilano2 barry) {
            return barry.GroupCheckDistance;
        }
        bool get_bluetooth(Prilano2 barry) {
            return barry.Bluetooth;
        }
        int get_factory_settings(Prilano2 barry) {
            return barry.FactorySettings;
        }
        bool get_voice_guidance_unlock(Prilano2 barry) {
            return barry.VoiceGuidanceUnlock;
        }
        bool get_show_group_check_menu_visibility(Prilano2 barry) {
            return barry.ShowGroupCheckMenuVisibility;
        }
        bool get_show_settings_menu_visibility(Prilano2 barry) {
            return barry.ShowSettingsMenuVisibility;
        }
        bool get_show_service_info_menu_visibility(Prilano2 barry) {
            return barry.ShowServiceInfoMenuVisibility;
        }
        /// <summary>
        /// Returns the unit's whole BarryBitField, which CtlShowMenus receives as its getter.
        /// </summary>
        BarryBitField get_ctl_show_menus(Prilano2 barry) {
            return barry.CtlShowMenus;
        }
        bool get_dark_mode(Prilano2 barry) {
            return barry.DarkMode;
        }
        bool get_silent_mode(Prilano2 barry) {
            return barry.SilentMode;
        }
        /// <summary>
        /// These return int even where get_snapshot later narrows the merged value to byte.
        /// </summary>
        int get_family(Prilano2 barry) {
            return barry.Family;
        }
        int get_device_type(Prilano2 barry) {
            return barry.DeviceType;
        }
        int get_hardware_index(Prilano2 barry) {
            return barry.HardwareIndex;
        }
        /// <summary>
        /// Version getters return the BarryVersion stored on the unit, for the MergedVersion
        /// wrappers.
        /// </summary>
        BarryVersion get_firmware_version_with_svn(Prilano2 barry) {
            return barry.FirmwareVersionWithSVN;
        }
        BarryVersion get_bootloader_version_with_svn(Prilano2 barry) {
            return barry.BootloaderVersionWithSVN;
        }
        BarryVersion get_firmware_ble_version_with_svn(Prilano2 barry) {
            return barry.FirmwareBLEVersionWithSVN;
        }
        BarryVersion get_bootloader_ble_version_with_svn(Prilano2 barry) {
            return barry.BootloaderBLEVersionWithSVN;
        }
        BarryVersion get_gui_version(Prilano2 barry) {
            return barry.GUIVersion;
        }
        BarryVersion get_audio_version(Prilano2 barry) {
            return barry.AudioVersion;
        }
        int get_audio_voice_type(Prilano2 barry) {
            return barry.AudioVoiceType;
        }
        int get_battery_level(Prilano2 barry) {
            return barry.BatteryLevel;
        }
        int get_battery_type(Prilano2 barry) {
            return barry.BatteryType;
        }
        /// <summary>
        /// Feeds a MergedString; get_snapshot copies its Value without the Defined check used for
        /// InventoryNumber.
        /// </summary>
        string get_serial_number(Prilano2 barry) {
            return barry.SerialNumber;
        }
        bool get_self_test(Prilano2 barry) {
            return barry.SelfTest; }
        /// <summary>
        /// The only getter whose merged result get_snapshot checks for Defined before use.
        /// </summary>
        string get_inventory_number(Prilano2 barry) {
            return barry.InventoryNumber;
        }
        /// <summary>
        /// Date getters feed the MergedDate wrappers in the same way.
        /// </summary>
        BarryDate get_manufacturing_date(Prilano2 barry) {
            return barry.ManufacturingDate;
        }
        BarryDate get_warranty_expires(Prilano2 barry) {
            return barry.WarrantyExpires;
        }
        BarryDate get_next_service_date(Prilano2 barry) {
            return barry.NextServiceDate;
        }
        BarryDate get_last_service_date(Prilano2 barry) {
            return barry.LastServiceDate;
        }
        int get_total_operating_duration(Prilano2 barry) {
            return barry.TotalOperatingDuration;
        }
        int get_total_time_in_search_mode(Prilano2 barry) {
            return barry.TotalTimeInSearchMode;
        }
    }
}
