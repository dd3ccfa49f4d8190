/*
 * Switches the LCD backlight with TC_SWITCH_LCD_ILLUMINATION, sending the state as one ASCII digit
 * in byte 4 and leaving bytes 0–3 zero. Any reply of that command type counts as success, and
 * TC_ERROR ends the command with ErrorResponse.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSwitchLcdIllumination : CommandMeltafenMon
    {
        BeaconConfig.Switchs lcdBacklightState;

        public CommandMeltafenMonSwitchLcdIllumination(uint macAdr, BeaconConfig.Switchs lcdBacklightState) : base (macAdr)
        {
            this.lcdBacklightState = lcdBacklightState;
        }

        protected override Result Send()
        {
            // A new byte array is zero-filled, so bytes 0–3 go out as zero without explicit
            // writes.
            var parameter = new byte [5];

            // Adding 48 turns the enum value into its ASCII digit: value 1 gives byte 49, '1'.
            parameter[4] = (byte)(48+lcdBacklightState); // new value with which the parameter should be set 

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_SWITCH_LCD_ILLUMINATION, parameter);            
        }

        /// <summary>
        /// The reply's payload is not inspected; its command type alone decides success.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {

            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Other command types return false and leave commandResult unchanged.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_SWITCH_LCD_ILLUMINATION)
            {
                return false;
            }

            commandResult = Result.Success;

            return true;            
        }
    }
}
