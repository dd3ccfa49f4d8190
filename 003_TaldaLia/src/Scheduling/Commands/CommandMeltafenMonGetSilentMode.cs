/*
 * Reads the SILENT_MODE switch from the detector at ReceiverMacAdr into SilentMode. Send requests
 * the id by parameter read, and ReceiveMeltafenMonCommand accepts a matching TC_PARAMETER_READ
 * reply or an error reply.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetSilentMode : CommandMeltafenMon
    {
        private BeaconConfig.Switchs silentMode;
        public BeaconConfig.Switchs SilentMode { get { return silentMode; } }

        public CommandMeltafenMonGetSilentMode(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // Only the parameter id, four bytes little-endian, is sent.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SILENT_MODE), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // TC_ERROR counts as this command's answer: it returns true with ErrorResponse and
            // keeps SilentMode unchanged.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SILENT_MODE);

            // A reply echoing another id is refused with false.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Byte 4 is cast straight to Switchs; an undefined value is stored as is.
            silentMode = (BeaconConfig.Switchs)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
