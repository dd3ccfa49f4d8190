/*
 * Writes the pinpoint look setting into PINPOINTLOOKS_S on the device at the given MAC address.
 * Send encodes the chosen look into a five-byte parameter-write payload, and
 * ReceiveMeltafenMonCommand sets commandResult from an error reply or from a write reply carrying
 * the same parameter id.
 */
using static TaldaLia.Device.BeaconConfig;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetPinPointLook : CommandMeltafenMon
    {
        private PinPointLooks pinPointLook;

        public CommandMeltafenMonSetPinPointLook(uint macAdr, PinPointLooks pinPointLook)
            : base(macAdr)
        {
            this.pinPointLook = pinPointLook;
        }

        override protected Result Send()
        {
            // The parameter id goes little-endian into bytes 0 and 1, and the look goes into byte
            // 4.
            byte[] value = { 0, 0, 0, 0, 0 };
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.PINPOINTLOOKS_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // The enum is narrowed to a byte, so only its low 8 bits reach the device.
            value[4] = (byte)pinPointLook;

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.PINPOINTLOOKS_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // Replies for other parameters return false without changing the
                            // result.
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
