/*
 * Sends TC_TRANSMIT_MODE with four zero bytes and completes on a reply of the same command type,
 * or with ErrorResponse on TC_ERROR.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonTransmitMode : CommandMeltafenMon
    {
        public CommandMeltafenMonTransmitMode(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // Four bytes, all zero, since a new array is zero-filled.
            var parameter = new byte [4];
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_TRANSMIT_MODE, parameter);            
        }

        /// <summary>
        /// The reply payload is ignored; a matching command type alone gives success.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_TRANSMIT_MODE)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
