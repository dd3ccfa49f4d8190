/*
 * Sets the auto-revert timeout on the device at the given MAC address by writing
 * AUTOREVERT_TIME_S. Send encodes the RevertTimes value into a five-byte payload, and
 * ReceiveMeltafenMonCommand sets commandResult when the reply is an error or a write echo carrying
 * the same parameter id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetRevertTimeout : CommandMeltafenMon
    {
        private RevertTimes revertTime;

        public CommandMeltafenMonSetRevertTimeout(uint macAdr, RevertTimes revertTime)
            : base(macAdr)
        {
            this.revertTime = revertTime;
        }

        override protected Result Send()
        {
            // Layout: the id low byte first in bytes 0 and 1, zeros in bytes 2 and 3, and the
            // timeout in byte 4.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.AUTOREVERT_TIME_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // The timeout is sent as the enum's low 8 bits, not as a duration.
            value[4] = (byte)revertTime;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.AUTOREVERT_TIME_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A reply for another parameter returns false and leaves commandResult
                            // unchanged.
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
