using TaldaLia.Auxiliary;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Reads the MAC addresses of the devices in the dongle's device list.
    /// </summary>
    class CommandDCMacAddr : CommandDC
    {
        private uint[] macAddrArray = new uint[0];

        public uint[] MacAddrArray
        {
            get { return macAddrArray; }
        }

        protected override Result Send()
        {
            return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_MACADR, null, 0);
        }

        /// <summary>
        /// The reply holds one four-byte little-endian address per device, the same byte order
        /// CommandDCModeReq sends an address in.
        /// </summary>
        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_MACADR)
            {
                return false;
            }

            this.macAddrArray = new uint[parameterLength / 4];
            for (int i = 0; i < this.macAddrArray.Length; i++)
            {
                this.macAddrArray[i] = ByteArrayHelper.ReadUInt32LittleEndian(parameter, 4 * i);
            }
            this.commandResult = Result.Success;
            return true;
        }
    }
}
