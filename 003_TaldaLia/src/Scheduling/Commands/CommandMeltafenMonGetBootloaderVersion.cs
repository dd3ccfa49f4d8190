using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Reads the bootloader version, one byte with the major version in the high nibble.
    /// </summary>
    class CommandMeltafenMonGetBootloaderVersion : CommandMeltafenMon
    {
        public BootloaderVersion BootloaderVersion { get; private set; }

        public CommandMeltafenMonGetBootloaderVersion(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request carries no parameter.
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_GET_BOOTLOADER_VERSION, new byte[0]);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // No id is echoed, so any TC_GET_BOOTLOADER_VERSION reply completes this command.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_GET_BOOTLOADER_VERSION)
            {
                return false;
            }

            // An empty reply throws IndexOutOfRangeException here; only byte 0 is read.
            BootloaderVersion = new BootloaderVersion(parameter[0]);
            commandResult = Result.Success;
            return true;
        }
    }
}
