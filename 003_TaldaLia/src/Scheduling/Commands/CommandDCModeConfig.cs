using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Configures which mode indications the dongle sends.
    /// </summary>
    class CommandDCModeConfig : CommandDC
    {
        private DongleCommandProtocol.DcModeConfigParameters value;

        public CommandDCModeConfig(DongleCommandProtocol.DcModeConfigParameters value)
        {
            this.value = value;
        }

        /// <summary>
        /// The value goes out as a single byte.
        /// </summary>
        protected override Result Send()
        {
            byte[] parameter = new byte[1];
            parameter[0] = (byte)this.value;
            return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_MELTAFEN_MODE_CONFIG, parameter, (byte)parameter.Length);
        }

        /// <summary>
        /// The dongle acknowledges by echoing DC_MELTAFEN_MODE_CONFIG.
        /// </summary>
        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_MELTAFEN_MODE_CONFIG)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
