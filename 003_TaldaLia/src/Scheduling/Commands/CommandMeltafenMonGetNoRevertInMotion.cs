/*
 * Reads the NO_AUTO_REVERT_IN_MOTION setting from the detector at ReceiverMacAdr. Send issues a
 * parameter read for that id, and ReceiveMeltafenMonCommand accepts only a TC_PARAMETER_READ reply
 * echoing the id, storing its first value byte as a Switchs state.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetNoRevertInMotion : CommandMeltafenMon
    {
        private BeaconConfig.Switchs noAutoRevertInMotion;
        public BeaconConfig.Switchs NoAutoRevertInMotion { get { return noAutoRevertInMotion; } }

        public CommandMeltafenMonGetNoRevertInMotion(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.NO_AUTO_REVERT_IN_MOTION), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // An error reply is taken as this command's answer and ends it with ErrorResponse.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.NO_AUTO_REVERT_IN_MOTION);

            // A reply for another parameter id is refused with false, leaving NoAutoRevertInMotion
            // and commandResult as they were.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Byte 4, right after the echoed id, is cast without checking that it names a defined
            // Switchs member.
            noAutoRevertInMotion = (BeaconConfig.Switchs)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
