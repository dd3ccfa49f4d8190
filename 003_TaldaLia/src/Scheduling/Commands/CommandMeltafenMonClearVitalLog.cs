/*
 * Clears a beacon's vital log by sending TC_RESET_FLASH_DATA with selector 1 in byte 4. A TC_ERROR
 * reply becomes ErrorResponse and the echo becomes Success.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonClearVitalLog : CommandMeltafenMon
    {
        public const byte VitalLogFlashData = 1;

        public CommandMeltafenMonClearVitalLog(uint macAdr)
            : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request holds four zero address bytes, then the selector at index 4.
            byte[] parameter = new byte[4 + 1];

            //Set Flashaddress (not used)
            parameter[0] = 0;
            parameter[1] = 0;
            parameter[2] = 0;
            parameter[3] = 0;
            parameter[4] = VitalLogFlashData;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Only the TC_RESET_FLASH_DATA echo marks success; unrelated replies return false.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
