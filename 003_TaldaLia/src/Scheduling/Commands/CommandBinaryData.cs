using System;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// One block of a binary transfer over W-Link: the block number, then up to 22 bytes, zero
    /// padded.
    /// </summary>
    class CommandBinaryData : CommandLlc
    {
        private byte[] message = new byte[LlcProtocol.LLC_DATA_SIZE];

        public CommandBinaryData(uint macAdr, byte number, byte[] data, int offset, int length)
            : base(macAdr)
        {
            message[0] = number;
            Array.Copy(data, offset, message, 1, length);
        }

        protected override Result Send()
        {
            return SendLlc(LlcProtocol.LlcMessageTypes.BinaryData, message);
        }

        /// <summary>
        /// The acknowledge carries the number of the block.
        /// </summary>
        public override bool ReceiveLlcCommand(LlcProtocol.LlcMessageTypes messageType, byte[] data, byte offset, byte length)
        {
            if (messageType != LlcProtocol.LlcMessageTypes.BinaryDataAck || data[offset] != message[0])
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
