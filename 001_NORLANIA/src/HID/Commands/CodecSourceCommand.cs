/*
 * Selects the tester's codec source. The byte given to the constructor goes into byte 5 of a
 * shared 0xE3 request, and a rule matching replies that start with 0xE3 is registered. The request
 * is then sent, and a reply handed to the WaitForReceive callback within 3000 lands in Result.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class CodecSourceCommand : ProtocolCommandBase
    {
        private byte _codecSource;

        private static readonly byte[] codecSourceByteArray = new byte[6]
        {
            0xe3,
            0, 0, 0, 0,
            0
        };

        private static readonly byte[] codecSourceRule = new byte[1]
        {
            0xe3
        };

        public byte[] Result
        {
            get;
            set;
        }

        public CodecSourceCommand(byte codecSource)
        {
            _codecSource = codecSource;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;
            Console.WriteLine("TesterCommand CodecSource");
            // The buffer is static, so byte 5 holds whatever the most recently executed instance
            // wrote. TransmitFrequencyCommand passes 0.
            codecSourceByteArray[5] = _codecSource;

            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[codecSourceRule.Length];
                Array.Copy(received, 0, array, 0, codecSourceRule.Length);
                return (array.SequenceEqual(codecSourceRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, codecSourceByteArray, codecSourceByteArray.Length))
            {
                // On a failed send the rule is removed and Result stays null.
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
