/*
 * Switches the tester's codec on or off. Execute writes 0 or 1 into byte 5 of a shared request and
 * registers a reply rule on the tester. It then sends the request and, if sending succeeded, waits
 * up to 3000 for a reply, which the callback stores in Result.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class CodecOnCommand : ProtocolCommandBase
    {
        private byte _codecOnParameter;

        /// <summary>
        /// Static, so every instance shares this buffer. Byte 0 holds the command code, and each
        /// Execute rewrites byte 5 just before sending.
        /// </summary>
        private static readonly byte[] codecOnByteArray = new byte[6]
        {
            0xe4,
            0, 0, 0, 0, 0
        };

        private static readonly byte[] codecOnRule = new byte[1]
        {
            0xe4
        };

        public byte[] Result
        {
            get;
            set;
        }

        public CodecOnCommand(bool codecOn)
        {
            if (codecOn)
            {
                _codecOnParameter = 1;
            }
            else
            {
                _codecOnParameter = 0;
            }
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;
            Console.WriteLine("TesterCommand CodecOn");
            codecOnByteArray[5] = _codecOnParameter;

            // The rule accepts a report only when its first byte equals 0xE4, the same code as the
            // request.
            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[codecOnRule.Length];
                Array.Copy(received, 0, array, 0, codecOnRule.Length);
                return (array.SequenceEqual(codecOnRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, codecOnByteArray, codecOnByteArray.Length))
            {
                // The rule is cleared here so it does not stay registered when nothing was sent.
                // Result keeps its null default.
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
