/*
 * Reads version data from the tester by sending a single 0x3E byte. The reply starting with 0x3E
 * is stored in the private Result, and version and hwindex derive their values from it.
 */
using NORLANIA.Models;
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class ReadVersionInfoTesterCommand : ProtocolCommandBase
    {
        private static readonly byte[] readVersionInfoTesterByteArray = new byte[]
        {
            0x3e
        };

        private static readonly byte[] readVersionInfoTesterRule = new byte[]
        {
            0x3e
        };

        /// <summary>
        /// Builds an eight-byte array from reply bytes 5 to 8 followed by bytes 17 to 20 and passes
        /// it to BarryVersion. Execute must have run on this same instance first, since a null
        /// Result makes Array.Copy throw.
        /// </summary>
        public BarryVersion version
        {
            get
            {
                byte[] result = Result;
                byte[] array = new byte[8];
                Array.Copy(result, 5, array, 0, 4);
                Array.Copy(result, 17, array, 4, 4);
                return new BarryVersion(array);
            }
        }

        public int hwindex
        {
            get
            {
                // Byte 1 of the reply, widened to int, so it ranges from 0 to 255.
                return Result[1];
            }
        }

        private byte[] Result
        {
            get;
            set;
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;

            Console.WriteLine("TesterCommand VersionInfoTester");

            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[readVersionInfoTesterRule.Length];
                Array.Copy(received, 0, array, 0, readVersionInfoTesterRule.Length);
                return (array.SequenceEqual(readVersionInfoTesterRule));
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, readVersionInfoTesterByteArray, readVersionInfoTesterByteArray.Length))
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

        public byte[] Read()
        {
            // Read returns the raw reply of a separate instance. It does not fill this instance's
            // Result or change what version and hwindex return.
            var readVersionInfoTesterCommand = new ReadVersionInfoTesterCommand();
            readVersionInfoTesterCommand.Execute();
            return readVersionInfoTesterCommand.Result;
        }
    }
}
