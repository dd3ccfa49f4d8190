using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Starts the firmware transfer. The layout is not given by the code; the image size and the
    /// hardware version of the image header go out as two little-endian words.
    /// </summary>
    class CommandUS : CommandMeltafenMon
    {
        private BeaconFirmware firmware;

        public CommandUS(uint macAdr, BeaconFirmware firmware) : base(macAdr)
        {
            this.firmware = firmware;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[8];
            ByteArrayHelper.WriteUInt32LittleEndian(firmware.m_BupHeader.nImageSize_0, parameter, 0);
            ByteArrayHelper.WriteUInt32LittleEndian(firmware.m_BupHeader.nHardwareVersion, parameter, 4);
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_START, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_START)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
