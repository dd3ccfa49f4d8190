/*
 * Sets the group test type on the device at the given MAC address by writing GROUP_TESTTYPE_S.
 * Send encodes the type into byte 4 of a five-byte payload after the two-byte parameter id, and
 * ReceiveMeltafenMonCommand turns an error reply or a matching write echo into commandResult.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetGroupTestType : CommandMeltafenMon
    {
        private GroupTestTypes groupTestType;

        public CommandMeltafenMonSetGroupTestType(uint macAdr, GroupTestTypes groupTestType)
            : base(macAdr)
        {
            this.groupTestType = groupTestType;
        }

        override protected Result Send()
        {
            // Bytes 2 and 3 stay zero, and only byte 4 carries the setting.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.GROUP_TESTTYPE_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // The enum value is cast to byte, so only its low 8 bits are sent.
            value[4] = (byte)groupTestType;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.GROUP_TESTTYPE_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A write reply for another parameter is not treated as this command's
                            // answer.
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
