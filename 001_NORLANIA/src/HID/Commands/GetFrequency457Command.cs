/*
 * Queries a frequency from the tester. Execute sends a five-byte 0xE2 request and stores the reply
 * whose first byte is 0xE2 in Result. Read runs a fresh instance and decodes four bytes of its
 * reply as an unsigned integer.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class GetFrequency457Command : ProtocolCommandBase
    {
        private static readonly byte[] getFrequency457ByteArray = new byte[]
        {
            0xe2,
            0, 0, 0, 0
        };

        private static readonly byte[] getFrequency457Rule = new byte[]
        {
            0xe2
        };

        public byte[] Result
        {
            get;
            set;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;
            Console.WriteLine("TesterCommand GetFrequency");
            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[getFrequency457Rule.Length];
                Array.Copy(received, 0, array, 0, getFrequency457Rule.Length);
                return (array.SequenceEqual(getFrequency457Rule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, getFrequency457ByteArray, getFrequency457ByteArray.Length))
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

        public uint Read()
        {
            // Read works on a new instance, so it needs no prior Execute and leaves this
            // instance's Result untouched.
            byte[] array = new byte[4];
            GetFrequency457Command getFrequency457Command = new GetFrequency457Command();
            getFrequency457Command.Execute();
            // Bytes 5 to 8 of the reply are converted in host byte order; on a little-endian host,
            // 0x10 0x27 0x00 0x00 gives 10000. If no reply was stored, Result is null and
            // Array.Copy throws.
            Array.Copy(getFrequency457Command.Result, 5, array, 0, 4);
            uint frequency = BitConverter.ToUInt32(array, 0);
            Console.WriteLine("Frequency: " + frequency);
            return frequency;
        }
    }
}
