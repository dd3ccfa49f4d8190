/*
 * Reads the SEARCH_MODE parameter from the detector at ReceiverMacAdr into SearchMode. Send
 * requests the id by parameter read, and ReceiveMeltafenMonCommand accepts only a reply of that
 * type echoing the id, or an error reply.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetSearchMode : CommandMeltafenMon
    {
        private BeaconConfig.SearchModes searchMode;
        public BeaconConfig.SearchModes SearchMode { get { return searchMode; } }

        public CommandMeltafenMonGetSearchMode(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The 4-byte payload holds just the parameter id in little-endian order.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SEARCH_MODE), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // An error reply is consumed here with ErrorResponse, and SearchMode is left as it
            // was.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.SEARCH_MODE);

            // A mismatched echoed id means the reply is for some other read, so false is returned.
            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // The first value byte is cast to SearchModes without checking it against the defined
            // members.
            searchMode = (BeaconConfig.SearchModes)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
