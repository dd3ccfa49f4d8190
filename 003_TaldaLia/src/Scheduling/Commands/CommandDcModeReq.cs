/*
 * Asks the dongle for the mode of the device at a given MAC address and keeps the mode it reports.
 * Send packs the address into four bytes and issues DC_MELTAFEN_MODE_REQ. Incoming dongle commands
 * are then passed to ReceiveDcCommand, which fills Mode and commandResult once the matching
 * indication arrives.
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
    /// <summary>
    /// Send request for set mode
    /// </summary>
    class CommandDCModeReq : CommandDC
    {
        private uint macAdr;

        private BeaconInformation.Modes mode;

        #region Properties

        public BeaconInformation.Modes Mode
        {
            get { return mode; }
        }

        #endregion

        public CommandDCModeReq(uint macAdr)
        {
            this.macAdr = macAdr;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];
            // Little-endian order puts the low byte first, so an address of 0x01020304 goes out as
            // 04 03 02 01.
            ByteArrayHelper.WriteUInt32LittleEndian(this.macAdr, parameter, 0);
            return SendDongleCommand(DongleCommandProtocol.DC_COMMAND.DC_MELTAFEN_MODE_REQ, parameter, (byte)parameter.Length);
        }

        /// <summary>
        /// The answer arrives as DC_MELTAFEN_MODE_IND, not as an echo of DC_MELTAFEN_MODE_REQ. DC_ERROR sets
        /// ErrorResponse instead.
        /// </summary>
        public override bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength)
        {
            if (dcCommand == DongleCommandProtocol.DC_COMMAND.DC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (dcCommand != DongleCommandProtocol.DC_COMMAND.DC_MELTAFEN_MODE_IND)
            {
                return false;
            }

            // The mode is byte 4 of the reply, cast straight to the enum. A byte with no named
            // value still casts and gives an unnamed Modes value.
            this.mode = (BeaconInformation.Modes)parameter[4];
            this.commandResult = Result.Success;
            return true;
        }
    }
}
