/*
 * Writes a licence to a dongle addressed by MAC address 0. The constructor rejects any other
 * address; Send maps the licence type to a fixed 32-bit code and writes it behind a four-byte
 * parameter id; and ReceiveMeltafenMonCommand confirms the reply by reading that id back as a
 * little-endian 32-bit value.
 */
using System;

using TaldaLia.Auxiliary;
using static TaldaLia.Device.Dongle;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetLicence : CommandMeltafenMon
    {
        private LicenceTypes licence = LicenceTypes.LicenceUnknown;

        public CommandMeltafenMonSetLicence(uint macAdr, LicenceTypes licence)
            : base(macAdr)
        {
            // Any non-zero address throws, so this command is never built for a beacon.
            if (macAdr != 0)
            {
                throw new Exception("licence is only available in dongles not an beacon!");
            }
            this.licence = licence;
        }

        override protected Result Send()
        {
            // Eight bytes: bytes 0 to 3 hold the full parameter id little-endian, and bytes 4 to 7
            // hold the licence code big-endian.
            byte[] value = new byte[8];

            ByteArrayHelper.WriteUInt32LittleEndian((uint)MeltafenMonProtocol.READ_WRITE_PARAMETER.LICENCE_S, value, 0);
            // Big-endian puts the most significant byte of the code at index 4.
            ByteArrayHelper.WriteUInt32BigEndian(Licence2DongleType(licence), value, 4);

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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.LICENCE_S;

                        // Unlike the other write replies, the whole 32-bit id is compared, and a
                        // reply shorter than four bytes returns false before anything is read.
                        if ((parameter.Length < 4) || ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != (uint)par)
                        {
                            return false;
                        }
                        commandResult = Result.Success;

                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Maps each licence type to its fixed code. LicenceUnknown and any value outside the
        /// listed cases share the same code.
        /// </summary>
        static uint Licence2DongleType(LicenceTypes licence)
        {
            switch(licence)
            {
                case LicenceTypes.OrganizationPlus:
                    return 0x37EFD219;
                case LicenceTypes.Organization:
                    return 0x41F17090;
                case LicenceTypes.Service:
                    return 0xAD71F9C7;
                case LicenceTypes.Development:
                    return 0x35A61F09;
                case LicenceTypes.LicenceUnknown:
                    return 0xDEADBEEF;
                // Unlisted enum values fall back to the LicenceUnknown code rather than throwing.
                default:
                    return 0xDEADBEEF;
            }
        }
    }
}
