/*
 * Starts and configures BLE scanning on the dongle, reads the dongle's state and versions into the
 * BLEStickStore, and turns scanning on or off. EnableBLEStickCommand groups two disconnects, a
 * scan configuration and a scan enable, with three retries for the group. If the group fails, it
 * resets the dongle and tries once more. The scanning commands all work the same way on the shared
 * ProtocolDongle.Instance: install a pulse rule that matches the reply's leading bytes, send,
 * clear the rule if the send fails, then wait with a 1000 argument.
 * SYVALIXCommandHandler.connection_state.is_scanning is set by the enable path and cleared by
 * ScanningDisableCommand.
 */
using System;
using System.Linq;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.Commands
{
    /// <summary>
    /// The retry depth is bounded: the public constructor always passes isResetRetry false, and the
    /// only instance built with true is the single retry made in the catch block.
    /// </summary>
    public class EnableBLEStickCommand : ProtocolCommandBase
    {
        private bool _scanning;
        private bool _isResetRetry;
        private EnableBLEStickCommand(bool scanning, bool isResetRetry)
        {
            _scanning = scanning;
            _isResetRetry = isResetRetry;
        }
        public EnableBLEStickCommand(bool scanning = true) : this(scanning, false) { }

        public override void Execute()
        {
            try
            {
                Console.WriteLine("EnableBLEStickCommand");
                CommandGroup cmd = new CommandGroup();
                cmd.Retrys(3);
                cmd.Add(new DisconnectBeaconCommand());
                cmd.Add(new DisconnectBeaconCommand());
                cmd.Add(new ScanningConfigCommand());
                cmd.Add(new ScanningEnableCommand());
                if (_scanning)
                {
                    // The flag is set before cmd.Execute runs, so it stays true even when the
                    // group then throws. Passing scanning false leaves the flag as it was.
                    SYVALIXCommandHandler.connection_state.is_scanning = true;
                }
                cmd.Execute();
            }
            catch (Exception)
            {
                // On a first failure the dongle is reset and a new instance runs with isResetRetry
                // true. If that retry fails while the dongle is still connected, its own catch
                // shows the message and throws, and the filter below lets that exception out of
                // this method.
                if (!_isResetRetry)
                {
                    Console.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!-/- EnableBLEStickInternalAsync retry handler error");
                    try
                    {
                        new DongleResetCommand().Execute();
                        // An exception from this retry is swallowed by the catch below only while
                        // the dongle is gone.
                        new EnableBLEStickCommand(_scanning, true).Execute();
                    }
                    catch (Exception) when (!HIDManager.Dongle.Connected) { }
                }
                // Only the retry instance can get here. If the dongle has gone, the failure is
                // dropped and Execute returns normally; if it is still connected, the user is told
                // and an exception is thrown.
                if (_isResetRetry && HIDManager.Dongle.Connected)
                {
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xd160_err_info_message_usb_problem"], TranslationSource.Instance["xf000_function_test"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    throw new Exception("USB Stick need reconnect.");
                }
            }
        }
    }

    /// <summary>
    /// Fills a new BLEStick through three commands run in sequence and assigns it to the store only
    /// after all three have run. When a send fails, that command returns before its callback runs,
    /// so the matching field keeps its default value.
    /// </summary>
    class DongleReadAllCommand : ProtocolCommandBase
    {
        private BLEStickStore bleStickStore;

        public DongleReadAllCommand(BLEStickStore bleStickStore)
        {
            this.bleStickStore = bleStickStore;
        }

        public override void Execute()
        {
            BLEStick stick = new BLEStick();

            new DongleInitStateCommand((state) =>
            {
                // Only a state byte of exactly 0x04 sets init_ok; every other value leaves it
                // false.
                stick.init_ok = (state == 0x04);
            }).Execute();

            new DongleVersionCommand((version) =>
            {
                stick.stm_version = version;
            }, Protocol.SYVALIX_DONGLE_CMD.VERSIONINFO).Execute();

            new DongleVersionCommand((version) =>
            {
                stick.ble_version = version;
            }, Protocol.SYVALIX_DONGLE_CMD.BLE_VERSIONINFO).Execute();

            bleStickStore.CurrentBLEStick = stick;
        }
    }

    /// <summary>
    /// Sent on PROTOCOL_BLE; a reply is accepted when its first two bytes equal scanningConfigRule.
    /// </summary>
    public class ScanningConfigCommand : ProtocolCommandBase
    {
        private static readonly byte[] scanningConfigByteArray = new byte[] { 0x20, 0x05, 0x00, 0x00, 0x00, 0x00, 0x03 };
        private static readonly byte[] scanningConfigRule = new byte[] { 0x20, 0x01 };

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("BLECommands ScanningConfig");
            protocol.SetPulseRule((byte[] received) =>
            {
                byte[] firstElementsToCheck = new byte[scanningConfigRule.Length];
                // The first Length bytes of the reply are copied and compared; a reply shorter
                // than the rule makes Array.Copy throw.
                Array.Copy(received, 0, firstElementsToCheck, 0, scanningConfigRule.Length);
                if (firstElementsToCheck.SequenceEqual(scanningConfigRule))
                {
                    return true;
                }
                return false;
            });
            // The length goes out as a byte, here 7 for the seven-byte array.
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_BLE, scanningConfigByteArray, (Byte)scanningConfigByteArray.Length))
            {
                // Clears the rule set above so it does not stay installed on the shared protocol
                // instance for the next command.
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
                return;
            }
            // Any result of the wait is ignored, so Execute ends the same way whether or not a
            // matching reply came.
            protocol.WaitForReceive(1000);
        }
    }

    public class ScanningDisableCommand : ProtocolCommandBase
    {
        private static readonly byte[] scanningDisableByteArray = new byte[] { 0x1F, 0x00 };
        /// <summary>
        /// A reply must begin with all three bytes 0x1F, 0x01, 0x00, one byte longer than the
        /// command that is sent.
        /// </summary>
        private static readonly byte[] scanningDisableRule = new byte[] { 0x1F, 0x01, 0x00 };

        public override void Execute()
        {
            // The flag is cleared before sending, so it reads false even when the send below
            // fails.
            SYVALIXCommandHandler.connection_state.is_scanning = false;

            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("BLECommand ScanningDisable");
            protocol.SetPulseRule((byte[] received) =>
            {
                byte[] firstElementsToCheck = new byte[scanningDisableRule.Length];
                Array.Copy(received, 0, firstElementsToCheck, 0, scanningDisableRule.Length);
                if (firstElementsToCheck.SequenceEqual(scanningDisableRule))
                {
                    return true;
                }
                return false;
            });

            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_BLE, scanningDisableByteArray, (Byte)scanningDisableByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
                return;
            }
            protocol.WaitForReceive(1000);
        }
    }

    public class ScanningEnableCommand : ProtocolCommandBase
    {
        private static readonly byte[] scanningEnableByteArray = new byte[] { 0x1E, 0x00 };
        /// <summary>
        /// The accepted reply starts with 0x28, not the 0x1E command byte, so it is matched on a
        /// different leading byte from the one sent.
        /// </summary>
        private static readonly byte[] scanningEnableRule = new byte[] { 0x28, 0x01, 0x00 };

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            Console.WriteLine("BLECommand ScanningEnable");
            protocol.SetPulseRule((byte[] received) =>
            {
                byte[] firstElementsToCheck = new byte[scanningEnableRule.Length];
                Array.Copy(received, 0, firstElementsToCheck, 0, scanningEnableRule.Length);
                if (firstElementsToCheck.SequenceEqual(scanningEnableRule))
                {
                    return true;
                }
                return false;
            });
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_BLE, scanningEnableByteArray, (Byte)scanningEnableByteArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
                return;
            }
            protocol.WaitForReceive(1000);
        }
    }
}
