using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Reads the controller chip from the bootloader's device info. The layout is not given by
    /// the code; the chip is byte 2, after the version bytes CommandDI reads.
    /// </summary>
    class CommandMeltafenMonGetControllerChip : CommandMeltafenMon
    {
        public ControllerChip ControllerChip { get; private set; }

        public CommandMeltafenMonGetControllerChip(uint macAdr) : base(macAdr)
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

            ControllerChip = (ControllerChip)parameter[2];
            commandResult = Result.Success;
            return true;
        }
    }
}
