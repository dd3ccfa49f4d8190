/*
 * Reads an ADC value from the tester for a chosen source. Execute puts the source byte into byte 5
 * of a shared 0x12 request, registers a rule for replies starting with 0x12, sends, and stores the
 * reply in Result. Read repeats this on a fresh instance and decodes the value.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class ReadAdcValueCommand : ProtocolCommandBase
    {
        private byte _adcSource;

        private static readonly byte[] readAdcValueByteArray = new byte[6]
        {
            0x12,
            0, 0, 0, 0,
            0
        };

        private static readonly byte[] readAdcValueRule = new byte[1]
        {
            0x12
        };

        public byte[] Result
        {
            get;
            set;
        }

        public ReadAdcValueCommand(byte adcSource)
        {
            _adcSource = adcSource;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;

            Console.WriteLine("TesterCommand ReadAdcValue");
            readAdcValueByteArray[5] = _adcSource;

            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[readAdcValueRule.Length];
                Array.Copy(received, 0, array, 0, readAdcValueRule.Length);
                return (array.SequenceEqual(readAdcValueRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, readAdcValueByteArray, readAdcValueByteArray.Length))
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
            // A new instance with the same source runs the exchange, so Read works without a prior
            // Execute on this one.
            var readAdcValueCommand = new ReadAdcValueCommand(_adcSource);
            readAdcValueCommand.Execute();
            var tmp = new byte[2];
            // Bytes 5 and 6 of the reply form the value in host byte order; on a little-endian
            // host, 0xE8 0x03 gives 1000. A null Result, left when no reply was stored, makes
            // Array.Copy throw.
            Array.Copy(readAdcValueCommand.Result, 5, tmp, 0, 2);
            var result = BitConverter.ToUInt16(tmp, 0);
            Console.WriteLine("AdcSource: " + readAdcValueCommand._adcSource + " - Value: " + result);
            return result;
        }
    }
}
