/*
 * Switches the radio-link mode with TC_WLINK_MODE, sending the mode as one ASCII digit in byte 4.
 * Any TC_WLINK_MODE reply is success, and TC_ERROR ends the command with ErrorResponse. The
 * constructor refuses Default, so no command for that mode is ever built.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonWLinkModeTemporary : CommandMeltafenMon
    {
        BeaconConfig.WLinkModes wLinkMode;

        public CommandMeltafenMonWLinkModeTemporary(uint macAdr, BeaconConfig.WLinkModes wLinkMode) : base(macAdr)
        {
            // The check runs before the field is set, so a rejected mode throws and never reaches
            // Send.
            if (wLinkMode == BeaconConfig.WLinkModes.Default)
            {
                throw new Exception("illigal temporay wLinkMode -> CommandMeltafenMonWLinkModeTemporary Constructor()");
            }

            this.wLinkMode = wLinkMode;
        }

        protected override Result Send()
        {
            // Bytes 0–3 stay zero from array initialisation.
            var parameter = new byte[5];

            // Adding 48 makes an ASCII digit: mode value 2 gives byte 50, '2'.
            parameter[4] = (byte)(48+wLinkMode); // new value with which the parameter should be set 

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_WLINK_MODE, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Other command types return false and leave commandResult unchanged.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_WLINK_MODE)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
