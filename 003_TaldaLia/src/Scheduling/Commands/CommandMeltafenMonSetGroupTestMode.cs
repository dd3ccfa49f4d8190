/*
 * Sets the group test mode on the device at the given MAC address through a GROUP_TESTING_ON_OFF_S
 * parameter write. Send puts the mode into a five-byte payload, and ReceiveMeltafenMonCommand
 * accepts a write reply only when its first two bytes match that parameter id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetGroupTestMode : CommandMeltafenMon
    {
        private GroupTestModes groupTestMode;

        public CommandMeltafenMonSetGroupTestMode(uint macAdr, GroupTestModes groupTestMode)
            : base(macAdr)
        {
            this.groupTestMode = groupTestMode;
        }

        override protected Result Send()
        {
            // Bytes 0 and 1 take the parameter id low byte first, for example 0x0123 gives 0x23
            // then 0x01, and byte 4 takes the mode.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.GROUP_TESTING_ON_OFF_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            value[4] = (byte)groupTestMode;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, value);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            switch (meltafenMonCommand)
            {
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR:
                    commandResult = Result.ErrorResponse;
                    // Returning true marks the reply as consumed even though the device rejected
                    // the write.
                    return true;

                case MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE:
                    {
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.GROUP_TESTING_ON_OFF_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A mismatched id returns false, leaving commandResult untouched.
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
