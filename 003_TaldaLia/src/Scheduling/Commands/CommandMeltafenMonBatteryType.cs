using System;
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Reads the battery type of the beacon, which arrives as a single byte after the id.
    /// </summary>
    class CommandMeltafenMonBatteryType : CommandMeltafenMon
    {
        public BatteryType BatteryType { get; private set; }

        public CommandMeltafenMonBatteryType(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];
            // The parameter id goes out as a four-byte little-endian word, and the reply echoes it
            // in bytes 0 to 3.
            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.BATMAN_PARAMETERS_BATTERY_TYPE), parameter, 0);
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // An error reply ends the command whatever parameter it concerns; true means the reply
            // was taken.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // A reply for another command or parameter is not taken, so the command keeps waiting
            // for its own.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.BATMAN_PARAMETERS_BATTERY_TYPE))
            {
                return false;
            }

            // The byte after the four-byte id is cast unchecked, so a value outside the enum stays
            // as its number.
            BatteryType = (BatteryType)parameter[4];
            commandResult = Result.Success;
            return true;
        }
    }
}
