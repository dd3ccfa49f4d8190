using System;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// One block of a firmware upgrade over W-Link: the sequence number, then up to 22 image
    /// bytes, zero padded (23 = LlcProtocol.LLC_DATA_SIZE).
    /// </summary>
    class CommandUpgradeData : CommandLlc
    {
        private byte[] message = new byte[LlcProtocol.LLC_DATA_SIZE];

        public CommandUpgradeData(uint macAdr, byte sequenceNumber, byte[] data, int offset, int length)
            : base(macAdr)
        {
            message[0] = sequenceNumber;
            Array.Copy(data, offset, message, 1, length);
        }

        protected override Result Send()
        {
            return SendLlc(LlcProtocol.LlcMessageTypes.UpgradeData, message);
        }

        /// <summary>
        /// The acknowledge carries the sequence number of the block.
        /// </summary>
        public override bool ReceiveLlcCommand(LlcProtocol.LlcMessageTypes messageType, byte[] data, byte offset, byte length)
        {
            if (messageType != LlcProtocol.LlcMessageTypes.UpgradeDataAck || data[offset] != message[0])
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
