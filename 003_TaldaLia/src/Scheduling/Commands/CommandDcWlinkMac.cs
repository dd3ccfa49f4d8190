/*
 * Sets the dongle's Wlink MAC setting with DC_WLINK_MAC. The value travels as a single byte, and
 * an echo of the same command code counts as success.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication;
using TaldaLia.Communication.CIP;
using TaldaLia.Communication.Interface;
using TaldaLia.Device;
using TaldaLia.DevProxy.Dongle;
using TaldaLia.Protocol.CIP;
using TaldaLia.Protocol;
using DongleCommandProtocol = TaldaLia.Protocol.DongleCommandProtocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandDCWlinkMac : CommandDC
    {
        private DongleConfig.WlinkMacs mac;

        public CommandDCWlinkMac(DongleConfig.WlinkMacs mac)
        {
            this.mac = mac;
        }

        protected override Result Send()
        {
             byte[] parameter = new byte[1];
             // Only the low byte of the enum value is sent, so a value above 255 would lose its
             // upper bits; for example, 258 would go out as 2.
             parameter[0]=(byte)this.mac;
             return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_WLINK_MAC, parameter, (byte)parameter.Length);
        }

        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Replies other than DC_ERROR or the DC_WLINK_MAC echo return false and leave
            // commandResult unchanged.
            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_WLINK_MAC)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
