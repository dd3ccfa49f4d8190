/*
 * Switches one tester LED, picked by the caller's command byte, on or off. Execute writes that
 * byte into byte 0 of a shared request and of the one-byte rule, and puts an ASCII digit for the
 * state into byte 5. It then sends and stores the first reply starting with the same code in
 * Result.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class SetTesterLEDCommand : ProtocolCommandBase
    {
        private byte _ledOn;

        private byte _ledTesterCommand;

        /// <summary>
        /// Static, so all instances share these buffers. Bytes 1 to 4 of the request are never
        /// written and stay 0.
        /// </summary>
        private static readonly byte[] setTesterLEDByteArray = new byte[6];

        private static readonly byte[] setTesterLEDRule = new byte[1];

        public byte[] Result
        {
            get;
            set;
        }

        public SetTesterLEDCommand(byte ledTesterCommand, bool ledOn)
        {
            if (ledOn)
            {
                _ledOn = 1;
            }
            else
            {
                _ledOn = 0;
            }
            _ledTesterCommand = ledTesterCommand;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;
            Console.WriteLine("TesterCommand SetTesterLED");
            setTesterLEDByteArray[0] = _ledTesterCommand;
            // 48 + 1 gives 49, the ASCII code of '1', for on; 48 gives '0' for off.
            setTesterLEDByteArray[5] = (byte)(48 + _ledOn);
            setTesterLEDRule[0] = _ledTesterCommand;

            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[setTesterLEDRule.Length];
                Array.Copy(received, 0, array, 0, setTesterLEDRule.Length);
                return (array.SequenceEqual(setTesterLEDRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, setTesterLEDByteArray, setTesterLEDByteArray.Length))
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
