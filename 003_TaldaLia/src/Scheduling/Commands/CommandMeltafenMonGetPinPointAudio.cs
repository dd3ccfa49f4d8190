/*
 * Reads the PIN_POINT_AUDIO switch from the detector at ReceiverMacAdr. Send requests that
 * parameter id, and ReceiveMeltafenMonCommand fills PinPointAudio from a TC_PARAMETER_READ reply
 * that echoes the same id.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetPinPointAudio : CommandMeltafenMon
    {
        private BeaconConfig.Switchs pinPointAudio;
        public BeaconConfig.Switchs PinPointAudio { get { return pinPointAudio; } }

        public CommandMeltafenMonGetPinPointAudio(uint macAdr): base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request payload is only the 4-byte little-endian parameter id.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.PIN_POINT_AUDIO), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // A TC_ERROR reply is claimed by this command and reported as ErrorResponse without
            // changing PinPointAudio.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.PIN_POINT_AUDIO);

            // Replies for another id return false and change nothing.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // The first byte after the echoed id is cast to Switchs as is, so values with no
            // defined member are not rejected.
            pinPointAudio = (BeaconConfig.Switchs)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
