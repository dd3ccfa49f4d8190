/*
 * Writes the tone-only switch into parameter 836 with TC_PARAMETER_WRITE and accepts the reply
 * that echoes that parameter number. A TC_ERROR reply ends the command with ErrorResponse, and
 * replies of any other command type are left unclaimed.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetToneOnlyMode : CommandMeltafenMon
    {
        BeaconConfig.Switchs toneOnlyMode;

        public CommandMeltafenMonSetToneOnlyMode(uint macAdr, BeaconConfig.Switchs toneOnlyMode) : base (macAdr)
        {
            this.toneOnlyMode = toneOnlyMode;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 836;

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 836 is 0x0344, so byte 0 is 0x44 and byte 1 is 0x03.
            parameter[0] = (byte)currentParameter;
            // The enum's raw numeric value goes into byte 4, not an ASCII digit.
            parameter[4] = (byte)toneOnlyMode;
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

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

            // Must match the constant in Send for any reply to be accepted.
            int currentParameter = 836;

            // Only the parameter number is compared; the echoed switch value is not.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
