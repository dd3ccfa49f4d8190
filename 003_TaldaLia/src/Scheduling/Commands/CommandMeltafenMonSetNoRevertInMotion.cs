/*
 * Writes the switch that controls auto-revert while in motion, parameter NO_AUTOREVERT_OFF_ON_S,
 * to the device at the given MAC address. Send places the switch value into byte 4 of a five-byte
 * payload, and ReceiveMeltafenMonCommand sets commandResult when an error reply arrives or when a
 * write reply echoes the parameter id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetNoRevertInMotion : CommandMeltafenMon
    {
        private Switchs noAutoRevertInMotion;

        public CommandMeltafenMonSetNoRevertInMotion(uint macAdr, Switchs noAutoRevertInMotion)
            : base(macAdr)
        {
            this.noAutoRevertInMotion = noAutoRevertInMotion;
        }

        override protected Result Send()
        {
            // Bytes 0 and 1 carry the parameter id low byte first, and bytes 2 and 3 remain zero.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.NO_AUTOREVERT_OFF_ON_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // Only the low 8 bits of the switch value are transmitted.
            value[4] = (byte)noAutoRevertInMotion;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.NO_AUTOREVERT_OFF_ON_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A non-matching id returns false so the reply is not taken as this
                            // command's answer.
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
