using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Ends the firmware transfer; the device then starts the new firmware.
    /// </summary>
    class CommandUE : CommandMeltafenMon
    {
        public CommandUE(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request carries no parameter.
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_END, new byte[0]);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Any TC_BOOT_END reply completes this command.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_END)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
