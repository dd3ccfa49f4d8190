/*
 * Switches a beacon's codec with TC_CODEC_ON. The switch state goes in byte 4, after four zero
 * bytes.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonCodecOn : CommandMeltafenMon
    {
        private BeaconConfig.Switchs codecState;

        public CommandMeltafenMonCodecOn(uint macAdr, BeaconConfig.Switchs codecState ) : base(macAdr)
        {
            this.codecState = codecState;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4 + 1];

            // The state is sent as the raw enum byte, not as an ASCII digit like the ambient light
            // and Wlink commands, so value 1 goes out as 0x01.
            parameter[4] = (byte)this.codecState;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_CODEC_ON, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Only the TC_CODEC_ON echo is taken as success; other replies return false.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_CODEC_ON)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
