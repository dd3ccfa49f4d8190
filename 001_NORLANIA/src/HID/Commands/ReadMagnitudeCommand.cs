/*
 * Reads a pair of magnitude values from the tester. Execute sends a five-byte 0x26 request and
 * stores the reply whose first byte is 0x26 in Result. Read runs a fresh instance and decodes two
 * 16-bit values from that reply.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class ReadMagnitudeCommand : ProtocolCommandBase
    {
        private static readonly byte[] readMagnitudeByteArray = new byte[5]
        {
            0x26,
            0, 0, 0, 0
        };

        private static readonly byte[] readMagnitudeRule = new byte[1]
        {
            0x26
        };

        public byte[] Result
        {
            get;
            set;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;

            Console.WriteLine("TesterCommand ReadMagnitude");

            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[readMagnitudeRule.Length];
                Array.Copy(received, 0, array, 0, readMagnitudeRule.Length);
                return (array.SequenceEqual(readMagnitudeRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, readMagnitudeByteArray, readMagnitudeByteArray.Length))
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

        public ushort Read()
        {
            var tmp = new byte[2];
            ReadMagnitudeCommand readMagnitudeCommand = new ReadMagnitudeCommand();
            readMagnitudeCommand.Execute();
            // Bytes 5 and 6 hold the value logged as the magnitude, and bytes 7 and 8 hold the one
            // logged as the maximum. tmp is reused for both, and each is read in host byte order.
            Array.Copy(readMagnitudeCommand.Result, 5, tmp, 0, 2);
            ushort result = BitConverter.ToUInt16(tmp, 0);
            Array.Copy(readMagnitudeCommand.Result, 7, tmp, 0, 2);
            ushort result2 = BitConverter.ToUInt16(tmp, 0);
            Console.WriteLine("Magnitude is: " + result + " Max magnitude is: " + result2);
            // Only the second value is returned; the first is just logged. For example, with bytes
            // 5 to 8 equal to 0x10 0x00 0x20 0x00 on a little-endian host, 16 is logged and 32 is
            // returned.
            return result2;
        }
    }
}
