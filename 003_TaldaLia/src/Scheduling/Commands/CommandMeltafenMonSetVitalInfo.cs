/*
 * Writes the vital-info setting into one parameter with TC_PARAMETER_WRITE. Send places the
 * parameter number in bytes 0–1 and the enum value in byte 4. The reply counts as success when it
 * echoes the same parameter number in bytes 0–1.
 */
using System;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetVitalInfo : CommandMeltafenMon
    {
        /// <summary>
        /// Its numeric value becomes the value byte, so it must fit in one byte.
        /// </summary>
        BeaconConfig.VitalInfos vitalInfo;

        public CommandMeltafenMonSetVitalInfo(uint macAdr, BeaconConfig.VitalInfos vitalInfo) : base (macAdr)
        {
            this.vitalInfo = vitalInfo;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 804; // Parameter number of VITAL_INFO

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 804 is 0x0324, so byte 0 is 0x24 and byte 1 is 0x03.
            parameter[0] = (byte)currentParameter;
            // Sent raw; the cast drops any bits above the low byte.
            parameter[4] = (byte)vitalInfo;
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// TC_ERROR marks ErrorResponse; a non-write reply returns false and keeps the current
        /// result.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE)
            {
                return false;
            }

            // Duplicates the constant in Send; both must change together.
            int currentParameter = 804; // Parameter number of VITAL_INFO

            // Success depends on the echoed number alone, not on the echoed value.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
