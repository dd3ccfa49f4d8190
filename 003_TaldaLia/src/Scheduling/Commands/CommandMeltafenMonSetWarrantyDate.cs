/*
 * Writes a calendar date into one parameter as eight ASCII digits, day then month then year, using
 * TC_PARAMETER_WRITE. The reply counts as success when bytes 0–1 echo the same parameter number,
 * and TC_ERROR ends it with ErrorResponse.
 */
using System;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetWarrantyDate : CommandMeltafenMon
    {
        /// <summary>
        /// Only its Day, Month and Year are used; the time of day is ignored.
        /// </summary>
        DateTime beaconWarrantyDate;

        public CommandMeltafenMonSetWarrantyDate(uint macAdr, DateTime beaconWarrantyDate) : base (macAdr)
        {
            this.beaconWarrantyDate = beaconWarrantyDate;
        }

        protected override Result Send()
        {
            // Twelve bytes: four header bytes, two for the day, two for the month and four for the
            // year.
            var parameter = new byte [12];

            UInt16 currentParameter = 528; // Parameter number of BEACON_WARRANTY_DATE

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            parameter[1] = (byte)(currentParameter >> 8);
            // 528 is 0x0210, so byte 0 is 0x10 and byte 1 is 0x02.
            parameter[0] = (byte)currentParameter;


            int day = beaconWarrantyDate.Day;
            // Each digit is offset by 48, the ASCII code of '0': day 7 gives bytes 48 and 55, that
            // is "07".
            parameter[4] = (byte)((day / 10) + 48);
            parameter[5] = (byte)((day % 10) + 48);

            int month = beaconWarrantyDate.Month;
            // Month 12 gives '1' and '2'; months below 10 get a leading '0'.
            parameter[6] = (byte)((month / 10) + 48);
            parameter[7] = (byte)((month % 10) + 48);

            int year = beaconWarrantyDate.Year;
            // Thousands, hundreds, tens and units digits in turn; DateTime years run from 1 to
            // 9999, so four digits always suffice, and years below 1000 get leading '0's.
            parameter[8] = (byte)((year / 1000) + 48);
            parameter[9] = (byte)(((year % 1000) / 100) + 48);
            parameter[10] = (byte)(((year % 100) / 10) + 48);
            parameter[11] = (byte)((year % 10) + 48);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// Returns false for any non-write reply or a write reply for another parameter.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE)
            {
                return false;
            }

            int currentParameter = 528; // Parameter number of BEACON_WARRANTY_DATE

            // The echoed date itself is not compared.
            if (parameter[0] != (byte)currentParameter|| parameter[1] != (byte)(currentParameter >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
