/*
 * Reads the detector's SERIAL_NB parameter as text. Send requests that id by parameter read.
 * ReceiveMeltafenMonCommand checks the reply type and echoed id, then turns the bytes after the id
 * into SerialNb.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using System;
using System.Text;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetSerialNb : CommandMeltafenMon
    {
        /// <summary>
        /// Null until an accepted reply has been parsed.
        /// </summary>
        private string serialNb;
        public string SerialNb { get { return serialNb; } }

        public CommandMeltafenMonGetSerialNb(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SERIAL_NB), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // An error reply ends the command with ErrorResponse and leaves SerialNb unchanged.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SERIAL_NB);

            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Exactly ten bytes from offset 4 are decoded as ASCII, then trailing zero bytes are
            // trimmed, so "12345" followed by five zero bytes yields "12345".
            serialNb = Encoding.ASCII.GetString(parameter, 4, 10);
            serialNb = serialNb.TrimEnd('\0');

            commandResult = Result.Success;
            return true;
        }
    }
}
