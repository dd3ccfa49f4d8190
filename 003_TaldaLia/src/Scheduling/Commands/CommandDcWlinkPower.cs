/*
 * Sets the dongle's Wlink power setting with DC_WLINK_POWER, using a one-byte parameter. An echo
 * of the same command means success and DC_ERROR means ErrorResponse.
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
    class CommandDCWlinkPower : CommandDC
    {
        private DongleConfig.WlinkPowers power;

        public CommandDCWlinkPower(DongleConfig.WlinkPowers power)
        {
            this.power = power;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[1];
            // The enum is cast to a byte, so only values 0 to 255 go out unchanged.
            parameter[0] = (byte)this.power;
            return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_WLINK_POWER, parameter, (byte)parameter.Length);
        }

        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Replies for other dongle commands are not taken by this command: false is returned
            // and commandResult stays as before.
            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_WLINK_POWER)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
