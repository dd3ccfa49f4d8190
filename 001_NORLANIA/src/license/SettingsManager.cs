/*
 * Maps each license level to a full table of feature switches and exposes the table for the
 * current level through IsSettingEnabled. Four levels are listed (None, Organization, Service,
 * Developer), and each lists the same twenty LicensedSettings keys, so a lookup of any of these
 * keys succeeds whichever level is active. The static constructor starts from the None table,
 * where all twenty read false, until SetLicenseLevel is called. SetLicenseLevel replaces
 * IsSettingEnabled with a fresh copy of the chosen table, so a caller that kept a reference to the
 * old dictionary keeps seeing the previous level.
 */
using System.Collections.Generic;

namespace NORLANIA.license
{
    public static class SettingsManager
    {
        /// <summary>
        /// Each level grants a superset of the one before it. Organization adds dark and silent
        /// mode, both menu visibilities, the inventory number and overriding the next maintenance
        /// date. Service adds warranty exchange and the service history window. Only Developer
        /// enables voice guidance and its unlock, recall testing, the database deletions and date
        /// overrides, the manufacturing date and report extras, the serial number supply and
        /// firmware file selection.
        /// </summary>
        private static readonly Dictionary<LicenceLevel, Dictionary<LicensedSettings, bool>> LicenseToSettingMap = new Dictionary<LicenceLevel, Dictionary<LicensedSettings, bool>>()
        {
#region NoLicense
                        {LicenceLevel.None, new Dictionary<LicensedSettings, bool>(){
                            {LicensedSettings.VOICE_GUIDANCE, false},
                            {LicensedSettings.VOICE_GUIDANCE_UNLOCK, false},
                            {LicensedSettings.DARK_MODE, false},
                            {LicensedSettings.SILENT_MODE, false},
                            {LicensedSettings.SETTINGS_MENU_VISIBILITIES, false},
                            {LicensedSettings.MAIN_MENU_VISIBILITIES, false},
                            {LicensedSettings.INVENTORY_NUMBER, false},
                            {LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE,false},
                            {LicensedSettings.WARRANTY_EXCHANGE, false},
                            {LicensedSettings.CAN_TEST_RECALL_AFFECTED_DEVICES, false},
                            {LicensedSettings.SERVICE_HISTORY_WINDOW, false},

                            {LicensedSettings.DELETE_RECORDS_OLDER_THAN_72H_FROM_DB, false},
                            {LicensedSettings.DELETE_DEVICE_FROM_DB, false},

                            {LicensedSettings.OVERRIDE_LAST_SERVICE_DATE_IN_DB, false},
                            {LicensedSettings.OVERRIDE_NEXT_SERVICE_DATE_IN_DB,false},
                            {LicensedSettings.OVERRIDE_MANUFACTURING_DATE_IN_DB,false},

                            { LicensedSettings.SHOW_MANUFACTURING_DATE, false },
                            {LicensedSettings.SHOW_FUNCTION_TEST_DATA_ON_REPORT,false},
                            {LicensedSettings.SHOW_SERIALNUMBER_SUPPLY,false},
                            {LicensedSettings.CAN_SELECT_DEVICE_FW_FILE,false},
                        }},

#endregion

#region OrganizationLicence
                        { LicenceLevel.Organization, new Dictionary<LicensedSettings, bool>(){
                            {LicensedSettings.VOICE_GUIDANCE, false},
                            {LicensedSettings.VOICE_GUIDANCE_UNLOCK, false},
                            {LicensedSettings.DARK_MODE, true},
                            {LicensedSettings.SILENT_MODE, true},
                            {LicensedSettings.SETTINGS_MENU_VISIBILITIES, true},
                            {LicensedSettings.MAIN_MENU_VISIBILITIES, true},
                            {LicensedSettings.INVENTORY_NUMBER, true},
                            {LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE,true},
                            {LicensedSettings.WARRANTY_EXCHANGE, false},
                            {LicensedSettings.CAN_TEST_RECALL_AFFECTED_DEVICES, false},
                            {LicensedSettings.SERVICE_HISTORY_WINDOW, false},

                            {LicensedSettings.DELETE_RECORDS_OLDER_THAN_72H_FROM_DB, false},
                            {LicensedSettings.DELETE_DEVICE_FROM_DB, false},

                            {LicensedSettings.OVERRIDE_LAST_SERVICE_DATE_IN_DB, false},
                            {LicensedSettings.OVERRIDE_NEXT_SERVICE_DATE_IN_DB,false},
                            {LicensedSettings.OVERRIDE_MANUFACTURING_DATE_IN_DB,false},

                            { LicensedSettings.SHOW_MANUFACTURING_DATE, false },
                            {LicensedSettings.SHOW_FUNCTION_TEST_DATA_ON_REPORT,false},
                            {LicensedSettings.SHOW_SERIALNUMBER_SUPPLY,false},
                            {LicensedSettings.CAN_SELECT_DEVICE_FW_FILE,false},
                        }},
#endregion

#region ServiceLicence

                        { LicenceLevel.Service, new Dictionary<LicensedSettings, bool>(){
                            {LicensedSettings.VOICE_GUIDANCE, false},
                            {LicensedSettings.VOICE_GUIDANCE_UNLOCK, false},
                            {LicensedSettings.DARK_MODE, true},
                            {LicensedSettings.SILENT_MODE, true},
                            {LicensedSettings.SETTINGS_MENU_VISIBILITIES, true},
                            {LicensedSettings.MAIN_MENU_VISIBILITIES, true},
                            {LicensedSettings.INVENTORY_NUMBER, true},
                            {LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE,true},
                            {LicensedSettings.WARRANTY_EXCHANGE, true},
                            {LicensedSettings.CAN_TEST_RECALL_AFFECTED_DEVICES, false},
                            {LicensedSettings.SERVICE_HISTORY_WINDOW, true},

                            {LicensedSettings.DELETE_RECORDS_OLDER_THAN_72H_FROM_DB, false},
                            {LicensedSettings.DELETE_DEVICE_FROM_DB, false},

                            {LicensedSettings.OVERRIDE_LAST_SERVICE_DATE_IN_DB, false},
                            {LicensedSettings.OVERRIDE_NEXT_SERVICE_DATE_IN_DB,false},
                            {LicensedSettings.OVERRIDE_MANUFACTURING_DATE_IN_DB,false},

                            { LicensedSettings.SHOW_MANUFACTURING_DATE, false },
                            {LicensedSettings.SHOW_FUNCTION_TEST_DATA_ON_REPORT,false},
                            {LicensedSettings.SHOW_SERIALNUMBER_SUPPLY,false},
                            {LicensedSettings.CAN_SELECT_DEVICE_FW_FILE,false},
                        }},

#endregion


#region DEVLicence

                        { LicenceLevel.Developer, new Dictionary<LicensedSettings, bool>(){
                            {LicensedSettings.VOICE_GUIDANCE, true},
                            {LicensedSettings.VOICE_GUIDANCE_UNLOCK, true},
                            {LicensedSettings.DARK_MODE, true},
                            {LicensedSettings.SILENT_MODE, true},
                            {LicensedSettings.SETTINGS_MENU_VISIBILITIES, true},
                            {LicensedSettings.MAIN_MENU_VISIBILITIES, true},
                            {LicensedSettings.INVENTORY_NUMBER, true},
                            {LicensedSettings.OVERRIDE_NEXT_MAINTENANCE_DATE,true},
                            {LicensedSettings.WARRANTY_EXCHANGE, true},
                            {LicensedSettings.CAN_TEST_RECALL_AFFECTED_DEVICES, true},
                            {LicensedSettings.SERVICE_HISTORY_WINDOW, true},

                            {LicensedSettings.DELETE_RECORDS_OLDER_THAN_72H_FROM_DB, true},
                            {LicensedSettings.DELETE_DEVICE_FROM_DB, true},

                            {LicensedSettings.OVERRIDE_LAST_SERVICE_DATE_IN_DB, true},
                            {LicensedSettings.OVERRIDE_NEXT_SERVICE_DATE_IN_DB, true},
                            {LicensedSettings.OVERRIDE_MANUFACTURING_DATE_IN_DB,true},
                            
                            {LicensedSettings.SHOW_MANUFACTURING_DATE, true},
                            {LicensedSettings.SHOW_FUNCTION_TEST_DATA_ON_REPORT,true},
                            {LicensedSettings.SHOW_SERIALNUMBER_SUPPLY,true},
                            {LicensedSettings.CAN_SELECT_DEVICE_FW_FILE,true},
                        }},
#endregion
        };

        /// <summary>
        /// The setter is private, but callers can still change entries of the current dictionary.
        /// Such changes are lost at the next SetLicenseLevel, because it builds a new copy.
        /// </summary>
        public static Dictionary<LicensedSettings, bool> IsSettingEnabled { get; private set; }

        static SettingsManager()
        {
            // Copies the None table rather than sharing it, so edits made through IsSettingEnabled
            // never reach LicenseToSettingMap.
            IsSettingEnabled = new Dictionary<LicensedSettings, bool>(LicenseToSettingMap[LicenceLevel.None]);
        }

        //Set the license level and update settings accordingly
        public static void SetLicenseLevel(LicenceLevel level)
        {
            // For example, SetLicenseLevel(LicenceLevel.Service) yields a table where
            // WARRANTY_EXCHANGE and SERVICE_HISTORY_WINDOW are true while DELETE_DEVICE_FROM_DB
            // and VOICE_GUIDANCE stay false.
            if (LicenseToSettingMap.ContainsKey(level))
            {
                // Building a new dictionary instead of editing the old one means readers never see
                // a table that is half one level and half another.
                IsSettingEnabled = new Dictionary<LicensedSettings, bool>(LicenseToSettingMap[level]);
            }
            else
            {
                // Any LicenceLevel value other than the four listed has no table and throws here,
                // which leaves IsSettingEnabled as it was before the call.
                throw new System.ArgumentException("Invalid license level");
            }
        }
    }
}
