/*
 * Sets the display language of the device at the given MAC address via a LANGUAGE_S parameter
 * write. Send encodes the language into a five-byte payload, and ReceiveMeltafenMonCommand
 * recognises an error reply or a write reply whose first two bytes match the parameter id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetLanguage : CommandMeltafenMon
    {
        private Languages language;

        public CommandMeltafenMonSetLanguage(uint macAdr, Languages language)
            : base(macAdr)
        {
            this.language = language;
        }

        override protected Result Send()
        {
            // Byte 0 is the low byte of the parameter id and byte 1 the high byte; bytes 2 and 3
            // stay zero.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.LANGUAGE_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // Only the low 8 bits of the Languages value are sent.
            value[4] = (byte)language;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.LANGUAGE_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A write reply for a different parameter is passed over and returns
                            // false.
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
