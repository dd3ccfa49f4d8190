/*
 * Writes the startup channel as a parameter with TC_PARAMETER_WRITE. Send places the parameter
 * number in bytes 0–1 and the channel in byte 4. The reply counts as success only when it echoes
 * the same parameter number in bytes 0–1.
 */
using System;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetStartupChannel : CommandMeltafenMon
    {
        /// <summary>
        /// Declaration order gives Serial the value 0 and WLink the value 1, and that value is the
        /// byte sent.
        /// </summary>
        internal enum StartupChannels
        {
            Serial,
            WLink,
        }

        StartupChannels startupChannel;

        public CommandMeltafenMonSetStartupChannel(uint macAdr, StartupChannels startupChannel) : base (macAdr)
        {
            this.startupChannel = startupChannel;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];
            UInt16 currentParameter = 264; // Parameter number of ApiCtrl8::STARTUP_CHANNEL

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 264 is 0x0108, so byte 0 is 0x08 and byte 1 is 0x01.
            parameter[0] = (byte)currentParameter;
            // Sent raw: WLink becomes byte value 1.
            parameter[4] = (byte)startupChannel;
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// TC_ERROR finishes with ErrorResponse; another command type returns false and leaves the
        /// result untouched.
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

            // Duplicates the constant in Send; both must change together.
            int currentParameter = 264; // Parameter number of ApiCtrl8::STARTUP_CHANNEL

            // Matching the parameter number alone marks success; byte 4 of the reply is not read.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
