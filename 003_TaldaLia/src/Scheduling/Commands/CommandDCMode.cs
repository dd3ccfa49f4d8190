using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Sets the operating mode of the dongle.
    /// </summary>
    class CommandDCMode : CommandDC
    {
        private DongleConfig.Modes value;

        public CommandDCMode(DongleConfig.Modes value)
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
            return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_MODE, parameter, (byte)parameter.Length);
        }

        /// <summary>
        /// The dongle acknowledges by echoing DC_MODE.
        /// </summary>
        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_MODE)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
