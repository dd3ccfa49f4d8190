/*
 * Sends the maintenance-access payload to the dongle on the dongle-key channel with a length of
 * 16. It sets no reply rule and does not wait for an answer.
 */
using System;

namespace NORLANIA.HID.Commands
{
    internal class AccessWithMaintenanceRightsCommand : ProtocolCommandBase
    {
        public AccessWithMaintenanceRightsCommand()
        {
        }

        public override void Execute()
        {
            IProtocol protocolDongle = ProtocolDongle.Instance;

            Console.WriteLine("BLECommands AccessWithMaintenanceRightsCommand");

            protocolDongle.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_KEY, Protocol.ACCESS_MAINTENACE, 16);
        }
    }
}
