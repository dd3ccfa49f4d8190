/*
 * Writes the dark-mode switch to the device at the given MAC address and recognises the reply to
 * that write. Send builds a five-byte TC_PARAMETER_WRITE payload, and ReceiveMeltafenMonCommand
 * sets commandResult either from an error reply or from a write reply that echoes the DARK_MODE_S
 * parameter id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetDarkMode : CommandMeltafenMon
    {
        private Switchs darkMode;

        public CommandMeltafenMonSetDarkMode(uint macAdr, Switchs darkMode)
            : base(macAdr)
        {
            this.darkMode = darkMode;
        }

        override protected Result Send()
        {
            // Layout: bytes 0 and 1 hold the parameter id low byte first, bytes 2 and 3 stay zero,
            // and byte 4 carries the switch value.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.DARK_MODE_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            value[4] = (byte)darkMode;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.DARK_MODE_S;

                        // A write reply naming another parameter returns false and leaves
                        // commandResult unchanged.
                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            return false;
                        }
                        commandResult = Result.Success;

                        return true;
                    }
            }
            // Any other command code is left unhandled here.
            return false;
        }
    }
}
