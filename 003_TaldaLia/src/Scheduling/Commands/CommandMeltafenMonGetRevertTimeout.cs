/*
 * Reads the REVERT_TIME parameter into RevertTime as a BeaconConfig.RevertTimes value. Send issues
 * a TC_PARAMETER_READ for that id, and ReceiveMeltafenMonCommand accepts the matching reply, or an
 * error reply, and sets commandResult.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetRevertTimeout : CommandMeltafenMon
    {
        private BeaconConfig.RevertTimes revertTime;
        public BeaconConfig.RevertTimes RevertTime { get { return revertTime; } }

        public CommandMeltafenMonGetRevertTimeout(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.REVERT_TIME), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // TC_ERROR ends the command with ErrorResponse. RevertTime keeps its earlier value,
            // which is the enum default before any accepted reply.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.REVERT_TIME);

            // A reply naming a different parameter id is refused with false.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // The single value byte after the id is cast straight to RevertTimes, undefined values
            // included.
            revertTime = (BeaconConfig.RevertTimes)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
