/*
 * Checks whether firmware is present on the tester by sending a single 0xC8 byte. A reply is
 * accepted only when it starts with 0xC8 and neither byte 8 nor byte 9 is 0xFF. An accepted reply
 * is stored in Result.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class ReadDeviceInfoTesterCommand : ProtocolCommandBase
    {
        private static readonly byte[] readDeviceInfoTesterByteArray = new byte[]
        {
            0xc8
        };

        private static readonly byte[] readDeviceInfoTesterRule = new byte[]
        {
            0xc8
        };

        public byte[] Result
        {
            get;
            set;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;

            Console.WriteLine("TesterCommand DeviceInfoTester");

            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[readDeviceInfoTesterRule.Length];
                Array.Copy(received, 0, array, 0, readDeviceInfoTesterRule.Length);
                if (array.SequenceEqual(readDeviceInfoTesterRule))
                {
                    // A reply with the right code but 0xFF in byte 8 or 9 logs "No FW found" and
                    // is rejected, just like a reply with another code. A matching report shorter
                    // than ten bytes makes this indexing throw.
                    if (received[8] != byte.MaxValue && received[9] != byte.MaxValue)
                    {
                        Console.WriteLine("Tester FW found");
                        return true;
                    }
                    Console.WriteLine("No FW found");
                }
                return false;
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, readDeviceInfoTesterByteArray, readDeviceInfoTesterByteArray.Length))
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
