using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Reads the device info of the bootloader. The reply layout is not given by the code; byte 0
    /// is the major and byte 1 the minor firmware version, so erased flash reads 255.255 and a
    /// device without firmware 0.0.
    /// </summary>
    class CommandDI : CommandMeltafenMon
    {
        public SwVersion SWVersion { get; private set; }

        public CommandDI(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_DEVICE_INFO, new byte[0]);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_DEVICE_INFO)
            {
                return false;
            }

            SWVersion = new SwVersion(parameter[0], parameter[1]);
            commandResult = Result.Success;
            return true;
        }
    }
}
