/*
 * Sends an LED value with a command type chosen by the caller and treats a TX or RX LED reply as
 * success. Send builds a five-byte payload whose value byte is ASCII-encoded. The reply check does
 * not tie the answer to the command type that was sent.
 */
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetTesterLED : CommandMeltafenMon
    {
        /// <summary>
        /// Off, Green, Red and Orange have the values 0 to 3 in declaration order.
        /// </summary>
        internal enum Color
        {
            Off,
            Green,
            Red,
            Orange
        }

        MeltafenMonProtocol.NBVMON_COMMAND nBVMON_COMMAND;
        /// <summary>
        /// Sent as a single ASCII digit, so only 0 to 9 give a digit character.
        /// </summary>
        int value;

        public CommandMeltafenMonSetTesterLED(uint macAdr, int value, MeltafenMonProtocol.NBVMON_COMMAND nBVMON_COMMAND) : base(macAdr)
        {
            this.nBVMON_COMMAND = nBVMON_COMMAND;
            this.value = value;
        }

        protected override Result Send()
        {
            
            var parameter = new byte [5];

            parameter[0] = 0x00; // Reserved
            parameter[1] = 0x00; // Reserved
            parameter[2] = 0x00; // Reserved
            parameter[3] = 0x00; // Reserved
            // Adds 48, the ASCII code of '0': a value of 2 gives byte 50, the character '2'.
            parameter[4] = (byte)(48+value);

            // The command type is whatever the constructor received.
            return SendMeltafenMon(ReceiverMacAdr, nBVMON_COMMAND, parameter);            
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {

            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Either LED reply is accepted, whichever of the two was sent.
            switch (meltafenMonCommand)
            {
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_TX_LED:
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_RX_LED:
                    commandResult = Result.Success;
                    break;

                default:
                    return false;

            }

            return true;            
        }
    }
}
