using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NORLANIA.HID
{
    /*
     * This file handles the commands sent to the device to communicate with it.
     */
    public class SYVALIXCommandHandler
    {
        /// <summary>
        /// Runs queued commands one at a time, in order of arrival, on one background thread.
        /// Enqueue and EmptyQueue raise amount_change on the caller's thread, and the worker raises
        /// it otherwise. device_error and command_finish are raised only on the worker.
        /// </summary>
        public event Action amount_change;
        public event Action device_error;
        public event Action command_finish;

        /// <summary>
        /// Includes the command that is executing. Between Take and setting _in_progress, the
        /// running command is counted nowhere, so the value is only a snapshot.
        /// </summary>
        public int Count => _queue.Count + _in_progress;

        private Thread _commandHandlerThread;
        private int _in_progress = 0;

        public void StartCommandHandlerThread()
        {
            // Does nothing while a worker is already set.
            if (_commandHandlerThread == null)
            {
                _commandHandlerThread = new Thread(CommandHandler) {Name = "Command handler thread", Priority = ThreadPriority.Normal, IsBackground = true};
                _commandHandlerThread.Start();
                Console.WriteLine("Command handler thread started");
            }
        }

        public void StopCommandHandlerThread()
        {
            if (_commandHandlerThread != null)
            {
                try
                {
                    // Thread.Abort raises ThreadAbortException in the worker. If it arrives during
                    // Execute, the catch below faults that command's task and clears connected_mac
                    // before the abort ends the thread. If it arrives while waiting in Take,
                    // queued commands stay queued and their tasks stay pending.
                    _commandHandlerThread.Abort();
                }
                catch
                {
                    throw;
                }
                // Clearing the field lets StartCommandHandlerThread create a new worker, which
                // continues with whatever is left in the queue.
                _commandHandlerThread = null;
                Console.WriteLine("Command handler thread stopped");
            }
        }

        // Singleton!
        private static readonly SYVALIXCommandHandler instance = new SYVALIXCommandHandler();
        /// <summary>
        /// Shared use goes through Instance. Because the constructor is public, any other instance
        /// gets its own queue and worker but shares the static connection_state.
        /// </summary>
        public static SYVALIXCommandHandler Instance => instance;
        public static ConnectionState connection_state = new ConnectionState();

        BlockingCollection<Commands.ProtocolCommandBase> _queue = new BlockingCollection<Commands.ProtocolCommandBase>();

        public SYVALIXCommandHandler()
        {
        }

        public Task Enqueue(Commands.ProtocolCommandBase command)
        {
            // Reset runs before Add, so the worker cannot pick up the command while it is being
            // reset.
            command.ReStart();
            _queue.Add(command);
            amount_change?.Invoke();
            Console.WriteLine("Command block received");
            // Completes with a null result after Execute succeeds, or faults with the exception
            // that Execute or a command_finish handler threw.
            return command.Tcs.Task;
        }

        public void EmptyQueue()
        {
            // Removed commands are neither executed nor completed, so anyone awaiting their tasks
            // keeps waiting. The command already running is not affected.
            while (_queue.TryTake(out var c)){ }
            amount_change?.Invoke();
        }

        private void CommandHandler()
        {
            while (true)
            {
                Console.WriteLine("HID Command Handler Waiting");
                // CompleteAdding is never called on this private queue, so Take only returns with
                // a command. The loop ends only when the thread is aborted.
                var c = _queue.Take(); // Blocks!
                try
                {
                    // Set after Take has removed the command from the queue, so Count keeps
                    // counting it while it runs.
                    _in_progress = 1;
                    c.Execute();
                    // command_finish runs before the task completes. If a handler throws, the
                    // command is reported as failed through the catch.
                    command_finish?.Invoke();
                    // If Tcs is already completed, SetResult throws, the SetException call in the
                    // catch throws as well, and that exception ends the worker thread.
                    c.Tcs.SetResult(null); // Has to work
                }
                catch (Exception e)
                {
                    // Any failure is treated as a lost connection: connected_mac is cleared, so
                    // isMac returns false until it is set again. The loop then moves on to the
                    // next command.
                    device_error?.Invoke();
                    connection_state.connected_mac = null;
                    c.Tcs.SetException(e);
                    Console.WriteLine(e.ToString());
                }
                finally
                {
                    _in_progress = 0;
                }
                // Raised after _in_progress is reset, so handlers that read Count no longer see
                // the finished command.
                amount_change?.Invoke();
            }
        }
    }

    /*
     * Holds the state of the tester (puck), should be equal to static. Makes some functions testable.
     */
    public class ConnectionState
    {
        /// <summary>
        /// null means no device is connected. The command worker clears this on every failed
        /// command, from its own thread.
        /// </summary>
        public byte[] connected_mac = null;
        public bool is_scanning = false;

        public bool isMac(byte[] mac)
        {
            if (connected_mac == null)
                return false;
            if (mac == null)
                return false;
            // Compares byte by byte, so arrays of different length never match.
            return connected_mac.SequenceEqual(mac);
        }
    }

    /// <summary>
    /// Closed set of flash parameters: the constructor is private, so only the instances below
    /// exist. Each holds a parameter number, a value size in bytes and a group number.
    /// </summary>
    public sealed class FlashParameter
    {
        private readonly uint _flashParameterName;
        private readonly uint _flashParameterSizeBytes;
        private readonly uint _flashParameterGroup;

        /// <summary>
        /// The readers slice the reply according to these sizes: 12 bytes for serial and inventory
        /// numbers, 8 for dates, and 4 for the operating-time counters and the menu bit field.
        /// </summary>
        public static FlashParameter SERIAL_NUMBER = new FlashParameter(1, 12, 8);
        public static FlashParameter USER_TONE_ONLY_MODE = new FlashParameter(81, 1, 13);
        public static FlashParameter USER_PINPOINT_LOOK = new FlashParameter(83, 1, 13);
        public static FlashParameter USER_TONE_MODE = new FlashParameter(84, 1, 13);
        public static FlashParameter USER_LANGUAGE = new FlashParameter(97, 1, 13);
        public static FlashParameter USER_SILENT_MODE = new FlashParameter(98, 1, 13);
        public static FlashParameter USER_PROSEARCH_MODE = new FlashParameter(99, 1, 13);
        public static FlashParameter USER_SHOW_DIALOG_REGIST = new FlashParameter(100, 1, 13);
        public static FlashParameter USER_DARK_MODE = new FlashParameter(101, 1, 13);
        public static FlashParameter USER_VITAL_INFO = new FlashParameter(102, 1, 13);
        public static FlashParameter USER_AUTO_REVERT_SEND = new FlashParameter(103, 1, 13);
        public static FlashParameter USER_REVERT_TIMEOUT = new FlashParameter(104, 1, 13);
        public static FlashParameter USER_SHOW_GROUPCHECK = new FlashParameter(109, 1, 13);
        public static FlashParameter USER_SHOW_USER_SETTING = new FlashParameter(110, 1, 13);
        public static FlashParameter USER_GROUPCHECK_PRO = new FlashParameter(111, 1, 13);
        public static FlashParameter USER_SHOW_MENU_SERVICE = new FlashParameter(112, 1, 13);
        public static FlashParameter USER_INVENTORY_NB = new FlashParameter(114, 12, 13);
        public static FlashParameter USER_GROUPCHECK_MODE = new FlashParameter(116, 1, 13);
        public static FlashParameter USER_BLE_ENABLE = new FlashParameter(117, 1, 13);
        public static FlashParameter CTL_PILOT_ACTIVATE = new FlashParameter(68, 1, 13);
        public static FlashParameter USER_DYNAMIC_LIST = new FlashParameter(151, 1, 13);
        public static FlashParameter USER_VOICE_ENABLE = new FlashParameter(152, 1, 13);

        public static FlashParameter BATTERY_TYPE = new FlashParameter(16, 2, 3);
        public static FlashParameter BATTERY_STORE = new FlashParameter(47, 1, 3);
        public static FlashParameter NEXT_SERVICE_DATE = new FlashParameter(87, 8, 8);
        public static FlashParameter LAST_SERVICE_DATE = new FlashParameter(105, 8, 8);
        public static FlashParameter MANUFACT_DATE = new FlashParameter(2, 8, 8);
        public static FlashParameter CTL_SHOW_MENUS = new FlashParameter(36, 4, 4);
        public static FlashParameter USER_SHOW_VOICE_MENU = new FlashParameter(39, 1, 13);
        public static FlashParameter CTL_DEVICE_LIFE_TIME = new FlashParameter(70, 4, 4);
        public static FlashParameter CTL_DEVICE_LIFE_TIME_IN_RX = new FlashParameter(71, 4, 4);
        public static FlashParameter SERIAL_NUMBER_SUPPLY = new FlashParameter(153, 12, 8);

        private FlashParameter(uint flashParameterName, uint flashParameterSizeBytes, uint flashParameterGroup)
        {
            this._flashParameterName = flashParameterName;
            this._flashParameterSizeBytes = flashParameterSizeBytes;
            this._flashParameterGroup = flashParameterGroup;
        }

        public uint NameNumber => _flashParameterName;
        public uint ByteAmount => _flashParameterSizeBytes;
        public uint GroupNumber => _flashParameterGroup;
    }

    public static class Extensions
    {
        /// <summary>
        /// Copies length elements, starting at offset, into a new array and leaves the source
        /// unchanged. It throws when offset + length exceeds the array, for example SubArray(4, 12)
        /// on a 15-byte reply. A length of 0 yields an empty array.
        /// </summary>
        public static T[] SubArray<T>(this T[] array, int offset, int length)
        {
            T[] result = new T[length];
            Array.Copy(array, offset, result, 0, length);
            return result;
        }
    }

    /// <summary>
    /// The numeric enum values are the protocol codes. Adding or reordering a member that has no
    /// explicit value shifts every later code.
    /// </summary>
    public class Protocol
    {
        public enum TESTER_ADC_SOURCES
        {
            HW_ADC_AMB_BRIGHT = 2,
            HW_ADC_I_DUT = 9
        };

        public enum TESTER_RX_GAINS
        {
            Gain0 = 0, /**< PreGain */
            Gain1 = 1, /**< Low noise Amplifier Offset */
            Gain2 = 2, /**< Low noise Amplifier Offset */
            Gain3 = 3, /**< Low noise Amplifier Offset */
            Gain4 = 4, /**< Low noise Amplifier Offset */
            Gain5 = 5, /**< Low noise Amplifier Offset */
            Gain6 = 6, /**< Low noise Amplifier Offset */
            Gain7 = 7, /**< Low noise Amplifier Offset */
            Gain8 = 8, /**< Low noise Amplifier Offset */
        };

        public enum TESTER_VOLTAGE_LEVELS
        {
            PowerOff = 0,
            V3_04 = 1
        };

        public enum SYVALIX_BUTTON_SWITCH
        {
            DOWN = 0,
            UP = 1,
            MARK = 2,
            SEARCH = 3
        };

        public enum SYVALIX_ADC_CHANNEL
        {
            CH_AD_VBATT1 = 1,
            CH_ACCU_TEMP,
            CH_TX_LEVEL, /**< Current Tx-Level */
            CH_HW_VERSION,
            CH_AD_VBATT2,
            CH_AD_3V6,
            CH_AMB_BRIGHT, /**< Ambient Brightness */
            CH_TX_CURRENT, /**< Antenna Current */
            CH_AD_3V3D,
            /// <summary>
            /// CH_AD_3V3D above is 9, so codes 10 to 15 have no member.
            /// </summary>
            CH_AD_3V3A = 16,
        };

        public enum USB_SOURCE_DEST
        {
            DONGLE = 1,
            TESTER,
        };

        public enum USB_PROTOCOL
        {
            PROTOCOL_DONGLE_DEVINFO = 1,
            PROTOCOL_DONGLE_KEY,
            PROTOCOL_DONGLE_CONTR_IN,
            PROTOCOL_DONGLE_CONTR_OUT,
            PROTOCOL_DONGLE_STREAM_IN,
            PROTOCOL_DONGLE_STREAM_OUT,

            PROTOCOL_TESTER = 10,

            PROTOCOL_DEVICE_DEVINFO = 33,
            PROTOCOL_DEVICE_KEY,
            PROTOCOL_DEVICE_CONTR_IN,
            PROTOCOL_DEVICE_CONTR_OUT,
            PROTOCOL_DEVICE_STREAM_IN,
            PROTOCOL_DEVICE_STREAM_OUT,

            PROTOCOL_BLE = 80,

            /// <summary>
            /// Continues from PROTOCOL_BLE: PROTOCOL_DONGLE is 81 and PROTOCOL_SYVALIX is 82.
            /// </summary>
            PROTOCOL_DONGLE,
            PROTOCOL_SYVALIX
        };

        public enum SYVALIX_BLE_ADVERTISING_MODE
        {
            /// <summary>
            /// Values 0x01 to 0x10 are single bits, and ConnectableAndDeviceMode is Connectable |
            /// DeviceMode. None and invalid share 0, so converting 0 back to a name yields only one
            /// of them.
            /// </summary>
            None = 0x00, /**< Not advertising. Value invalid. */
            Connectable = 0x01, /**< Device is connectable. Device info is wanted. Mac can be random. */
            DeviceMode = 0x02, /**< Device Mode is nicely advertised. */
            ConnectableAndDeviceMode = 0x03,
            Vital = 0x04, /**< Vital commands. */
            GroupSearch = 0x08, /**< Display mode. shows that the device is in Searching. */
            TrainingPark = 0x10, /**< Shows training park started. */
            invalid = 0x00 /**< Invalid. Set after reset and must be defined. */
        };

        public enum SYVALIX_BLE_CMD
        {
            none = 0,
            resetdata, /** Reset dongle magnitudes. */
            echoTestLocal, /** Local Test to see that the serial communication works fine. */
            sinkTestLocal, /** Local test to see that the serial communication can is nice. */
            versioninfo, /** Return the firmware version. */
            deviceinfo, /** Returns information about the device. Including * the bd_address. */
            /// <summary>
            /// Groups restart at 10, 20, 30, 40 and 50; scanReport is 41 and clientState is 42.
            /// </summary>
            connectTo = 10, /** Connect to a device. */
            disconnect, /** Disconnect from another device. */
            phyParameter, /** PHY Parameter. */
            advertisingStart = 20, /** Start advertising. */
            advertisingStop, /** Stop advertising. */
            advertisingConfig, /** Configure how deep within timeslots are used.*/
            advertisePacketVital, /** Send advertisement packet for vital data (output power, battery). */
            advertisePacketGroupSearch, /** Send advertisement packet for group search. */
            advertisePacketDeviceMode, /** Send advertisement packet for device mode. */
            advertisePacketTrainingPark, /** Send advertisement packet for training park. */
            scanningEnable = 30, /** Enable Scanning state machine. */
            scanningDisable, /** Disable Scanning state machine. */
            scanningConfig, /** Config Scanning state machine. */
            scanState = 40, /** Report of the current time in Scanning */
            scanReport,
            clientState, /** Report of the current time in Client (Connected) state. */
            readRPA = 50, /** Read out Resolvable Private Address */
        };

        public enum SYVALIX_BLE_STATUS
        {
            connecting = 0,
            setup,
            connected,
            disconnected,
            error,
        };

        public enum SYVALIX_CONTROL_CMD
        {
            /// <summary>
            /// Numbered consecutively from 1: READ_PARAMETER is 3, WRITE_PARAMETER is 4 and
            /// SET_MAINTENANCE is 47. Inserting a member before SET_MAINTENANCE changes every code
            /// after it.
            /// </summary>
            RESET = 1, /**< Restart SYVALIX. */
            GET_ADC_VALUE, /**< Read out ADC value. */
            READ_PARAMETER, /**< Get control parameter. */
            WRITE_PARAMETER, /**< Set control parameter. */
            RESET_PARAMETER, /**< Set control parameter to default value. */
            MAKE_TONE,
            MAKE_BEEP, /**< Uses sound proxy to download audio samples (beep etc) into the codec and start it from the codec (no Bluetooth latency). Is stopped by setting the volume to 0. */
            SET_OP_STATE,
            CONFIG_TX,
            CONFIG_RX,
            READ_FLOOR, /**< Read out receive magnitude floor (for command / packet spacing). */
            READ_MAGNITUDE, /**< Read out magnitude vector. */
            TUNE_ANTENNAS, /**< NOT USED.*/
            TEST_ANTENNAS, /**< NOT USED.*/
            SET_ANTENNA_CAP, /**< NOT USED.*/
            LOAD_TEXT, /**< NOT USED.*/
            DELETE_TEXT, /**< NOT USED.*/
            SET_TX_LED, /**< Turns on and off the power LED. LEDs (Tx / Rx power), is controlled by firmware. */
            SET_LCD_ILLUM, /**< NOT USED.*/
            READ_BATTERY_DATA, /**< Receives battery status of the device. */
            READ_TEMPERATURE, /**< NOT USED.*/
            CALIBRATE_VOLTAGE, /**< NOT USED.*/
            READ_IOS, /**< Get the bits representating the button and switch state.*/
            SELF_TEST, /**< NOT USED.*/
            CONFIG_SENSOR, /**< Sets the device type (BNG-1 or BNV) and maximum power level. */
            LOAD_IMAGE, /**< NOT USED.*/
            LOAD_VOICE, /**< Load pilot volts audio.*/
            UPDATE_FIRMWARE, /**< Starts treansfer and flash of new firmware.*/
            DELETE_IMAGE, /**< NOT USED.*/
            DELETE_VOICE, /**< NOT USED.*/
            DELETE_FIRMWARE, /**< NOT USED.*/
            DELETE_SPIFLASH, /**< Performs a dummy-transfer which erase the flash in the device. */
            LOAD_FONT, /**< NOT USED.*/
            LOAD_GUIDEF,
            LOAD_STARTINFO,
            LOAD_LANGUAGE_DEF,
            SET_GUI_VERSION,
            SET_AUDIO_VERSION,
            READ_ALL_MAGNITUDES, /**< Get the magnitudes of X,Y, Z. */
            LOAD_BLE_TEXT, /**< Load Transmit text into the firmware. */
            DISPLAY_CHESS, /**< Configures test display, chess board is probably red for an error.*/
            CHECK_BUTTON, /**< Check if a button was pushed, reads out the values SYVALIX_BUTTON_SWITCH.*/
            RESET_USER_DATA, /**< Sets the parameters to factory default settings.*/
            IS_FLASH_READY, /**< Issues a ready command, works if there is a power supply attached to the device. */
            CONFIG_TRAINING, /**< Starts a new training.*/
            DISABLE_ADVERTISING, /**< Disables advertising data. */
            SET_MAINTENANCE, /** Sets The device into maintenance mode.*/

            LOAD_FILE = 0xFD,
            CONFIG_DEBUG = 0xFE,
            COM_ERROR = 0xFF
        };

        public enum SYVALIX_TESTER_CMD
        {
            TC_RECEIVE_X = 11, /**< Set Rx filter and amplification for X channel. */
            TC_RECEIVE_Y = 12, /**< Set Rx filter and amplification for Y channel. */
            TC_RECEIVE_Z = 13, /**< Set Rx filter and amplification for Z channel. */
            TC_READ_ADC_VALUE = 18,
            TC_TX_LED = 23, /**< Switch on or of Tx LED. */
            TC_AMB_ON = 35, /**< Activates ambient light sensor and sets up volumes for the "Silent Mode" LED. */
            TC_READ_MAGNITUDE = 38, /**< Get magnitude / intensity for tone detection. */
            TC_PARAMETER_READ = 46, /**< Get control parameter. */
            TC_GET_MELTAFEN_VERSION = 62,
            TC_SELF_TEST = 72,
            TC_RX_LED = 73, /**< Switch on or of Rx LED. */
            TC_DEVICE_INFO = 200, /**< Read device info from tester. */
            TC_SET_DUT_VOLTAGE = 225, /**< Sets the voltage on the PSU unit. */
            TC_GET_FREQUENCY = 226, /**< Request the current frequency. */
            TC_CODEC_SOURCE = 227, /**< Sets the codec source. */
            TC_CODEC_ON = 228, /**< Sets the status of the codec. */
            TC_SET_DEVICE_TYPE = 230, /**< Sets the type of the device. MELTAFEN or BNG1. */
        };

        public enum SYVALIX_TESTER_READ_WRITE_PARAMETERS
        {
            SERIAL_NB = 1,
            DSP_PARAMETERS_REF_LEVEL_RX = 333,
            /// <summary>
            /// Continues from 333: RY is 334 and RZ is 335.
            /// </summary>
            DSP_PARAMETERS_REF_LEVEL_RY, /**< DSP target value for Y channel */
            DSP_PARAMETERS_REF_LEVEL_RZ /**< DSP target value for Z channel */
        };

        public enum SYVALIX_DONGLE_CMD
        {
            SET_LOOP_DATA = 1, /**< Sets an artificial magnitude. If loop data the Dongle sends the magnitude back to the device. */
            SET_SINK_DATA, /**< Discards incoming data. */
            DONGLE_INIT_STATE, /**< Activated the init state (behaves like it where powered up).*/
            VERSIONINFO, /**< Returns the version info.*/
            BLE_RESET,
            BLE_VERSIONINFO,
            UPDATE_FIRMWARE = 28, /**< Starts firmware update for the dongle.*/

            COM_ERROR = 0xFF /**< Wrong or unknown command / parameter. */
        };

        public enum TESTER_CODEC_SOURCE
        {
            IF, /**< Codec connects to head set interface (for audio input streaming). */
            HEADSET, /**< Codec connects to head set interface. */
            MIC, /**< Codec connects to internal microphone  for audio input streaming). */
        };

        public enum DeviceType
        {
            BNG_SYVALIX,
            MELTAFEN,
        };

        public static readonly byte[] ACCESS_MAINTENACE = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        };

        public enum TRANSMISSION_MODE
        {
            OFF,
            INTERVAL,
            CONTINUOUS,
        };

        public enum SYVALIX_DEVICEMODE_SWITCHSTATE
        {
            SEND = 0x03,
            SEARCH = 0x06,
            OFF = 0x0F,
        };

        public enum BeepType
        {
            BTYPE_ACK,
            BTYPE_WARNING,
            BTYPE_ERROR,
            BTYPE_TEST,
            BTYPE_TX_START_TONE_1,
            BTYPE_TX_START_TONE_2,
            BTYPE_TX_START_TONE_3,
            BTYPE_TX_START_TONE_4,
            BTYPE_RX_SYNTHETIC_NORM_BEEP,
            BTYPE_RX_SYNTHETIC_FAST_BEEP,
            BTYPE_RX_SYNTHETIC_TEST_BEEP,
            BTYPE_RX_FOUND_FIRST_BEACON,
            BTYPE_REVERT_TO_SEND,
            BTYPE_BEEP,
            BTYPE__AUG_BEEP,
            BTYPE_LONG_TEST,
        };

        public enum VolumeType
        {
            DSP_Q15_ZERO = 0,
            DSP_Q15_0_125 = 1,
            DSP_Q15_0_250 = 2,
            DSP_Q15_0_500 = 3,
            DSP_Q15_PLUS_ONE = 4,
        };
    }
}
