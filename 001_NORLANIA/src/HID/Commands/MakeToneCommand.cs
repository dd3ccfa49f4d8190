/*
 * Asks the dongle to make a tone by sending a six-byte control request. It accepts any reply and
 * waits up to 3900 without keeping the data.
 */
using System;

namespace NORLANIA.HID.Commands
{
    public class MakeToneCommand : ProtocolCommandBase
    {
        private static readonly byte[] makeToneByteArray = new byte[6]
        {
            0x06,
            0x04,
            0x01,
            0x04,
            0x01,
            0x00
        };

        public MakeToneCommand()
        {
        }

        public MakeToneCommand(byte beepType, byte volumeType)
        {
            // These writes change the shared static request. Later instances built with the
            // parameterless constructor therefore send the last beep and volume values set, not
            // the initial 0x01 and 0x04.
            makeToneByteArray[2] = beepType;
            makeToneByteArray[3] = volumeType;
        }

        public override void Execute()
        {
            IProtocol protocolDongle = ProtocolDongle.Instance;
            protocolDongle.SetPulseRule(delegate (byte[] received)
            {
                return (true);
            });
            if (!protocolDongle.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, makeToneByteArray, (byte)makeToneByteArray.Length))
            {
                protocolDongle.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
            }
            else
            {
                protocolDongle.WaitForReceive(3900, null);
            }
        }
    }
}
