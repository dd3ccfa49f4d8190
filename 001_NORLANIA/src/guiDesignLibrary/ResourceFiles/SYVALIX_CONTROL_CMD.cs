namespace guiDesignLibrary.ResourceFiles
{
    /// <summary>
    /// list of possible BLE syvalix parameter control commands
    /// </summary>
    
    public enum SYVALIX_CONTROL_CMD
    {
        /// <summary>
        /// Numbering starts at 1, and each later member without an explicit value is one more than
        /// the one before it, so GET_ADC_VALUE is 2 and LOAD_LANGUAGE_DEF is 36.
        /// </summary>
        RESET = 1,
        GET_ADC_VALUE,
        READ_PARAMETER,
        WRITE_PARAMETER,
        RESET_PARAMETER,
        MAKE_TONE,
        MAKE_BEEP,
        SET_OP_STATE,
        CONFIG_TX,
        CONFIG_RX,
        READ_FLOOR,
        READ_MAGNITUDE,
        TUNE_ANTENNAS,
        TEST_ANTENNAS,
        SET_ANTENNA_CAP,
        LOAD_TEXT,
        DELETE_TEXT,
        SET_TX_LED,
        SET_LCD_ILLUM,
        READ_BATTERY_DATA,
        READ_TEMPERATURE,
        CALIBRATE_VOLTAGE,
        READ_IOS,
        SELF_TEST,
        CONFIG_SENSOR,
        LOAD_IMAGE,
        LOAD_VOICE,
        UPDATE_FIRMWARE,
        DELETE_IMAGE,
        DELETE_VOICE,
        DELETE_FIRMWARE,
        DELETE_SPIFLASH,
        LOAD_FONT,
        LOAD_GUIDEF,
        LOAD_STARTINFO,
        LOAD_LANGUAGE_DEF,
        /// <summary>
        /// The explicit value jumps from 36 to 43, so no member takes 37 through 42.
        /// </summary>
        RESET_USER_DATA = 43,
        /// <summary>
        /// A new block starts at 253, making CONFIG_DEBUG 254 and COM_ERROR 255, so every value
        /// fits in one byte.
        /// </summary>
        LOAD_FILE = 253,
        CONFIG_DEBUG,
        COM_ERROR,

    }

}
