/*
 * Turns test mode on or off by writing one parameter with TC_PARAMETER_WRITE. Send puts the
 * parameter number in bytes 0–1 and the enable flag in byte 4. The reply counts as success only
 * when it echoes the same parameter number in bytes 0–1.
 */
using System;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetTestModeEnable : CommandMeltafenMon
    {
        /// <summary>
        /// Declaration order gives Disable the value 0 and Enable the value 1, and that value is
        /// sent as the byte.
        /// </summary>
        internal enum EnableDisables
        {
            Disable,
            Enable,
        }

        EnableDisables testModeFlag;

        public CommandMeltafenMonSetTestModeEnable(uint macAdr, EnableDisables testModeFlag) : base (macAdr)
        {
            this.testModeFlag = testModeFlag;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 544; // Parameter number of FlashCtrl8::TEST_MODE_ENABLE

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 544 is 0x0220, so byte 0 is 0x20 and byte 1 is 0x02.
            parameter[0] = (byte)currentParameter;
            // Enable is sent as raw byte 1, not as ASCII '1'.
            parameter[4] = (byte)testModeFlag;
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// TC_ERROR marks ErrorResponse and claims the reply; other command types return false
        /// without touching commandResult.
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

            // Duplicated from Send; a change in one place must be made in the other.
            int currentParameter = 544; // Parameter number of FlashCtrl8::TEST_MODE_ENABLE

            // Success rests on the parameter number alone; the value byte of the reply is not
            // read.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
