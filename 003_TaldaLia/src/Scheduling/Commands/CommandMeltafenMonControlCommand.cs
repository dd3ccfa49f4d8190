/*
 * Sends a 32-bit control code to a beacon with TC_CONTROL_COMMAND. The enum offers codes for
 * switching acceleration tracing on and off.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using System;
using System.Text;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonControlCommand : CommandMeltafenMon
    {
        private ControlCommands controlCommand;

        /// <summary>
        /// The two codes differ only in the lowest bit: 0xC201 enables tracing and 0xC200 disables
        /// it.
        /// </summary>
        internal enum ControlCommands { EnableAccelerationTrace = 0xC201, DisableAccelerationTrace = 0xC200 };

        public CommandMeltafenMonControlCommand(uint macAdr, ControlCommands controlCommand)
            : base(macAdr)
        {
            this.controlCommand = controlCommand;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];
          
             // GetBytes yields four bytes in machine order, so on little-endian platforms
             // EnableAccelerationTrace (0xC201) goes out as 01 C2 00 00.
             parameter = BitConverter.GetBytes((uint)this.controlCommand);

           
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // Every reply passed to this method is consumed. Anything but a TC_CONTROL_COMMAND
            // echo, not just TC_ERROR, sets ErrorResponse and returns true.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_CONTROL_COMMAND)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            
            this.commandResult = Result.Success;

            return true;
        }
    }
}
