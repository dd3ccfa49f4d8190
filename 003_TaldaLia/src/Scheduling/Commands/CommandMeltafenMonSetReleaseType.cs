/*
 * Writes a release type number into RELEASE_TYPE_S on the device at the given MAC address. Send
 * places the number into byte 4 of a five-byte payload, and ReceiveMeltafenMonCommand sets
 * commandResult from an error reply or from a matching write echo.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetReleaseType : CommandMeltafenMon
    {
        /// <summary>
        /// Kept as a 32-bit value, although the payload has room for only one byte of it.
        /// </summary>
        uint releaseType;

        public CommandMeltafenMonSetReleaseType(uint macAdr, uint releaseType)
            : base(macAdr)
        {
            this.releaseType = releaseType;
        }

        override protected Result Send()
        {
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.RELEASE_TYPE_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // The cast keeps only the low 8 bits, so for example 0x105 is sent as 0x05.
            value[4] = (byte)releaseType;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.RELEASE_TYPE_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A mismatched id returns false and sets no result.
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
