/*
 * Sends a parameter read for WARRANTY_DATE_S to ReceiverMacAdr and parses the reply into
 * BeaconWarrantyDate and BeaconWarrantyDateFaulty. An error reply yields ErrorResponse. Replies of
 * other types, or echoing another id, return false without changing anything.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// This command reads the warranty date from the detector.
    /// </summary>
    class CommandMeltafenMonGetWarrantyDate : CommandMeltafenMon
    {
        private DateTime beaconWarrantyDate;
        public DateTime BeaconWarrantyDate { get { return beaconWarrantyDate; } }

        /// <summary>
        /// Set when the last accepted reply's digits gave no valid date; BeaconWarrantyDate then
        /// holds its previous value, DateTime's default if none.
        /// </summary>
        private bool beaconWarrantyDateFaulty;
        public bool BeaconWarrantyDateFaulty { get { return beaconWarrantyDateFaulty; } }

        public CommandMeltafenMonGetWarrantyDate(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request is the parameter id alone, four bytes little-endian.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.WARRANTY_DATE_S), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.WARRANTY_DATE_S);

            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Eight ASCII digits from byte 4 give the date as DDMMYYYY, each digit's value being
            // its byte minus 48. For example, '1','1' at bytes 6 and 7 give month 11, and the four
            // year digits are weighted 1000, 100, 10 and 1.
            int day = ((parameter[4] - 48) * 10) + (parameter[5] - 48);
            int month = ((parameter[6] - 48) * 10) + (parameter[7] - 48);
            int year = ((parameter[8] - 48) * 1000) + ((parameter[9] - 48) * 100) + ((parameter[10] - 48) * 10) + (parameter[11] - 48);

            // The DateTime constructor throws on an impossible date. The catch turns that into the
            // faulty flag while commandResult is still set to Success.
            try
            {
                beaconWarrantyDate = new DateTime(year, month, day);
                beaconWarrantyDateFaulty = false;
            }
            catch
            {
                beaconWarrantyDateFaulty = true;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
