/*
 * Sends two-byte commands to the dongle over PROTOCOL_DONGLE and hands the parsed replies to
 * callbacks. Each command sets a pulse rule that accepts a reply only when byte 0 echoes the
 * command byte and byte 1 has a fixed value, sends, clears the rule if the send fails, and then
 * waits. The init-state command reports reply byte 2 as an int; the version command builds a
 * BarryVersion from protocol.LastResult; the reset command waits with no callback.
 */
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using System;

namespace NORLANIA.Commands
{
    class DongleInitStateCommand : ProtocolCommandBase
    {
        private static readonly byte[] commandArray = new byte[] { 0x03, 0x00 };

        /// <summary>
        /// May be null; it is invoked with ?. so the command still runs and simply reports nothing.
        /// </summary>
        private Action<int> result_callback = null;

        public DongleInitStateCommand(Action<int> result_callback)
        {
            this.result_callback = result_callback;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;

            protocol.SetPulseRule((byte[] received) =>
            {
                return (received[0] == commandArray[0] && received[1] == 0x01);
            });
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE, commandArray, (Byte)commandArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
                return;
            }
            protocol.WaitForReceive((byte[] data) =>
            {
                // For a reply {0x03, 0x01, 0x04} the state is 4, which DongleReadAllCommand counts
                // as init_ok.
                int state = data[2];
                result_callback?.Invoke(state);
            });
        }
    }

    class DongleVersionCommand : ProtocolCommandBase
    {
        /// <summary>
        /// This array is per instance and not static because the constructor overwrites byte 0; a
        /// shared array would let one instance change another's command byte.
        /// </summary>
        private byte[] commandArray = new byte[] { 0x04, 0x00 };

        Action<BarryVersion> result_callback = null;

        public DongleVersionCommand(Action<BarryVersion> result_callback, Protocol.SYVALIX_DONGLE_CMD command)
        {
            this.result_callback = result_callback;
            // The enum value becomes the command byte, for example VERSIONINFO or BLE_VERSIONINFO,
            // and the pulse rule then checks that the reply echoes the same byte.
            commandArray[0] = (byte)command;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;

            protocol.SetPulseRule((byte[] received) =>
            {
                // 0x0C is 12, the same count that process_result passes to SubArray.
                return received[0] == commandArray[0] && received[1] == 0x0C;
            });

            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE, commandArray, (Byte)commandArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
                return;
            }
            // The callback ignores its data argument and reads the reply from protocol.LastResult
            // instead.
            protocol.WaitForReceive((byte[] b) =>
            {
                process_result(protocol);
            });
        }

        private void process_result(IProtocol protocol)
        {
            // This depends on LastResult still holding the reply that matched the rule when the
            // callback runs.
            BarryVersion version = new BarryVersion(Extensions.SubArray(protocol.LastResult, 2, 12));
            result_callback?.Invoke(version);
        }
    }

    class DongleResetCommand : ProtocolCommandBase
    {
        /// <summary>
        /// The command byte comes from the BLE_RESET enum value, and the pulse rule below checks
        /// that the reply echoes it.
        /// </summary>
        private static readonly byte[] commandArray = new byte[] { (byte)Protocol.SYVALIX_DONGLE_CMD.BLE_RESET, 0x00 };

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;

            // A reply only counts when byte 0 echoes the command byte and byte 1 is 0x01.
            protocol.SetPulseRule((byte[] received) =>
            {
                return (received[0] == commandArray[0] && received[1] == 0x01);
            });
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE, commandArray, (Byte)commandArray.Length))
            {
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
                return;
            }
            // Waits with no callback, so the reply's content is not read.
            protocol.WaitForReceive();
        }
    }
}
