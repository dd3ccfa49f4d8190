/*
 * Runs the tester's self-test by sending a 0x48 request with byte 5 set to 1. A reply is accepted
 * only when it starts with 0x48 and byte 6 is 0. Read runs this on a fresh instance, catches any
 * exception from Execute, and reports whether an accepted reply was stored.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class SelfTestTesterCommand : ProtocolCommandBase
    {
        private static readonly byte[] selfTestTesterByteArray = new byte[6]
        {
            0x48,
            0, 0, 0, 0, 1
        };

        private static readonly byte[] selfTestTesterRule = new byte[1]
        {
            0x48
        };

        /// <summary>
        /// A field rather than a property here; it stays null until the WaitForReceive callback
        /// sets it.
        /// </summary>
        private byte[] Result;

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;

            Console.WriteLine("TesterCommand SelfTestTester");
            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[selfTestTesterRule.Length];
                Array.Copy(received, 0, array, 0, selfTestTesterRule.Length);
                // Every other report is rejected and logs "self test running/failed", including
                // one with the right code but a nonzero byte 6.
                if (array.SequenceEqual(selfTestTesterRule) && received[6] == 0)
                {
                    Console.WriteLine("self test passed");
                    return true;
                }
                Console.WriteLine("self test running/failed");
                return false;
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, selfTestTesterByteArray, selfTestTesterByteArray.Length))
            {
                protocolTester.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
            }
            else
            {
                // The self-test waits up to 5000, where the other tester commands here wait 3000.
                protocolTester.WaitForReceive(5000, delegate (byte[] data)
                {
                    Result = data;
                });
            }
        }

        public bool Read()
        {
            var selfTestTesterCommand = new SelfTestTesterCommand();
            try
            {
                selfTestTesterCommand.Execute();
            }
            catch (Exception e)
            {
                // A failed self-test is never accepted, so its wait times out.
                Console.WriteLine(e.Message);
            }
            // True when byte 6 of the reply is 0. Without a stored reply the self-test failed.
            return (selfTestTesterCommand.Result != null && selfTestTesterCommand.Result[6] == 0);
        }
    }
}
