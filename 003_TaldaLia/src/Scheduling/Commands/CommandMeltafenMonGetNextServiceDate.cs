/*
 * Sends a parameter read for SERVICE_DATE_S to ReceiverMacAdr and turns the matching reply into
 * BeaconNextServiceDate and BeaconNextServiceDateFaulty. An error reply ends the command with
 * ErrorResponse. A reply of another command type, or one echoing a different parameter id, returns
 * false and changes nothing.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// This command reads the next service date from the detector.
    /// </summary>
    class CommandMeltafenMonGetNextServiceDate : CommandMeltafenMon
    {
        private DateTime beaconNextServiceDate;
        public DateTime BeaconNextServiceDate { get { return beaconNextServiceDate; } }

        /// <summary>
        /// True when the last accepted reply held digits that form no valid calendar date;
        /// BeaconNextServiceDate then keeps its earlier value.
        /// </summary>
        private bool beaconNextServiceDateFaulty;
        public bool BeaconNextServiceDateFaulty { get { return beaconNextServiceDateFaulty; } }

        public CommandMeltafenMonGetNextServiceDate(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The payload is only the 4-byte little-endian parameter id, which the reply must echo
            // in its first four bytes.
            byte[] parameter = new byte[4];
                    
            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SERVICE_DATE_S), parameter, 0);
            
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

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SERVICE_DATE_S);

            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Bytes 4 to 11 carry the date as ASCII digits in DDMMYYYY order, and subtracting 48
            // gives each digit's value. For example, '0','7' give day 7 and '1','1' give month 11.
            int day = ((parameter[4] - 48) * 10) + (parameter[5] - 48);
            int month = ((parameter[6] - 48) * 10) + (parameter[7] - 48);
            int year = ((parameter[8] - 48) * 1000) + ((parameter[9] - 48) * 100) + ((parameter[10] - 48) * 10) + (parameter[11] - 48);

            // An impossible day, month or year makes the DateTime constructor throw. The catch
            // only sets the flag, so the command still ends as Success.
            try
            {
                beaconNextServiceDate = new DateTime(year, month, day);
                beaconNextServiceDateFaulty = false;
            }
            catch
            {
                beaconNextServiceDateFaulty = true;
            }

            commandResult = Result.Success;
            return true;
        }
    }
}
