/*
 * Runs an antenna test on a beacon and keeps the four readings it reports. Send issues
 * TC_ANTENNA_TEST with four zero bytes. ReceiveMeltafenMonCommand reads four 16-bit little-endian
 * values from the reply into an AntennaValues struct, exposed through AntennaValue; the struct
 * holds zeros until a successful reply arrives.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using System;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonAntennaTest : CommandMeltafenMon
    {
        private AntennaValues antennaValue;

        public AntennaValues AntennaValue
        {
            get { return antennaValue; }
        }

        public CommandMeltafenMonAntennaTest(uint macAdr)
            : base(macAdr)
        {
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_ANTENNA_TEST, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_ANTENNA_TEST)
            {
                return false;
            }

            // The readings start at byte 4 and take two bytes each, low byte first: bytes 4–5 =
            // 0x34, 0x12 give 0x1234 = 4660.
            UInt16 valX = ByteArrayHelper.ReadUInt16LittleEndian(parameter, 4);
            UInt16 valY = ByteArrayHelper.ReadUInt16LittleEndian(parameter, 6);
            UInt16 valZ = ByteArrayHelper.ReadUInt16LittleEndian(parameter, 8);
            // The fourth value, read from bytes 10–11, is stored as xAntennaTx.
            UInt16 valT = ByteArrayHelper.ReadUInt16LittleEndian(parameter, 10);
            this.antennaValue = new AntennaValues(valX, valY, valZ, valT);
            this.commandResult = Result.Success;

            return true;
        }

        /// <summary>
        /// AntennaValues is a value type, so AntennaValue returns a copy; changing that copy's
        /// fields does not change the command's stored result.
        /// </summary>
        public struct AntennaValues
        {
            public UInt16 xAntennaRx;
            public UInt16 yAntennaRx;
            public UInt16 zAntennaRx;
            public UInt16 xAntennaTx;

            public AntennaValues(UInt16 xAntennaRx, UInt16 yAntennaRx, UInt16 zAntennaRx, UInt16 xAntennaTx)
            {
                this.xAntennaRx = xAntennaRx;
                this.yAntennaRx = yAntennaRx;
                this.zAntennaRx = zAntennaRx;
                this.xAntennaTx = xAntennaTx;
            }
        }
    }
}
