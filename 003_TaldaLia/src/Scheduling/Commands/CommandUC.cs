using TaldaLia.Auxiliary;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Puts the device into its bootloader and reads the flash geometry for the update. The reply
    /// layout is not given by the code; byte 0 holds the code bytes per data message and bytes 1
    /// to 4 the flash start address, little-endian as the data messages carry it.
    /// </summary>
    class CommandUC : CommandMeltafenMon
    {
        public char CodeBytesPerMessage { get; private set; }
        public uint FlashAreaStartAddress { get; private set; }

        public CommandUC(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_CONFIGURATION, new byte[0]);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_BOOT_CONFIGURATION)
            {
                return false;
            }

            CodeBytesPerMessage = (char)parameter[0];
            FlashAreaStartAddress = ByteArrayHelper.ReadUInt32LittleEndian(parameter, 1);
            commandResult = Result.Success;
            return true;
        }
    }
}
