/*
 * Writes the next service date to the device at the given MAC address as eight ASCII digits in the
 * NEXT_SERVICE_S parameter. Send lays out day, month and year as decimal characters after a
 * four-byte header, and ReceiveMeltafenMonCommand sets commandResult from an error reply or from a
 * write reply echoing the parameter id. Only the date part is sent; the time of day is ignored.
 */
using System;

using TaldaLia.Auxiliary;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetNextServiceDate : CommandMeltafenMon
    {
        DateTime beaconNextServiceDate;

        public CommandMeltafenMonSetNextServiceDate(uint macAdr, DateTime beaconNextServiceDate)
            : base(macAdr)
        {
            this.beaconNextServiceDate = beaconNextServiceDate;
        }

        override protected Result Send()
        {
            // There are 12 bytes: the id in bytes 0 and 1, zeros in bytes 2 and 3, then DD in
            // bytes 4 and 5, MM in bytes 6 and 7, and YYYY in bytes 8 to 11.
            byte[] value = new byte[12];
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.NEXT_SERVICE_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;

            int datePart=beaconNextServiceDate.Day;
            // Adding 0x30 turns a digit into its ASCII character; for day 7, 7/10 = 0 gives '0'
            // and 7%10 = 7 gives '7'.
            value[4] = (byte)((datePart / 10) + 0x30);
            value[5] = (byte)((datePart % 10) + 0x30);

            datePart=beaconNextServiceDate.Month;
            value[6] = (byte)((datePart / 10)+ 0x30);
            value[7] = (byte)((datePart % 10)+ 0x30);

            datePart=beaconNextServiceDate.Year;
            // The year is split into thousands, hundreds, tens and units digits. DateTime years
            // run from 1 to 9999, so each digit stays within 0 to 9, and small years get leading
            // '0' characters.
            value[8] = (byte)((datePart / 1000)+ 0x30);
            value[9] = (byte)(((datePart % 1000) / 100)+ 0x30);
            value[10] = (byte)(((datePart % 100) / 10)+ 0x30);
            value[11] = (byte)((datePart % 10)+ 0x30);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, value);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            switch (meltafenMonCommand)
            {
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR:
                    commandResult = Result.ErrorResponse;
                    return true;

                case MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE:
                    {
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.NEXT_SERVICE_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A write reply for a different parameter returns false.
                            return false;
                        }
                        commandResult = Result.Success;

                        return true;
                    }
            }
            return false;
        }
    }
}
