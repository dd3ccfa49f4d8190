namespace TaldaLia.Auxiliary
{
    /// <summary>
    /// Running CRC over firmware and picture transfers. The polynomial is not given by the code
    /// (it must match the device bootloader); the common CRC-16/CCITT (polynomial 0x1021, start
    /// value 0xFFFF, no reflection, no final XOR) is used.
    /// </summary>
    class CRC16
    {
        private const ushort Polynomial = 0x1021;
        private ushort crc = 0xFFFF;

        public void Update(byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ Polynomial) : (ushort)(crc << 1);
                }
            }
        }

        public ushort Complete()
        {
            return crc;
        }
    }
}
