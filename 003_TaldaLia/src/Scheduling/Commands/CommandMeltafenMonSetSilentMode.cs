/*
 * Writes the silent-mode switch into parameter 833 with TC_PARAMETER_WRITE and accepts the reply
 * that echoes that parameter number. A TC_ERROR reply ends the command with ErrorResponse.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetSilentMode : CommandMeltafenMon
    {
        BeaconConfig.Switchs silentMode;

        public CommandMeltafenMonSetSilentMode(uint macAdr, BeaconConfig.Switchs silentMode) : base (macAdr)
        {
            this.silentMode = silentMode;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 833;

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 833 is 0x0341, so byte 0 is 0x41 and byte 1 is 0x03.
            parameter[0] = (byte)currentParameter;
            // The enum's raw numeric value is sent, not an ASCII digit as in
            // CommandMeltafenMonSwitchLcdIllumination.
            parameter[4] = (byte)silentMode;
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

            // Must equal the number in Send, or no reply will ever match.
            int currentParameter = 833;

            // Only bytes 0–1 are checked; the echoed value is not compared with silentMode.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
