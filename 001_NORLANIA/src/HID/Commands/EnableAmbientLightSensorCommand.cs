/*
 * Turns the tester's ambient light sensor setting on or off with a 0x23 request whose byte 5
 * carries the state, then stores the matching reply in Result. The constructor maps the flag to 0
 * or 1, and Execute turns that into an ASCII digit. Execute then registers a rule for replies
 * starting with 0x23, sends, and waits up to 3000.
 */
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class EnableAmbientLightSensorCommand : ProtocolCommandBase
    {
        private byte _ambientLightSensorStateParameter;

        private static readonly byte[] setAmbientLightSensorByteArray = new byte[6]
        {
            0x23,
            0, 0, 0, 0, 0
        };

        private static readonly byte[] setAmbientLightSensorRule = new byte[1]
        {
            0x23
        };

        public byte[] Result
        {
            get;
            set;
        }

        public EnableAmbientLightSensorCommand(bool isAmbientLightSensorEnabled)
        {
            if (isAmbientLightSensorEnabled)
            {
                _ambientLightSensorStateParameter = 1;
            }
            else
            {
                _ambientLightSensorStateParameter = 0;
            }
        }

        public override void Execute()
        {
            var protocolTester = ProtocolTester.Instance;
            Console.WriteLine("TesterCommand SetAmbientLight");
            // 48 plus the state gives 48 for false and 49 for true. These are the ASCII codes of
            // '0' and '1', so the request carries a character rather than a raw 0 or 1.
            setAmbientLightSensorByteArray[5] = (byte)(48 + _ambientLightSensorStateParameter);
            protocolTester.SetPulseRule(delegate (byte[] received)
            {
                byte[] array = new byte[setAmbientLightSensorRule.Length];
                Array.Copy(received, 0, array, 0, setAmbientLightSensorRule.Length);
                if (array.SequenceEqual(setAmbientLightSensorRule))
                {
                    // Logs the requested state, not a value taken from the reply.
                    Console.WriteLine("State: " + _ambientLightSensorStateParameter);
                    return true;
                }
                return false;
            });

            if (!protocolTester.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, setAmbientLightSensorByteArray, setAmbientLightSensorByteArray.Length))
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
