/*
 * Uses TC_RESET_FLASH_DATA with selector 2 in byte 4 to clear a beacon's service log. Success or
 * ErrorResponse depends on which command code comes back.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonClearServiceLog : CommandMeltafenMon
    {
        public const byte ServiceLogFlashData = 2;

        public CommandMeltafenMonClearServiceLog(uint macAdr)
            : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The layout is four zeroed address bytes followed by the one-byte selector, five
            // bytes in all.
            byte[] parameter = new byte[4 + 1];

            //Set Flashaddress (not used)
            parameter[0] = 0;
            parameter[1] = 0;
            parameter[2] = 0;
            parameter[3] = 0;
            parameter[4] = ServiceLogFlashData;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // A TC_RESET_FLASH_DATA echo sets Success. Any reply that is neither this nor TC_ERROR
            // returns false.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
