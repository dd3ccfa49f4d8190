using TaldaLia.Auxiliary;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Starts a binary transfer over W-Link: the image type, then the length, little-endian.
    /// </summary>
    class CommandBinaryStart : CommandLlc
    {
        internal enum ImageTypes { StartupImage }

        /// <summary>
        /// The message holds one byte of image type followed by four bytes of length.
        /// </summary>
        private byte[] message = new byte[5];

        public CommandBinaryStart(uint macAdr, ImageTypes imageType, uint length)
            : base(macAdr)
        {
            // StartupImage goes out as 0.
            message[0] = (byte)imageType;
            // Example: a length of 1000 (0x3E8) gives the bytes E8 03 00 00.
            ByteArrayHelper.WriteUInt32LittleEndian(length, message, 1);
        }

        protected override Result Send()
        {
            return SendLlc(LlcProtocol.LlcMessageTypes.BinaryStart, message);
        }

        public override bool ReceiveLlcCommand(LlcProtocol.LlcMessageTypes messageType, byte[] data, byte offset, byte length)
        {
            if (messageType != LlcProtocol.LlcMessageTypes.BinaryStartAck)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
