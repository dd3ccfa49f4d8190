/*
 * Sends a fixed six-byte request with code 230 (0xE6) and zeros in every other byte, taking no
 * caller-supplied value. It then stores the reply that starts with 230 in Result.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class SetDeviceTypeCommand : ProtocolCommandBase
    {
        private static readonly byte[] setDeviceTypeByteArray = new byte[6]
        {
            230,
            0, 0, 0, 0,
            0
        };

        private static readonly byte[] setDeviceTypeRule = new byte[1]
        {
            230
        };

        public byte[] Result
        {
            get;
            set;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;
            Console.WriteLine("TesterCommand SetDeviceType");

            // The rule compares only the first byte, so any reply with code 230 is accepted
            // whatever its other bytes hold.
            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[setDeviceTypeRule.Length];
                Array.Copy(received, 0, array, 0, setDeviceTypeRule.Length);
                return (array.SequenceEqual(setDeviceTypeRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, setDeviceTypeByteArray, setDeviceTypeByteArray.Length))
            {
                // On a failed send the rule is removed, no wait happens, and Result stays null.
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
