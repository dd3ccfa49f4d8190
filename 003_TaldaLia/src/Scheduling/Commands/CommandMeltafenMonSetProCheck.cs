/*
 * Sets the pro-check option on the device at the given MAC address through a PROCHECK_S parameter
 * write. Send packs the option into byte 4 of a five-byte payload, and ReceiveMeltafenMonCommand
 * decides commandResult from either an error reply or a write reply echoing the id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetProCheck : CommandMeltafenMon
    {
        private ProChecks proCheck;

        public CommandMeltafenMonSetProCheck(uint macAdr, ProChecks proCheck)
            : base(macAdr)
        {
            this.proCheck = proCheck;
        }

        override protected Result Send()
        {
            // Bytes 0 and 1 hold the id low byte first; bytes 2 and 3 are left zero.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.PROCHECK_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // Only the low 8 bits of the ProChecks value are sent.
            value[4] = (byte)proCheck;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.PROCHECK_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A write reply naming another parameter returns false.
                            return false;
                        }
                        commandResult = Result.Success;

                        return true;
                    }
            }
            // Command codes other than error and parameter write fall through to here.
            return false;
        }
   }
}
