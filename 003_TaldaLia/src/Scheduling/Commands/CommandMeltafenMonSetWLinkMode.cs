/*
 * Stores the radio-link mode as a parameter through TC_PARAMETER_WRITE. Send puts the parameter
 * number in bytes 0–1 and the mode's raw value in byte 4. A reply counts as success when it echoes
 * the same number, and TC_ERROR ends the command with ErrorResponse.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Sets the radio-link mode through a parameter write, whereas CommandMeltafenMonWLinkModeTemporary
    /// uses TC_WLINK_MODE and rejects Default.
    /// </summary>
    class CommandMeltafenMonSetWLinkMode : CommandMeltafenMon
    {

        /// <summary>
        /// Any mode, Default included, is accepted here; the constructor has no check.
        /// </summary>
        BeaconConfig.WLinkModes wLinkMode;

        public CommandMeltafenMonSetWLinkMode(uint macAdr, BeaconConfig.WLinkModes wLinkMode) : base (macAdr)
        {
             this.wLinkMode = wLinkMode;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 819; // Parameter number of W_LINK_MODE

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 819 is 0x0333, so byte 0 and byte 1 are both 0x33 and 0x03 respectively in that
            // order.
            parameter[0] = (byte)currentParameter;
            // The raw enum value is sent, whereas the temporary variant adds 48 to make an ASCII
            // digit.
            parameter[4] = (byte)wLinkMode;
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// Returns true for TC_ERROR or for a matching parameter-write reply; false otherwise,
        /// leaving commandResult alone.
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

            // Must stay equal to the number in Send.
            int currentParameter = 819; // Parameter number of W_LINK_MODE

            // Only bytes 0–1 are compared; the mode echoed in the reply is not read.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
