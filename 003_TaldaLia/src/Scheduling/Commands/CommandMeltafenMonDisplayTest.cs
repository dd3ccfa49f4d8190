/*
 * Puts a beacon's display into one of several test screens with TC_DISPLAY_TEST. The screen number
 * is sent as an ASCII digit in byte 4.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonDisplayTest : CommandMeltafenMon
    {
        private DisplayTestScreens testScreen;
        /// <summary>
        /// Values run from Idle = 0 to Stripes = 4, each one a single digit.
        /// </summary>
        internal enum DisplayTestScreens { Idle, DisplaySwitchedOff, CheckerboardPattern, RotatingArrow, Stripes };

        public CommandMeltafenMonDisplayTest(uint macAdr, DisplayTestScreens testScreen ) : base(macAdr)
        {
            this.testScreen = testScreen;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4 + 1];

            // Adding '0' gives the digit character: CheckerboardPattern (2) becomes '2' (0x32).
            parameter[4] = (byte)(((int)this.testScreen + '0'));

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_DISPLAY_TEST, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Only the TC_DISPLAY_TEST echo counts as success; other replies return false and
            // leave commandResult alone.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_DISPLAY_TEST)
            {
                return false;
            }

            this.commandResult = Result.Success;

            return true;
        }
    }
}
