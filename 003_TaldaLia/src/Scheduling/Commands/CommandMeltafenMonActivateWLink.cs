/*
 * Tells a beacon through TC_ACTIVATE_WLINK how long to keep Wlink active. A MAC of uint.MaxValue
 * is handled specially: the constructor adds NoResponse, and Send records Success at once instead
 * of waiting on ReceiveMeltafenMonCommand. For any other address, the result comes from the reply.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Write Activate Wlink in flash
    /// </summary>
    class CommandMeltafenMonActivateWLink : CommandMeltafenMon
    {
        private WLinkActivities wLinkActive;

        /// <summary>
        /// Values run from Off = 0 through Active8Min = 8 to ActivePermanent = 9, so each fits in
        /// one ASCII digit.
        /// </summary>
        internal enum WLinkActivities { Off, Active1Min, Active2Min, Active3Min, Active4Min, Active5Min, Active6Min, Active7Min, Active8Min, ActivePermanent }

        public CommandMeltafenMonActivateWLink(uint macAdr, WLinkActivities wLinkActive)
            : base(macAdr)
        {
            this.wLinkActive = wLinkActive;

            // The |= keeps any option bits already set and only adds NoResponse.
            if (macAdr == uint.MaxValue)
                this.Option |= Command.Options.NoResponse;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4 + 1];

            //Set Flashaddress (not used)
            parameter[0] = 0;
            parameter[1] = 0;
            parameter[2] = 0;
            parameter[3] = 0;
            // Adding '0' turns the enum into an ASCII digit: Active3Min (3) becomes '3' (0x33),
            // and ActivePermanent becomes '9'.
            parameter[4] = (byte)((int)this.wLinkActive + '0');

            Result result = SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_ACTIVATE_WLINK, parameter);

            // For uint.MaxValue, commandResult becomes Success whatever SendMeltafenMon returned;
            // that return value still goes back to the caller.
            if (ReceiverMacAdr == uint.MaxValue)
                this.commandResult = Result.Success;

            return result;
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_ACTIVATE_WLINK)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
