/*
 * Sends a receive-antenna command to the tester, with the command code and gain both chosen by the
 * caller. Execute writes the code into byte 0 and the gain into byte 5 of a shared six-byte
 * buffer. It sets the one-byte rule to the same code, so only replies starting with it are
 * accepted. It then sends and stores the reply in Result.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class SetAndConfigureReceiveAntennaCommand : ProtocolCommandBase
    {
        private byte _rxGain;

        private byte _receiveAntennaCommand;

        /// <summary>
        /// Both arrays are static and start as zeros. Each Execute overwrites bytes 0 and 5 here
        /// and byte 0 of the rule, while bytes 1 to 4 stay 0.
        /// </summary>
        private static readonly byte[] receiveAntennaValueByteArray = new byte[6];

        private static readonly byte[] receiveAntennaValueRule = new byte[1];

        public byte[] Result
        {
            get;
            set;
        }

        public SetAndConfigureReceiveAntennaCommand(byte receiveAntennaCommand, byte rxGain)
        {
            _rxGain = rxGain;
            _receiveAntennaCommand = receiveAntennaCommand;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;

            Console.WriteLine("TesterCommand ReceiveAntenna");

            receiveAntennaValueByteArray[0] = _receiveAntennaCommand;
            receiveAntennaValueByteArray[5] = _rxGain;
            receiveAntennaValueRule[0] = _receiveAntennaCommand;
            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[receiveAntennaValueRule.Length];
                Array.Copy(received, 0, array, 0, receiveAntennaValueRule.Length);
                return (array.SequenceEqual(receiveAntennaValueRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, receiveAntennaValueByteArray, receiveAntennaValueByteArray.Length))
            {
                protocolTester.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
            }
            else
            {
                protocolTester.WaitForReceive(3000, delegate (byte[] data)
                {
                    Result = data;
                });
            }
        }
    }
}
