/*
 * Switches a beacon's ambient light detector with TC_AMB_ON. The switch state goes in the fifth
 * parameter byte, after four zero bytes.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonAmbientLightDetectorControl : CommandMeltafenMon
    {
        private BeaconConfig.Switchs detectorState;

        public CommandMeltafenMonAmbientLightDetectorControl(uint macAdr, BeaconConfig.Switchs detectorState ) : base(macAdr)
        {
            this.detectorState = detectorState;
        }

        protected override Result Send()
        {
            // A new byte array is zero-filled, so bytes 0 to 3 go out as zeros without being set.
            byte[] parameter = new byte[4 + 1];

            // The state is sent as an ASCII digit: enum value 1 becomes '1' (0x31) and 0 becomes
            // '0' (0x30).
            parameter[4] = (byte)((int)this.detectorState + '0');

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_AMB_ON, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Only an echo of TC_AMB_ON counts as success; any other reply returns false.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_AMB_ON)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
