/*
 * Reads a frequency count from a beacon. TC_GET_FREQUENCY goes out with four zero bytes, and the
 * reply's 32-bit value is kept in FreqCounted, which reads 0 until a successful reply.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonFrequencyCounter : CommandMeltafenMon
    {
        private uint freqCounted;

        #region Properties
        public uint FreqCounted
        {
            get { return this.freqCounted; }
        }
        #endregion

        public CommandMeltafenMonFrequencyCounter(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // A new array is zero-filled, so the four parameter bytes are sent as zeros.
            byte[] parameter = new byte[4];
            
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_GET_FREQUENCY, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_GET_FREQUENCY)
            {
                return false;
            }

            // Bytes 4–7 hold the value, low byte first: 0x40, 0x42, 0x0F, 0x00 give 0x000F4240 =
            // 1,000,000.
            freqCounted = ByteArrayHelper.ReadUInt32LittleEndian(parameter, 4);

            this.commandResult = Result.Success;

            return true;
        }
    }
}
