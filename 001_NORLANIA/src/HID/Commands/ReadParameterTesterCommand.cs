/*
 * Reads a flash parameter from the tester by its four-byte identifier. Execute copies the
 * identifier into bytes 1 to 4 of both the shared request and the shared reply rule. As a result,
 * only a reply echoing 0x2E plus that identifier is accepted and stored in Result. Read and
 * ReadString each run a fresh instance with the same identifier and decode bytes from offset 5 of
 * its reply, either as a 16-bit number or as ten ASCII characters.
 */
using System;
using System.Linq;
using System.Text;

namespace NORLANIA.HID.Commands
{
    public class ReadParameterTesterCommand : ProtocolCommandBase
    {
        private static readonly byte[] readParameterByteArray = new byte[5]
        {
            0x2e,
            0, 0, 0, 0
        };

        private static readonly byte[] readParameterRule = new byte[5]
        {
            0x2e,
            0, 0, 0, 0
        };

        private readonly byte[] _read_write_parameter;

        public byte[] Result
        {
            get;
            set;
        }

        public ReadParameterTesterCommand(byte[] read_write_parameter)
        {
            _read_write_parameter = read_write_parameter;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;

            Console.WriteLine("TesterCommand ReadParameter");
            // The identifier must hold at least four bytes, or Array.Copy throws. Both static
            // arrays keep the last identifier used by any instance.
            Array.Copy(_read_write_parameter, 0, readParameterByteArray, 1, 4);
            Array.Copy(_read_write_parameter, 0, readParameterRule, 1, 4);
            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[readParameterRule.Length];
                Array.Copy(received, 0, array, 0, readParameterRule.Length);
                return (array.SequenceEqual(readParameterRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, readParameterByteArray, readParameterByteArray.Length))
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
            ushort result = 0;
            ReadParameterTesterCommand readParameterTesterCommand = new ReadParameterTesterCommand(_read_write_parameter);
            readParameterTesterCommand.Execute();
            Array.Copy(readParameterTesterCommand.Result, 5, tmp, 0, 2);
            // Reversing first makes BitConverter read the two bytes as big-endian on a
            // little-endian host. For example, reply bytes 0x01 0x2C become 0x2C 0x01 and give
            // 300.
            Array.Reverse(tmp);
            result = BitConverter.ToUInt16(tmp, 0);
            Console.WriteLine("Read parameter is: " + BitConverter.ToString(readParameterTesterCommand._read_write_parameter) + " Value is: " + result);
            return result;
        }

        public string ReadString()
        {
            var tmp = new byte[10];
            string result = "";
            ReadParameterTesterCommand readParameterTesterCommand = new ReadParameterTesterCommand(_read_write_parameter);
            readParameterTesterCommand.Execute();
            Array.Copy(readParameterTesterCommand.Result, 5, tmp, 0, 10);
            // ASCII decoding keeps all ten bytes, so padding zeros end up as '\0' characters
            // inside the returned string.
            result = Encoding.ASCII.GetString(tmp);
            Console.WriteLine("Read parameter is: " + result);
            return result;
        }
    }
}
