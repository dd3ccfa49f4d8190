/*
 * Switches the transmit LED with TC_TX_LED, sending the state as one ASCII digit in byte 4 with
 * bytes 0–3 left zero. A TC_TX_LED reply counts as success whatever its payload, and TC_ERROR ends
 * the command with ErrorResponse.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSwitchTxLed : CommandMeltafenMon
    {
        /// <summary>
        /// Its numeric value is added to 48, so only values 0 to 9 give a digit character.
        /// </summary>
        BeaconConfig.Switchs txLedState;

        public CommandMeltafenMonSwitchTxLed(uint macAdr, BeaconConfig.Switchs txLedState) : base (macAdr)
        {
            this.txLedState = txLedState;
        }

        protected override Result Send()
        {
            // Zero-initialised, so bytes 0–3 need no explicit writes.
            var parameter = new byte [5];

            // Value 0 gives byte 48 ('0') and value 1 gives byte 49 ('1').
            parameter[4] = (byte)(48+txLedState); // new value with which the parameter should be set 

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_TX_LED, parameter);            
        }

        /// <summary>
        /// Returns true for TC_ERROR or a TC_TX_LED reply; anything else returns false.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {

            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Only a TC_TX_LED reply completes this, unlike CommandMeltafenMonSetTesterLED, which also
            // accepts the RX reply.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_TX_LED)
            {
                return false;
            }

            commandResult = Result.Success;

            return true;            
        }

    }
}
