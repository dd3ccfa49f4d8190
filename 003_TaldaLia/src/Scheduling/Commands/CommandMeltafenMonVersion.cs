/*
 * Requests the software and hardware versions and parses them from the reply. Send picks the
 * request command type from the receiver address and stores it in versionCommand, and
 * ReceiveMeltafenMonCommand accepts only a reply of that type, so Send must run before replies are
 * checked. The reply fills swVersion and hwVersion, which the properties expose.
 */
using System;
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonVersion : CommandMeltafenMon
    {
        /// <summary>
        /// Stays null until a matching reply arrives.
        /// </summary>
        SwVersion swVersion;
        BeaconHwVersion hwVersion;

        public SwVersion SwVersion
        {
            get
            {
                return swVersion;
            }
        }

        public BeaconHwVersion HwVersion
        {
            get
            {
                return hwVersion;
            }
        }

        /// <summary>
        /// Written by Send and compared by the reply check; before Send runs it holds the enum's
        /// default value.
        /// </summary>
        MeltafenMonProtocol.NBVMON_COMMAND versionCommand;


        public CommandMeltafenMonVersion(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The request carries an empty payload.
            var parameter = new byte[0];

            // A receiver address of 0 asks for the dongle version; any other address uses
            // TC_GET_MELTAFEN_VERSION.
            if (ReceiverMacAdr != 0)
            {
                versionCommand = MeltafenMonProtocol.NBVMON_COMMAND.TC_GET_MELTAFEN_VERSION;
            }
            else
            {
                versionCommand = MeltafenMonProtocol.NBVMON_COMMAND.TC_GET_DONGLE_VERSION;
            }

            return SendMeltafenMon(ReceiverMacAdr, versionCommand, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Only a reply of the type that was requested is accepted.
            if (meltafenMonCommand != versionCommand)
            {
                return false;
            }

            // Bytes 0–3 are decimal digits stored least significant first: bytes 4, 3, 2, 1 give
            // 1*1000 + 2*100 + 3*10 + 4 = 1234.
            int hw = parameter[3]*1000+parameter[2]*100+parameter[1]*10+parameter[0];
            
            // Bytes 4–7 are two pairs of ASCII digits: '0','3' gives sw1 = 3, and '1','2' gives
            // sw2 = 12.
            int sw1 = (parameter[4]-48) * 10 + (parameter[5]-48);
            int sw2 = (parameter[6]-48) * 10 + (parameter[7]-48);
            int sw3 = 0;

            try
            {
                // Parses four ASCII characters at bytes 16–19; if they are missing or not a
                // number, the catch leaves sw3 at 0.
                sw3 = Int32.Parse(System.Text.ASCIIEncoding.ASCII.GetString(parameter, 16, 4));
            }
            catch (Exception )
            {
            }

            // The fields are replaced only after all parsing is done, so a failing index read
            // leaves the previous values untouched.
            hwVersion = new BeaconHwVersion(hw);
            swVersion = new SwVersion(sw1, sw2, sw3);

            commandResult = Result.Success;
            return true;
        }
    }
}
