/*
 * Reads a beacon's battery voltage and level with TC_READ_VOLTAGE, sending no parameters. Both
 * numbers are exposed once the reply has been parsed and read 0 until then.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonBatteryLevel : CommandMeltafenMon
    {
        private int batteryLevel;
        private int batteryVoltage;

        #region Properties
        public int BatteryLevel
        {
            get { return this.batteryLevel; }
        }

        public int BatteryVoltage
        {
            get { return this.batteryVoltage; }
        }
        #endregion

        public CommandMeltafenMonBatteryLevel(uint macAdr)
            : base(macAdr)
        {
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[0];
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_VOLTAGE, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_READ_VOLTAGE)
            {
                return false;
            }

            // Byte 5 is the high byte and byte 4 the low byte: 0x0B and 0x2C give 0x0B2C = 2860.
            batteryVoltage = ((int)parameter[5]) << 8 | (int)parameter[4];
            // The level is the single unsigned byte at offset 6, so it ranges from 0 to 255.
            batteryLevel = (int)parameter[6];

            this.commandResult = Result.Success;

            return true;
        }
    }
}
