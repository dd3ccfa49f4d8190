/*
 * Reads the SHOW_VITAL_INFO parameter from the detector into VitalInfo as a
 * BeaconConfig.VitalInfos value. Send requests the id by parameter read, and
 * ReceiveMeltafenMonCommand checks command type and echoed id before reading.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetVitalInfo : CommandMeltafenMon
    {
        private BeaconConfig.VitalInfos vitalInfo;
        public BeaconConfig.VitalInfos VitalInfo { get { return vitalInfo; } }

        public CommandMeltafenMonGetVitalInfo(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request carries only the parameter id, written little-endian into four bytes.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SHOW_VITAL_INFO), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // A TC_ERROR reply is claimed here and reported as ErrorResponse, leaving VitalInfo
            // untouched.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SHOW_VITAL_INFO);

            // Any echoed id other than SHOW_VITAL_INFO means the reply belongs elsewhere, so false
            // is returned.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Byte 4 is cast to VitalInfos as is, undefined values included.
            vitalInfo = (BeaconConfig.VitalInfos)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
