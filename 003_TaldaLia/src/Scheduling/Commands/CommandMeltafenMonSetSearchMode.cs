/*
 * Writes the search mode into SEARCHMODE_S on the device at the given MAC address. Send builds a
 * five-byte parameter-write payload with the mode in its last byte, and ReceiveMeltafenMonCommand
 * turns an error reply into ErrorResponse and a matching write echo into Success.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetSearchMode : CommandMeltafenMon
    {
        private SearchModes searchMode;

        public CommandMeltafenMonSetSearchMode(uint macAdr, SearchModes searchMode)
            : base(macAdr)
        {
            this.searchMode = searchMode;
        }

        override protected Result Send()
        {
            // Bytes 0 and 1 take the id low byte first, bytes 2 and 3 stay zero, and byte 4 takes
            // the mode.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.SEARCHMODE_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // Only the low 8 bits of the SearchModes value go on the wire.
            value[4] = (byte)searchMode;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.SEARCHMODE_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // Replies whose first two bytes name another parameter return false.
                            return false;
                        }
                        commandResult = Result.Success;

                        return true;
                    }
            }
            // Any other command code is not answered by this command.
            return false;
        }
   }
}
