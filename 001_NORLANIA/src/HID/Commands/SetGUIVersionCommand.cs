/*
 * Sends a GUI version to the dongle as single bytes, minor before major. It then waits up to three
 * seconds for a reply whose first three bytes are the command byte, 1 and 0.
 */
using NORLANIA.Util;
using System;
using static NORLANIA.HID.Protocol;

namespace NORLANIA.HID.Commands
{
    public class SetGuiVersionCommand : ProtocolCommandBase
    {
        byte[] commandArray = new byte[] { 37, 2, 0, 0 };
        
        public SetGuiVersionCommand(int gui_major, int gui_minor)
        {
            // The casts keep only the low 8 bits, so a minor of 260 is sent as 4.
            commandArray[2] = (byte)gui_minor;
            commandArray[3] = (byte)gui_major;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;

            protocol.SetPulseRule(received =>  received[0] == commandArray[0] && received[1] == 1 && received[2] == 0);

            if (!protocol.Send(USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, commandArray, (byte)commandArray.Length))
            {
                //unlock handle and thereby the pulse rule
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
            }
            else 
            {
                protocol.WaitForReceive(3000);
            }
        }
    }
}
