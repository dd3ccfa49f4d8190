/*
 * Sends TC_RESET_FLASH_DATA to a beacon with selector 16 in the fifth byte, asking for its
 * settings to be cleared. The reply decides between Success and ErrorResponse.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonClearSettings : CommandMeltafenMon
    {
        public const byte AllFlashData = 16;

        public CommandMeltafenMonClearSettings(uint macAdr)
            : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // Four address bytes, all zero, come before the selector byte at index 4.
            byte[] parameter = new byte[4 + 1];

            //Set Flashaddress (not used)
            parameter[0] = 0;
            parameter[1] = 0;
            parameter[2] = 0;
            parameter[3] = 0;
            parameter[4] = AllFlashData;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Any reply other than TC_ERROR or the TC_RESET_FLASH_DATA echo returns false without
            // touching commandResult.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
