using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// One firmware data message: the flash address followed by the code bytes, as the update
    /// task builds it. The tasks send it without waiting (SendCommand).
    /// </summary>
    class CommandUD : CommandMeltafenMon
    {
        private byte[] data;

        public CommandUD(uint macAdr, byte[] data) : base(macAdr)
        {
            this.data = data;
        }

        protected override Result Send()
        {
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_DATA, data);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_DATA)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
