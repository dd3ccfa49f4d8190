using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Ends a binary transfer over W-Link with the CRC over all blocks, little-endian.
    /// </summary>
    class CommandBinaryFinish : CommandLlc
    {
        private byte[] message = new byte[2];

        public CommandBinaryFinish(uint macAdr, ushort crc16)
            : base(macAdr)
        {
            // Low byte first: CRC 0x1234 goes out as 0x34, 0x12.
            message[0] = (byte)crc16;
            message[1] = (byte)(crc16 >> 8);
        }

        protected override Result Send()
        {
            return SendLlc(LlcProtocol.LlcMessageTypes.BinaryFinished, message);
        }

        public override bool ReceiveLlcCommand(LlcProtocol.LlcMessageTypes messageType, byte[] data, byte offset, byte length)
        {
            // The content of the acknowledge is not examined. Its type alone counts as success.
            if (messageType != LlcProtocol.LlcMessageTypes.BinaryFinishedAck)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
