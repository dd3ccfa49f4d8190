/*
 * Turns outgoing monitor commands into fixed 23-byte frames and routes them by address: address 0
 * goes over the USART layer, the tester address goes over the USART tester path with a leading 1
 * byte, and every other address goes through LlcProtocol. Incoming frames arrive through three
 * subscribed handlers (LLC replies, USART monitor frames and tester frames). Each handler copies
 * up to 20 parameter bytes into a new array and raises ReceiveMeltafenMonCommandEvent with the
 * command byte cast to NBVMON_COMMAND. Only the LLC path checks the XOR checksum. The class is
 * used as a lazily created singleton, and its constructor subscribes the handlers to the
 * LlcProtocol and UsartProtocol singletons.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

using TaldaLia.FTDI;

namespace TaldaLia.Protocol
{
  /// <summary>
  /// Command layer between the callers and the link layers. Outgoing commands become 23-byte frames
  /// (length, command, 20 data bytes, XOR checksum). Incoming frames from the LLC, dongle and
  /// tester paths are unpacked into a 20-byte parameter array and raised through
  /// ReceiveMeltafenMonCommandEvent.
  /// </summary>
  class MeltafenMonProtocol
  {
    #region ReceivedDataDelegate
    /// <summary>
    /// Subscribers get the source timestamp and address, the command, a 20-byte parameter array
    /// whose unused tail is zero, and the length byte as received, which can be larger than 20 or
    /// than the number of bytes actually copied.
    /// </summary>
    public delegate void ReceiveMeltafenMonCommandDelegate(UInt32 timeStamp, UInt32 macAddr,
                                        NBVMON_COMMAND command, byte[] parameter, byte parameterLength);
    public event ReceiveMeltafenMonCommandDelegate ReceiveMeltafenMonCommandEvent;
    /// <summary>
    /// Raised only from the tester path and only for TC_HW_ERROR, after ReceiveMeltafenMonCommandEvent
    /// has already been raised for the same frame.
    /// </summary>
    public delegate void ReceiveMeltafenMonTesterHWErrorDelegate(UInt32 timeStamp, UInt32 macAddr,
                                        NBVMON_COMMAND command, byte[] parameter, byte parameterLength);
    public event ReceiveMeltafenMonTesterHWErrorDelegate ReceiveMeltafenMonTesterHWErrorEvent;
    #endregion

    #region Constants
    /// <summary>
    /// Send compares the target address with these values: MacAddressDongle and MacAddressTester
    /// select the USART routes, and any other value, MacAddressBroadcast included, goes through
    /// LlcProtocol.
    /// </summary>
    public const UInt32 MacAddressDongle = 0x00000000;
    public const UInt32 MacAddressTester = 0xafafafaf;
    public const UInt32 MacAddressBroadcast = 0xffffffff;

    /// <summary>
    /// Frame layout: byte 0 is the data length, byte 1 the command, bytes 2 to 21 the data, and
    /// byte 22 (LRC_POSITION = 2 + 20) the XOR of bytes 0 to 21.
    /// </summary>
    private const byte HEADER_SIZE = 2;   //complete header size = LENGTH_SIZE + COMMAND_SIZE
    private const byte LENGTH_POSITION = 0;   // length of the data part
    private const byte LENGTH_SIZE = 1;
    private const byte COMMAND_POSITION = 1;
    private const byte COMMAND_SIZE = 1;

    private const byte DATA_POSITION = HEADER_SIZE;
    private const byte DATA_SIZE = 20;

    private const byte LRC_START = 0;
    private const byte LRC_POSITION = 22;
    private const byte LRC_SIZE = 1;
    #endregion

    /// <summary>
    /// Values travel as the single command byte, so each must fit in 0 to 255. TC_RESET and
    /// NBVMON_RESET share 0, so ToString in the logs may print either name for a zero byte. A
    /// received byte that matches no member, such as 60, still casts and logs as its number.
    /// </summary>
    internal enum NBVMON_COMMAND
    {
      TC_RESET = 0, NBVMON_RESET = TC_RESET,
      TC_FLASH_READ = 1,       /* read flash parameter (n * 32-bit) */
      TC_FLASH_WRITE = 2,      /* write flash parameter (n * 32-bit) */
      TC_MEMORY_READ = 3,       /* read memory (4 * 32-bit) */
      TC_MEMORY_WRITE = 4,      /* write memory (4 * 32-bit) */
      TC_SEND_CONTINUOUS = 5,       /* AC_STATUS, burst, (interval), */
                                    /* NOT supported by FARF */

      TC_TRANSMIT_MODE = 6,
      TC_KEY_LEFT = 7,
      TC_KEY_RIGHT = 8,
      TC_KEY_RX = 9,
      TC_KEY_HS_SENS = 10,
      TC_RECEIVE_X = 11,
      TC_RECEIVE_Y = 12,
      TC_RECEIVE_Z = 13,
      TC_RECEIVE = 14,
      TC_NORMAL_OPERATION = 15,
      TC_READ_SERIAL_NUMBER = 16,
      TC_WRITE_SERIAL_NUMBER = 17,
      TC_READ_ADC_VALUE = 18,
      TC_READ_PORT_BITS = 19,     /* (port, pin) */
      TC_SWITCH_LCD_ILLUMINATION = 20,
      TC_MAKE_TONE = 21,      /* (frequency, time, volume) */
      TC_EVENT_SEND = 22,       /* (0|1) NOT supported by FARF */
      TC_TX_LED = 23,
      TC_TUNE_ANTENNA = 24,       /* (mode, direction) */
      TC_CRASH_DUMP = 25,
      TC_TRACE_ENABLE = 26,       /* NOT supported by FARF */
      TC_TRACE_DISABLE = 27,       /* NOT supported by FARF */
      TC_CAPACITORS_X = 28,
      TC_CAPACITORS_Y = 29,
      TC_CAPACITORS_Z = 30,
      TC_SEND_ATUNE = 31,       /* STATUS & ATUNE, burst, (interval) */
                                /* NOT supported by FARF */

      TC_RECEIVE_0 = 32,       /* (#) all receive capacitors set to # */
      TC_BAUD_RATE = 33,       /* (rate) */
      TC_CODE_READ = 34,       /* (code, mode), NOT supported by FARF */
      TC_AMB_ON = 35,
      TC_KEY_TX = 36,
      TC_TUNE_REPORT = 37,       /* BDB_TUNE */
      TC_READ_MAGNITUDE = 38,
      TC_RECEIVER_GAIN = 39,
      TC_TUNE_TRANSMIT = 40,       /* ATUNE, line, (cycles) */
                                   /* NOT supported by FARF */

      TC_WLINK_TRANSMIT = 41,
      TC_DISPLAY_TEST = 42,       /* (0|1) */
      TC_STOP = 43,       /* (0) - switch to command mode */
      TC_CONTROL_LAYER = 44,       /* NOT supported by FARF */
      TC_RECEIVE_AGC = 45,       /* AGC at each level, NOT supported (yet) */
      TC_PARAMETER_READ = 46,
      TC_PARAMETER_WRITE = 47,
      TC_CALIBRATE_TEMPERATURE = 48,
      TC_CALIBRATE_VOLTAGE = 49,
      TC_READ_TEMPERATURE = 50,
      TC_READ_VOLTAGE = 51,
      TC_VALUES_READ = 52,       /* (address, count, mode), */
                                 /* NOT supported by FARF */

      TC_VALUES_WRITE = 53,       /* (address, value, mode), */
                                  /* NOT supported by FARF */

      TC_ANTENNA_TEST = 54,       /* (direction), NOT supported by FARF */
      TC_READ_RATIOS = 55,       /* NOT supported by FARF */
      TC_WRITE_RATIOS = 56,       /* NOT supported by FARF */
      TC_CONTROL_COMMAND = 57,       /* control protocol */
      TC_READ_FLOOR = 58,       /* NOT supported (yet) AGC floor level */
      TC_TRANSMIT_POWER = 59,       /* (pulses) */
      TC_GET_SPECTRUM = 61,
      TC_GET_MELTAFEN_VERSION = 62,
      TC_GET_BOOTLOADER_VERSION = 63,
      TC_TEST_COMPASS = 64,
      TC_TEST_G_SENSOR = 65,
      TC_RESET_FLASH_DATA = 66,
      TC_PRINT_SERVICE_LOG = 67,
      TC_ADD_SERVICE_LOG = 68,
      TC_PRINT_VITAL_LOG = 69,
      TC_GET_HEADSET = 70,
      TC_ACTIVATE_WLINK = 71,
      TC_SELF_TEST = 72,
      TC_RX_LED = 73,
      TC_STARTUP_COMPLETED = 74,
      TC_WLINK_MODE = 75,
      TC_RESET_BDB = 76,
      TC_DEVICE_INFO = 200,    /* read/write bootloader info */
      TC_BOOT_CONFIGURATION = 216,
      TC_BOOT_START = 217,
      TC_BOOT_DATA = 218,
      TC_BOOT_END = 219,
      TC_BOOT_ABORT = 220,
      TC_BOOT_FINISHED = 221,
      TC_BOOT_PARAMETER = 222,
      TC_DONGLE_MODE = 224,
      TC_SET_DUT_VOLTAGE = 225,
      TC_GET_FREQUENCY = 226,
      TC_CODEC_SOURCE = 227,
      TC_CODEC_ON = 228,
      TC_GET_DONGLE_VERSION = 229,
      TC_SET_DEVICE_TYPE = 230,
      TC_HW_ERROR = 232,
      TC_BEACON_CMP = 244,
      TC_MERGE_WEIGHTS = 245,
      TC_WLINK_RX_HEADER_OUT = 246,
      TC_WLINK_TX_HEADER_OUT = 247,
      TC_BEACONDB = 248,
      TC_WLINK_RX_OUT = 249,
      TC_WLINK_TX_OUT = 250,
      TC_EDGE_OUT = 251,
      TC_MEMORY_OUT = 252,
      TC_TRACE_OUT = 253,
      TC_DATA_OUT = 254,
      TC_ERROR = 255
    }

    internal enum HW_ERRORS
    {
      HW_ERROR_X_RX = 1,
      HW_ERROR_Y_RX = 2,
      HW_ERROR_Z_RX = 3,
      HW_ERROR_V_REF = 4,
      HW_ERROR_V_USB = 5,
      HW_ERROR_V_DUT_LOW = 6,
      HW_ERROR_V_DUT_HIGH = 7,
      HW_ERROR_I_DUT = 8,
      HW_ERROR_ACCEL = 9,
      HW_ERROR_QUARZ = 10,
      HW_ERROR_SHORT = 11
    }

    /// <summary>
    /// Values run past 255, so unlike NBVMON_COMMAND they cannot travel as a single byte. The
    /// aliases at the end reuse earlier values and add no new numbers.
    /// </summary>
    internal enum READ_WRITE_PARAMETER
    {
      SERIAL_NB = 1,
      DEVICE_NB = 2,
      MAC_ADDRESS = 3,
      DEVICE_TYPE = 4,  /* OBSOLETED */
      MANUFACTURING_DATE = 5,  /* OBSOLETED */
      DEVICE_REGION = 6,  /* OBSOLETED */
      BATMAN_PARAMETERS_BATTERY_TYPE = 256,
      BATMAN_PARAMETERS_LITHIUM_THRESHOLD = 257,
      BATMAN_PARAMETERS_TICKS_OFFSET = 258,
      BATMAN_PARAMETERS_TEMPERATURE_OFFSET = 259,
      BATMAN_PARAMETERS_TEMPERATURE_DELTA = 260,
      BATMAN_PARAMETERS_LOW_PERCENTAGE = 261,
      BATMAN_PARAMETERS_VOLTAGE_SCALE = 262,
      TESTIF_HARDWARE_INDEX = 263,   /* OBSOLETED */
      TESTIF_STARTUP_CHANNEL = 264,  /* OBSOLETED */
      BATMAN_PARAMETERS_ALKALINE_TEMP_FACTOR = 272,
      BATMAN_PARAMETERS_ALKALINE_FULL_VOLTAGE = 273,
      BATMAN_PARAMETERS_ALKALINE_EMPTY_VOLTAGE_TX = 274,
      BATMAN_PARAMETERS_ALKALINE_EMPTY_VOLTAGE_TX2 = 275,
      BATMAN_PARAMETERS_LITHIUM_TEMP_FACTOR = 280,
      BATMAN_PARAMETERS_LITHIUM_FULL_VOLTAGE = 281,
      BATMAN_PARAMETERS_LITHIUM_EMPTY_VOLTAGE_TX = 282,
      BATMAN_PARAMETERS_LITHIUM_EMPTY_VOLTAGE_TX2 = 283,
      DSP_PARAMETERS_ANTENNA_X_Y_RATIO = 288,  /* OBSOLETED */
      DSP_PARAMETERS_ANTENNA_X_Z_RATIO = 289,  /* OBSOLETED */
      DSP_PARAMETERS_ANTENNA_Y_ANGLE_OFFSET = 290,
      DSP_PARAMETERS_ANTENNA_Y_GROUP_DELAY = 291,
      DSP_PARAMETERS_ANTENNA_X_TX_CAP_OFFSET = 292,
      DSP_PARAMETERS_ANTENNA_ANGLE_ROTATION = 293,
      DSP_PARAMETERS_ANTENNA_TUNE_DWORD = 294,
      DSP_PARAMETERS_ANTENNA_X_RX_CAP_OFFSET = 295,
      DSP_PARAMETERS_TX_PULSE_INTERVAL = 296,
      DSP_PARAMETERS_TX_LED_DURATION = 297,
      DSP_PARAMETERS_TX_FULL_POWER = 298,
      DSP_PARAMETERS_TX_REDUCED_POWER = 299,
      DSP_PARAMETERS_ANTENNA_Y_RX_CAP_OFFSET = 300,  /* OBSOLETED */
      DSP_PARAMETERS_ANTENNA_Z_RX_CAP_OFFSET = 301,  /* OBSOLETED */
      DSP_PARAMETERS_DETECTION_MIN_LO_FREQUENCY = 304,
      DSP_PARAMETERS_DETECTION_MAX_LO_FREQUENCY = 305,
      DSP_PARAMETERS_DETECTION_DOWN_TO_UP_RATIO = 306,
      DSP_PARAMETERS_DETECTION_REFERENCE_MARGIN = 307,
      DSP_PARAMETERS_DETECTION_SIGNAL_FACTOR = 308,
      DSP_PARAMETERS_DETECTION_Y_LIMIT = 309,
      DSP_PARAMETERS_DETECTION_MIN_FILTER_BW = 310,
      DSP_PARAMETERS_DETECTION_Z_ANTENNA_GAIN = 311,
      DSP_PARAMETERS_DETECTION_RX_HIGH_GAIN = 312,
      DSP_PARAMETERS_GROUP_CHECK = 320,
      DSP_PARAMETERS_FFT = 324,  /* OBSOLETED */
      DSP_PARAMETERS_AGC = 328,  /* OBSOLETED */
      DSP_PARAMETERS_AGC_MAX_FLOOR = 329,  /* OBSOLETED */
      DSP_PARAMETERS_ANTEST = 332,  /* OBSOLETED */
      DSP_PARAMETERS_REF_LEVEL_RX = 333,  /* OBSOLETED */
      DSP_PARAMETERS_REF_LEVEL_RY = 334,  /* OBSOLETED */
      DSP_PARAMETERS_REF_LEVEL_RZ = 335,  /* OBSOLETED */
      DSP_PARAMETERS_HEADSET = 336,  /* OBSOLETED */
      DSP_PARAMETERS_LCD_ILLUMINATION = 340,  /* OBSOLETED */
      DSP_PARAMETERS_AUDIO = 344,  /* OBSOLETED */
      ACMAIN_PARAMETERS = 345,
      CPMAIN_PARAMETERS = 352,
      DSP_PARAMETERS_AUDIO_NOISE = 353,  /* OBSOLETED */
      BOOTLOADER_SETTINGS_WLINK_MAC_TYPE = 512,
      BOOTLOADER_SETTINGS_START_MODE = 513,
      WARRANTY_EXP_DATE = 528,
      NEXT_SERVICE_DATE = 529,
      RELEASE_TYPE = 530,
      CTLTOP_PARAMETERS_TEST_MODE_ENABLED = 544,
      CTLTOP_PARAMETERS_DEVICE_LIFE_TIME = 545,   /* obsolete! see VITAL_INFO!!! */
      CTLTOP_PARAMETERS_DEVICE_RX_TIME = 547,
      GROUP_TEST_TYPE = 548,
      MULTI_PARAMETERS_CFG_MIN_PERIOD = 560,
      MULTI_PARAMETERS_CFG_MAX_PERIOD = 561,
      MMI_SETTINGS_TEST_MENUE_SUPPORTED_B = 576,
      MMI_SETTINGS_STARTUP_IMAGE = 577,
      SHOW_MENU_RESET_B = 769,
      SHOW_MENU_SERVICE_B = 772,
      SHOW_MENU_GROUP_TEST_B = 773,
      SHOW_DIALOG_REGISTRATION_B = 774,
      SHOW_MENU_PRO_SEARCH_B = 775,
      SHOW_MENU_ADV_SEARCH_SETTINGS_B = 776,
      SHOW_MENU_AUTO_REVERT_TO_SEND_B = 777,
      SHOW_MENU_VITAL_B = 802,
      SHOW_MENU_VITAL_EXTENDED_B = 803,
      VITAL_INFO = 804,
      SHOW_MENU_REVERT_TIMEOUT_B = 805,
      REVERT_TIMEOUT = 806,
      MOTION_NO_REVERT_B = 808,
      SHOW_MENU_GROUP_TEST_MODE_B = 809,
      GROUP_TEST_MODE = 810,
      SHOW_MENU_PINPOINT_LOOK_B = 811,
      PINPOINT_LOOK = 812,
      PINPOINT_AUDIO_B = 814,
      SHOW_MENU_LANGUAGE_B = 815,
      LANGUAGE = 816,
      SEARCH_MODE = 817,
      SHOW_MENU_WLINK_B = 818,
      WLINK_MODE = 819,
      SHOW_MENU_GROUPCHECK_MAIN_MENU_B = 820,
      SHOW_MENU_SETTINGS_MAIN_MENU_B = 821,
      SHOW_MENU_PRO_CHECK_B = 822,
      PRO_CHECK = 823,
      SHOW_MENU_TONE_MODE_B = 825,
      TONE_MODE = 826,
      SHOW_MENU_CONTRAST_B = 828,
      CONTRAST = 829,
      DARK_MODE_B = 832,
      SILENT_MODE_B = 833,
      AUTO_REVERT_TO_SEND_MODE = 834,
      SHOW_MENU_D2DUPDATE = 835,
      TONE_ONLY_MODE = 836,
      SHOW_MENU_OWNER_B = 848,
      OWNER0_S = 849,
      OWNER1_S = 850,
      OWNER2_S = 851,
      OWNER3_S = 852,
      OWNER4_S = 853,
      COMMENT0_S = 854,
      COMMENT1_S = 855,
      COMMENT2_S = 856,
      COMMENT3_S = 857,
      COMMENT4_S = 858,
      COMMENT5_S = 859,
      COMMENT6_S = 860,
      COMMENT7_S = 861,
      COMMENT8_S = 862,
      COMMENT9_S = 863,
      COMMENT10_S = 864,
      COMMENT11_S = 865,
      COMMENT12_S = 866,
      COMMENT13_S = 867,
      COMMENT14_S = 868,
      COMMENT15_S = 869,
      INVENTAR_NB = 881,
      DONGLE_SETTINGS_DONGLE_TYPE = 2560,
      DONGLE_SETTINGS_GOLDEN_DEVICE = 2561,
      // Names the commands use for the parameters above
      WARRANTY_DATE_S = WARRANTY_EXP_DATE, SERVICE_DATE_S = NEXT_SERVICE_DATE, NEXT_SERVICE_S = NEXT_SERVICE_DATE, RELEASE_TYPE_S = RELEASE_TYPE,
      LANGUAGE_S = LANGUAGE, SEARCHMODE_S = SEARCH_MODE, INVENTORYNB_S = INVENTAR_NB, LICENCE_S = DONGLE_SETTINGS_DONGLE_TYPE, BEACON_ROLE_S = DEVICE_TYPE,
      DARK_MODE_S = DARK_MODE_B, SILENT_MODE = SILENT_MODE_B, GROUP_TESTING_ON_OFF_S = GROUP_TEST_MODE, GROUP_TESTTYPE_S = GROUP_TEST_TYPE,
      AUTOREVERT_TIME_S = REVERT_TIMEOUT, REVERT_TIME = REVERT_TIMEOUT, NO_AUTOREVERT_OFF_ON_S = MOTION_NO_REVERT_B, NO_AUTO_REVERT_IN_MOTION = MOTION_NO_REVERT_B,
      PINPOINTLOOKS_S = PINPOINT_LOOK, PIN_POINT_LOOK = PINPOINT_LOOK, PINPOINT_AUDIO_S = PINPOINT_AUDIO_B, PIN_POINT_AUDIO = PINPOINT_AUDIO_B,
      PROCHECK_S = PRO_CHECK, PRO_CK = PRO_CHECK, SHOW_VITAL_INFO = VITAL_INFO,
      TESTER_REFERENCE_LEVEL_ANTENNA_1 = DSP_PARAMETERS_REF_LEVEL_RX, TESTER_REFERENCE_LEVEL_ANTENNA_2 = DSP_PARAMETERS_REF_LEVEL_RY, TESTER_REFERENCE_LEVEL_ANTENNA_3 = DSP_PARAMETERS_REF_LEVEL_RZ,
      N_SHOW_MENU_GROUP_TEST = SHOW_MENU_GROUP_TEST_B, N_SHOW_MENU_CONTRAST = SHOW_MENU_CONTRAST_B, N_SHOW_MENU_LANGUAGE = SHOW_MENU_LANGUAGE_B,
      N_SHOW_MENU_AUDIO_GUIDANCE = SHOW_MENU_TONE_MODE_B, N_SHOW_MENU_VISUAL_GUIDANCE = SHOW_MENU_PINPOINT_LOOK_B, N_SHOW_MENU_REVERT_TIME = SHOW_MENU_REVERT_TIMEOUT_B,
      N_SHOW_MENU_PRO_CHECK = SHOW_MENU_PRO_CHECK_B, N_SHOW_MENU_GROUP_TEST_MODE = SHOW_MENU_GROUP_TEST_MODE_B, N_SHOW_MENU_VITAL_INFO = SHOW_MENU_VITAL_B,
      N_SHOW_MENU_OWNER = SHOW_MENU_OWNER_B, N_SHOW_MENU_WLINK_MODE = SHOW_MENU_WLINK_B, N_SHOW_MENU_D2D_UPDATE = SHOW_MENU_D2DUPDATE, N_SHOW_MENU_SERVICE = SHOW_MENU_SERVICE_B,
      N_SHOW_MENU_DEVICE_RESET = SHOW_MENU_RESET_B, N_SHOW_MENU_PRO_SEARCH = SHOW_MENU_PRO_SEARCH_B, N_SHOW_MENU_AUTORETURNTOSEND = SHOW_MENU_AUTO_REVERT_TO_SEND_B,
      N_SHOW_DIALOG_REGISTRATION = SHOW_DIALOG_REGISTRATION_B, N_SHOW_MENU_ADVSEARCHSETTINGS = SHOW_MENU_ADV_SEARCH_SETTINGS_B,
      N_SHOW_MENU_GROUPCHECKMAINMENU = SHOW_MENU_GROUPCHECK_MAIN_MENU_B, N_SHOW_MENU_SETTINGSMAINMENU = SHOW_MENU_SETTINGS_MAIN_MENU_B
    };
    /*********************FIELD VARIABLES********************************/
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Created on the first Instance() call. The constructor stays public, and every directly built
    /// instance subscribes its own handlers, so each extra instance would also handle every
    /// incoming frame.
    /// </summary>
    static MeltafenMonProtocol uniqueInstance = null;

    /**********************PUBLIC METHODS********************************/
    public static MeltafenMonProtocol Instance()
    {
      if (uniqueInstance == null)
        uniqueInstance = new MeltafenMonProtocol();
      return uniqueInstance;
    }

    /// <summary>
    /// Subscribing here means incoming LLC, tester and USART monitor frames reach this object as
    /// soon as it exists; nothing in this class unsubscribes them.
    /// </summary>
    public MeltafenMonProtocol()
    {
      #region Connect Receive-Handler
      LlcProtocol.Instance().ReceiveLlcEvent += new LlcProtocol.ReceiveLlcEventDelegate(OnReceiveLlcHandler);
      LlcProtocol.Instance().ReceiveLlcEventTester += new LlcProtocol.ReceiveLlcEventDelegate(OnReceiveTesterHandler);
      UsartProtocol.Instance().ReceiveMeltafenMonCommandEvent += new UsartProtocol.ReceivedMeltafenMonCommandDelegate(OnReceiveMeltafenMonHandler);
      #endregion
    }

    /// <summary>
    /// Builds the frame once and sends it on exactly one route chosen by macAdr; the return value
    /// is that route's Send result.
    /// </summary>
    public bool Send(FtdiDriver driver, UInt32 macAdr, NBVMON_COMMAND command, byte[] data)
    {
      bool retVal = false;
      // A new array is all zeros, so unused data bytes, and the whole data part for a null
      // payload, go out as 0.
      byte[] meltafenMonFrame = new byte[DATA_SIZE + 1 + COMMAND_SIZE + LRC_SIZE]; // new byte[23]
      // The same frame shifted by one, with a 1 in byte 0, the start byte that UsartProtocol's
      // receiver treats as a tester frame; byte 24 stays 0.
      byte[] meltafenMonFrameTestMode = new byte[DATA_SIZE + 1 + COMMAND_SIZE + LRC_SIZE + 2]; // new byte[25]

      meltafenMonFrame[COMMAND_POSITION] = (byte)command;
      if (data != null)
      {
        // The length byte is the payload size. The payload is copied from index 2, and CopyTo
        // throws ArgumentException if it is longer than the 21 slots from there to the end of the
        // frame.
        meltafenMonFrame[LENGTH_POSITION] = (byte)(data.GetLength(0));
        data.CopyTo(meltafenMonFrame, DATA_POSITION);
      }
      else
      {
        meltafenMonFrame[LENGTH_POSITION] = 0;
      }
      //Calculate lrc
      byte lrc = 0;
      // XOR over bytes 0 to 21: length, command and all 20 data bytes. Example: command
      // TC_READ_SERIAL_NUMBER (16) with null data gives 0, 16 and twenty zeros, so lrc = 0 ^ 16 =
      // 16 in byte 22.
      for (int i=0; i<(DATA_SIZE + 1 + COMMAND_SIZE); i++)
      {
        lrc ^= meltafenMonFrame[i];
      }
      meltafenMonFrame[DATA_SIZE + 1 + COMMAND_SIZE] = lrc;
      // added 0x01 at begin index:0 for testInterface:1
      meltafenMonFrameTestMode[0] = 1;
      // Copied after the checksum is stored, so the tester frame carries the checksum too.
      meltafenMonFrame.CopyTo(meltafenMonFrameTestMode, 1);
      if (macAdr == MacAddressDongle)
      {
        log.Info("->   DONGLE    Command:" + command.ToString());
        // The length passed is 22, so UsartProtocol.Send copies frame bytes 0 to 21 into its
        // buffer and byte 22 is not part of this route's payload.
        retVal = UsartProtocol.Instance().Send(ref driver, UsartProtocol.USART_PROTOCOL.USART_PROTOCOL_NBVMON, meltafenMonFrame, (byte)(DATA_POSITION + DATA_SIZE), false);
      }
      else if (macAdr == MacAddressTester)
      {
        log.Info("->   TESTER    Command:" + command.ToString());
        // On the tester route UsartProtocol.Send ignores the length and writes the whole 25-byte
        // array through the HID tester device.
        retVal = UsartProtocol.Instance().Send(ref driver, UsartProtocol.USART_PROTOCOL.USART_PROTOCOL_NBVMON, meltafenMonFrameTestMode, (byte)(DATA_POSITION + DATA_SIZE), true);
      }
      else
      {
        log.Info("-> " + macAdr.ToString("X") + " Command:" + command.ToString());
        // The LLC route passes all 23 bytes, so the checksum in byte 22 is sent as well.
        retVal = LlcProtocol.Instance().Send(driver, macAdr, LlcProtocol.LlcMessageTypes.MeltafenMonInput, meltafenMonFrame, (byte)(DATA_POSITION + DATA_SIZE + LRC_SIZE), false);
      }
      return retVal;
    }

    /// <summary>
    /// Only MeltafenMonReply messages are handled. A frame whose LRC does not match is dropped without a
    /// log entry or event.
    /// </summary>
    private void OnReceiveLlcHandler(UInt32 timeStamp, UInt32 macAddr, LlcProtocol.LlcMessageTypes messageType,
                                      byte[] data, byte offset, byte length)
    {
      if (messageType == LlcProtocol.LlcMessageTypes.MeltafenMonReply)
      {
        byte lrc = 0;
        // The checksum covers data[offset] to data[offset+21] and is compared with
        // data[offset+22]; data must hold at least offset+23 bytes, otherwise the indexing throws
        // IndexOutOfRangeException.
        for (int i = 0; i < DATA_SIZE + 1 + COMMAND_SIZE; i++)
        {
          lrc ^= data[offset + i];
        }
        if (data[offset + LRC_POSITION] == lrc)
        {
          // A new array for every frame, so subscribers can keep it after the event returns.
          byte[] parameter = new byte[DATA_SIZE];
          NBVMON_COMMAND command = (NBVMON_COMMAND)(data[offset + COMMAND_POSITION]);
          // Copies the smallest of the received length byte, 20 and the bytes left after the data
          // start. Example: a length byte of 25 copies 20 bytes; a length byte of 4 copies 4 and
          // leaves parameter[4] to parameter[19] at zero.
          int count = Math.Min(Math.Min((int)data[offset], (int)DATA_SIZE), data.Length - (offset + DATA_POSITION));
          for (int i = 0; i < count; i++)
          {
            parameter[i] = data[offset + DATA_POSITION + i];
          }
            // length is the value passed in by LlcProtocol, not the frame's own length byte.
            log.Info("<-  Command:" + command.ToString() + " Length:" + length.ToString());
          // The raw length byte data[offset] is passed as parameterLength, even when fewer bytes
          // were copied.
          if (ReceiveMeltafenMonCommandEvent != null)
            ReceiveMeltafenMonCommandEvent(timeStamp, macAddr, command, parameter, data[offset]);
        }
      }
    }

    /// <summary>
    /// Handles the frames that UsartProtocol dispatches for protocol 10, which arrive with offset
    /// 8. It uses the same layout as the LLC handler but checks no checksum, and it always reports
    /// the source as MacAddressDongle.
    /// </summary>
    private void OnReceiveMeltafenMonHandler(UInt32 timeStamp, byte[] data, byte offset, byte length)
    {
      UInt32 macAddr = MacAddressDongle;
      byte[] parameter = new byte[DATA_SIZE];
      // offset + 1 and offset + 2 are the command and data positions of the frame layout, written
      // here as literals.
      NBVMON_COMMAND command = (NBVMON_COMMAND)(data[offset + 1]);
      int count = Math.Min(Math.Min((int)data[offset], (int)DATA_SIZE), data.Length - (offset + 2));
      for (int i = 0; i < count; i++)
      {
        parameter[i] = data[offset + 2 + i];
      }
      log.Info("<-  Dongle TestIf Command:" + command.ToString() + " Length:" + length.ToString());
      if (ReceiveMeltafenMonCommandEvent != null)
        ReceiveMeltafenMonCommandEvent(timeStamp, macAddr, command, parameter, data[offset]);
    }
    /// <summary>
    /// Unlike the other handlers, this one reads at fixed indices regardless of offset: length at
    /// data[1], command at data[2], parameters from data[3]. The parameterLength it reports is
    /// data[offset], and macAddr is whatever LlcProtocol passes.
    /// </summary>
    private void OnReceiveTesterHandler(UInt32 timeStamp, UInt32 macAddr, LlcProtocol.LlcMessageTypes messageType,
                                      byte[] data, byte offset, byte length)
    {
      byte[] parameter = new byte[DATA_SIZE];
      NBVMON_COMMAND command = (NBVMON_COMMAND)(data[2]);
      // Copies min(data[1], 20, data.Length - 3) bytes. Example: data[1] = 8 in a 30-byte array
      // copies 8 bytes.
      int count = Math.Min(Math.Min((int)data[1], (int)DATA_SIZE), data.Length - 3);
      for (int i = 0; i < count; i++)
      {
        parameter[i] = data[3 + i];
      }
      log.Info("<-  Command:" + command.ToString() + " Length:" + length.ToString());
      if (ReceiveMeltafenMonCommandEvent != null)
        ReceiveMeltafenMonCommandEvent(timeStamp, macAddr, command, parameter, data[offset]);

      // Raised after the general event for the same frame. Both events get the same parameter
      // array, so a change made by one subscriber is visible to the other.
      if(command == NBVMON_COMMAND.TC_HW_ERROR)
        ReceiveMeltafenMonTesterHWErrorEvent?.Invoke(timeStamp, macAddr, command, parameter, data[offset]);
    }
  }
}
