/*
 * Reads the tester reference level for one of three antennas. Send picks the parameter id from the
 * antenna index, stores it in requestedParameterId, and sends a parameter read.
 * ReceiveMeltafenMonCommand then accepts only a reply echoing that stored id, so Send must run
 * before a reply can match. The level lands in AntennaValue.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetTesterReferenceLevel : CommandMeltafenMon
    {
        /// <summary>
        /// Antenna index 0, 1 or 2; the constructor does not check it.
        /// </summary>
        private int antenna;
        /// <summary>
        /// Zero until Send runs, then the id of the most recent request.
        /// </summary>
        private UInt32 requestedParameterId;
        /// <summary>
        /// Set only by an accepted reply and zero before that.
        /// </summary>
        public UInt16 AntennaValue { get; private set; }

        public CommandMeltafenMonGetTesterReferenceLevel(uint macAdr, int antenna) : base(macAdr)
        {
            this.antenna = antenna;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];

            MeltafenMonProtocol.READ_WRITE_PARAMETER parameterIndex;

            // Indices 0 to 2 select antennas 1 to 3. Any other value, such as -1 or 3, falls back
            // to antenna 1's parameter.
            switch (antenna)
            {
                case 0: parameterIndex = MeltafenMonProtocol.READ_WRITE_PARAMETER.TESTER_REFERENCE_LEVEL_ANTENNA_1; break;
                case 1: parameterIndex = MeltafenMonProtocol.READ_WRITE_PARAMETER.TESTER_REFERENCE_LEVEL_ANTENNA_2; break;
                case 2: parameterIndex = MeltafenMonProtocol.READ_WRITE_PARAMETER.TESTER_REFERENCE_LEVEL_ANTENNA_3; break;
                default: parameterIndex = MeltafenMonProtocol.READ_WRITE_PARAMETER.TESTER_REFERENCE_LEVEL_ANTENNA_1; break;
            }

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(parameterIndex), parameter, 0);
            requestedParameterId = Convert.ToUInt32(parameterIndex);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // An error reply yields ErrorResponse and leaves AntennaValue unchanged.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            // Only a parameter-read reply whose echoed id matches the request is accepted. The level
            // is big-endian, while the id is little-endian, so bytes 0x01 0x2C give 300.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != requestedParameterId)
            {
                return false;
            }

            AntennaValue = ByteArrayHelper.ReadUInt16BigEndian(parameter, 4);

            commandResult = Result.Success;
            return true;
        }
    }
}
