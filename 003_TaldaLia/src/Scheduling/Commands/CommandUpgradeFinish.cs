using TaldaLia.Auxiliary;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Ends a firmware upgrade over W-Link with the CRC over all blocks and the image size, both
    /// little-endian.
    /// </summary>
    class CommandUpgradeFinish : CommandLlc
    {
        /// <summary>
        /// CRC in bytes 0-1 and size in bytes 2-5; crc16 0x1234 goes out as 0x34, 0x12.
        /// </summary>
        private byte[] message = new byte[6];

        public CommandUpgradeFinish(uint macAdr, ushort crc16, uint imageSize)
            : base(macAdr)
        {
            message[0] = (byte)crc16;
            message[1] = (byte)(crc16 >> 8);
            ByteArrayHelper.WriteUInt32LittleEndian(imageSize, message, 2);
        }

        protected override Result Send()
        {
            return SendLlc(LlcProtocol.LlcMessageTypes.UpgradeFinished, message);
        }

        public override bool ReceiveLlcCommand(LlcProtocol.LlcMessageTypes messageType, byte[] data, byte offset, byte length)
        {
            // The acknowledge's content is not compared; its type alone completes the command.
            if (messageType != LlcProtocol.LlcMessageTypes.UpgradeFinishedAck)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
