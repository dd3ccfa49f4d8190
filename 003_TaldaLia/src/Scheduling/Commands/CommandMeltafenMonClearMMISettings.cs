/*
 * Asks a beacon through TC_RESET_FLASH_DATA to reset the flash data chosen by selector 16, which
 * is sent in the fifth byte. The reply only confirms or rejects the reset.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonClearMMISettings : CommandMeltafenMon
    {
        public const byte MMIFlashData = 16;

        public CommandMeltafenMonClearMMISettings(uint macAdr)
            : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request is four address bytes, sent as zero, followed by one selector byte.
            byte[] parameter = new byte[4 + 1];

            //Set Flashaddress (not used)
            parameter[0] = 0;
            parameter[1] = 0;
            parameter[2] = 0;
            parameter[3] = 0;
            parameter[4] = MMIFlashData;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // An echo of TC_RESET_FLASH_DATA counts as success; other replies return false and
            // leave commandResult unchanged.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_RESET_FLASH_DATA)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
