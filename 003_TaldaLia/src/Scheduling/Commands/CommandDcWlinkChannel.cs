/*
 * Sets the dongle's Wlink channel. Send writes the channel enum as a four-byte little-endian value
 * under DC_WLINK_CHANNEL, and ReceiveDcCommand counts an echo of that same command as success and
 * DC_ERROR as ErrorResponse.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication;
using TaldaLia.Communication.CIP;
using TaldaLia.Communication.Interface;
using TaldaLia.Device;
using TaldaLia.DevProxy.Dongle;
using TaldaLia.Protocol.CIP;
using TaldaLia.Protocol;
using DongleCommandProtocol = TaldaLia.Protocol.DongleCommandProtocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandDCWlinkChannel : CommandDC
    {
        private DongleConfig.WlinkChannels channel;

        public CommandDCWlinkChannel(DongleConfig.WlinkChannels channel)
        {
            this.channel = channel;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];
            // The enum is widened to uint before it is written, so a channel value of 3 goes out
            // as 03 00 00 00.
            ByteArrayHelper.WriteUInt32LittleEndian((uint)this.channel, parameter, 0);
            return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_WLINK_CHANNEL, parameter, (byte)parameter.Length);
        }

        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            // Any other dongle command returns false, and commandResult is left as it was.
            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_WLINK_CHANNEL)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
