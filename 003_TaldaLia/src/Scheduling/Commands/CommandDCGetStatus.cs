using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Reads the radio settings of the dongle. The reply layout is not given by the code; it
    /// holds one byte per setting in the order of their DC commands: mode, power, MAC, channel.
    /// </summary>
    class CommandDCGetStatus : CommandDC
    {
        public DongleConfig.Modes Mode { get; private set; }
        public DongleConfig.WlinkPowers WlinkPower { get; private set; }
        public DongleConfig.WlinkMacs WlinkMac { get; private set; }
        public DongleConfig.WlinkChannels WlinkChannel { get; private set; }

        protected override Result Send()
        {
            return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_GET_STATUS, null, 0);
        }

        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_GET_STATUS || parameterLength < 4)
            {
                return false;
            }

            Mode = (DongleConfig.Modes)parameter[0];
            WlinkPower = (DongleConfig.WlinkPowers)parameter[1];
            WlinkMac = (DongleConfig.WlinkMacs)parameter[2];
            WlinkChannel = (DongleConfig.WlinkChannels)parameter[3];
            this.commandResult = Result.Success;
            return true;
        }
    }
}
