/*
 * Writes a service log entry to a beacon with TC_ADD_SERVICE_LOG. Send builds a fixed 20-byte
 * record: the service date as ASCII digits, then the self-test result, testerID and foo as binary.
 * The reply only confirms or rejects the write.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using System;
using System.Collections.Generic;
using System.Text;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonAddServiceLog : CommandMeltafenMon
    {
        DateTime serviceDate;
        BeaconSelfTestResult beaconSelfTestResult;
        ushort testerID;
        ushort foo;

        public CommandMeltafenMonAddServiceLog(uint macAdr, DateTime serviceDate, BeaconSelfTestResult beaconSelfTestResult, ushort testerID, ushort foo) : base(macAdr)
        {
            this.serviceDate = serviceDate;
            this.beaconSelfTestResult = beaconSelfTestResult;
            this.testerID = testerID;
            this.foo = foo;
        }

        protected override Result Send()
        {
            // Bytes 0 to 3 stay zero, the date fills bytes 4 to 11 and the binary fields fill
            // bytes 12 to 19.
            const int FIX_ENTRY_SIZE = 20;

            byte[] parameter = new byte[ FIX_ENTRY_SIZE ];

            int day = serviceDate.Day;
            // Day and month are two decimal ASCII digits each, with a leading zero where needed:
            // day 7 gives '0','7' and month 11 gives '1','1'.
            parameter[4] = (byte)((day / 10) + '0');
            parameter[5] = (byte)((day % 10) + '0');
            int month = serviceDate.Month;
            parameter[6] = (byte)((month / 10) + '0');
            parameter[7] = (byte)((month % 10) + '0');
            int year = serviceDate.Year;
            // The year takes four digits, thousands first. DateTime years stop at 9999, so year /
            // 1000 is always a single digit.
            parameter[8] = (byte)((year / 1000) + '0');
            parameter[9] = (byte)(((year / 100) % 10) + '0');
            parameter[10] = (byte)(((year / 10) % 10) + '0');
            parameter[11] = (byte)((year % 10) + '0');

            // BitConverter uses the machine's byte order, which is little-endian on common .NET
            // platforms. The self-test result starts at byte 12, testerID fills bytes 16–17 and
            // foo fills bytes 18–19.
            BitConverter.GetBytes(this.beaconSelfTestResult.SelfTestResult).CopyTo(parameter, 12);
            BitConverter.GetBytes(this.testerID).CopyTo(parameter, 16);
            BitConverter.GetBytes(this.foo).CopyTo(parameter, 18);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_ADD_SERVICE_LOG, parameter );
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_ADD_SERVICE_LOG)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
