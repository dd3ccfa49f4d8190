/*
 * Sets the pinpoint audio switch on the device at the given MAC address by writing
 * PINPOINT_AUDIO_S. Send builds a five-byte payload holding the id and the switch, and
 * ReceiveMeltafenMonCommand records ErrorResponse for an error reply or Success for a write reply
 * whose first two bytes match the id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetPinPointAudio : CommandMeltafenMon
    {
        private Switchs pinPointAudio;

        public CommandMeltafenMonSetPinPointAudio(uint macAdr, Switchs pinPointAudio)
            : base(macAdr)
        {
            this.pinPointAudio = pinPointAudio;
        }

        override protected Result Send()
        {
            // Byte 0 holds the id's low byte, byte 1 its high byte, bytes 2 and 3 stay zero, and
            // byte 4 holds the value.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.PINPOINT_AUDIO_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            value[4] = (byte)pinPointAudio;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, value);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            switch (meltafenMonCommand)
            {
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR:
                    commandResult = Result.ErrorResponse;
                    // The error reply is consumed by returning true.
                    return true;

                case MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE:
                    {
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.PINPOINT_AUDIO_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // Mismatched replies return false and leave commandResult as it was.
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
