/*
 * Numbers the licensed settings from zero to nineteen in steps of one. They cover device settings,
 * report contents and database edits.
 */
namespace NORLANIA.license
{
    public enum LicensedSettings
    {
        /// <summary>
        /// Values are explicit, so reordering the entries leaves every stored or compared number
        /// unchanged.
        /// </summary>
        VOICE_GUIDANCE = 0,
        VOICE_GUIDANCE_UNLOCK = 1,
        DARK_MODE = 2,
        SILENT_MODE = 3,
        SETTINGS_MENU_VISIBILITIES = 4,
        MAIN_MENU_VISIBILITIES = 5,
        INVENTORY_NUMBER = 6,
        OVERRIDE_NEXT_MAINTENANCE_DATE = 7,
        WARRANTY_EXCHANGE = 8,
        CAN_TEST_RECALL_AFFECTED_DEVICES = 9,
        SERVICE_HISTORY_WINDOW = 10,
        DELETE_RECORDS_OLDER_THAN_72H_FROM_DB = 11,
        DELETE_DEVICE_FROM_DB = 12,
        OVERRIDE_LAST_SERVICE_DATE_IN_DB = 13,
        OVERRIDE_NEXT_SERVICE_DATE_IN_DB = 14,
        OVERRIDE_MANUFACTURING_DATE_IN_DB = 15,
        SHOW_MANUFACTURING_DATE = 16,
        SHOW_FUNCTION_TEST_DATA_ON_REPORT = 17,
        SHOW_SERIALNUMBER_SUPPLY = 18,
        CAN_SELECT_DEVICE_FW_FILE = 19
    }
}
