/*
 * Reads the PRO_CK parameter into ProCheck as a BeaconConfig.ProChecks value. Send requests the id
 * by parameter read, and ReceiveMeltafenMonCommand matches the reply on command type and echoed id
 * before reading it.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetProCheck : CommandMeltafenMon
    {
        private BeaconConfig.ProChecks proCheck;
        public BeaconConfig.ProChecks ProCheck { get { return proCheck; } }

        public CommandMeltafenMonGetProCheck(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // Four bytes suffice, since the request carries only the little-endian parameter id.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.PRO_CK), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Any other command type is not this command's reply: false is returned and nothing is
            // changed.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.PRO_CK);

            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Offset 4 follows the 4-byte echoed id. The byte is cast to ProChecks with no check
            // that it is a defined member.
            proCheck = (BeaconConfig.ProChecks)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
