/*
 * Sends a four-byte control command and judges the reply by the 32-bit value in its first four
 * bytes. A TC_ERROR reply, or a control reply whose value is not 13, ends the command with
 * ErrorResponse. Unlike the parameter writes, every control reply is claimed, whether it succeeds
 * or fails.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSoftreset : CommandMeltafenMon
    {
        public CommandMeltafenMonSoftreset(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {

            var parameter = new byte [4];

            // Bytes 0 and 1 are fixed and identify the control action; bytes 2 and 3 stay zero.
            parameter[0] = 0xA0; // softreset
            parameter[1] = 0xDE; 
            parameter[2] = 0x00; // reserved
            parameter[3] = 0x00; // reserved

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND, parameter);            
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
			if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND)
            {
                return false;
            }

            // The length test comes first so a reply shorter than four bytes is never read past
            // its end; only a little-endian value of 13 (bytes 13, 0, 0, 0) counts as success.
            if (parameter.Length >= 4 && ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) == 13)
            {
                commandResult = Result.Success;
            }
            else
            {
                // A wrong or short control reply is still claimed, with ErrorResponse, rather than
                // passed on.
                commandResult = Result.ErrorResponse;
            }

            return true;            
        }
    }
}
