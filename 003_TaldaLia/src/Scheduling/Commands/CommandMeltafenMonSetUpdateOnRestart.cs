/*
 * Sets a single parameter to 1 through TC_PARAMETER_WRITE; the command takes no value, only the
 * receiver address. The reply counts as success when it echoes the same parameter number in bytes
 * 0–1, and TC_ERROR ends it with ErrorResponse.
 */
using System;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetUpdateOnRestart : CommandMeltafenMon
    {

        /// <summary>
        /// Nothing but the address is stored; the written value is fixed in Send.
        /// </summary>
        public CommandMeltafenMonSetUpdateOnRestart(uint macAdr) : base (macAdr)
        {
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 513; // Parameter number of FlashCtrl8::BtlCtrl8::UPDATE_ON_RESTART

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 513 is 0x0201, so byte 0 is 0x01 and byte 1 is 0x02.
            parameter[0] = (byte)currentParameter;
            // Raw 1, not ASCII '1'.
            parameter[4] = 0x01; // new value with which the parameter should be set 
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// Returns false for a parameter-write reply about another parameter, leaving commandResult
        /// unchanged.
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

            // Must equal the number in Send.
            int currentParameter = 513; // Parameter number of FlashCtrl8::BtlCtrl8::UPDATE_ON_RESTART

            // Byte 4 of the reply is not checked.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
