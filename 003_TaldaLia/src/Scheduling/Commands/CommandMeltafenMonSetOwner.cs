/*
 * Writes one of five owner text slots on the device at the given MAC address. The constructor
 * rejects text longer than OWNERTEXTLENGTH, converts it to bytes through BeaconFont and picks the
 * OWNERn_S parameter matching the slot index. Send copies the text after a four-byte header, and
 * ReceiveMeltafenMonCommand matches the reply against that same stored parameter id.
 */
using System;

using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Setzt den Namen des Werkzeuges
    /// </summary>
    internal class CommandMeltafenMonSetOwner : CommandMeltafenMon
    {
        /// <summary>
        /// Slot indices 0 to 4 each map to a parameter. OwnerMax maps to none and is rejected by
        /// the constructor.
        /// </summary>
        internal enum OWNERS
        {
            Owner0 = 0,
            Owner1 = 1,
            Owner2 = 2,
            Owner3 = 3,
            Owner4 = 4, OwnerMax = 5
        };

        /// <summary>
        /// Maximum characters accepted and size of the text field in the payload.
        /// </summary>
        public const int OWNERTEXTLENGTH = 16;
        private byte[] ownerText;
        /// <summary>
        /// Chosen in the constructor and used by both Send and ReceiveMeltafenMonCommand, so the
        /// reply check follows the slot that was written.
        /// </summary>
        private MeltafenMonProtocol.READ_WRITE_PARAMETER parameter2write;

        public CommandMeltafenMonSetOwner(uint macAdr, OWNERS ownerIndex, string ownerText)
            : base(macAdr)
        {
            this.ownerText = new byte[ownerText.Length];
            // Exactly 16 characters is still accepted; 17 or more throws before any parameter is
            // chosen.
            if (ownerText.Length <= OWNERTEXTLENGTH)
            {
                this.ownerText = Device.BeaconFont.Instance().ConvertStringToByteArray(ownerText, OWNERTEXTLENGTH);
            }
            else
            {
                throw new Exception("text too long CommandMeltafenMonGetOwner()");
            }

                // Each defined slot sets parameter2write; OwnerMax and undefined values throw.
                switch (ownerIndex)
                {
                    case OWNERS.Owner0:
                        parameter2write = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER0_S;
                        break;
                    case OWNERS.Owner1:
                        parameter2write = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER1_S;
                        break;
                    case OWNERS.Owner2:
                        parameter2write = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER2_S;
                        break;
                    case OWNERS.Owner3:
                        parameter2write = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER3_S;
                        break;
                    case OWNERS.Owner4:
                        parameter2write = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER4_S;
                        break;

                    default:
                        throw new Exception("illigal parameter CommandMeltafenMonGetOwner()");
                }
            }

        override protected Result Send()
        {
            // Twenty bytes: a four-byte header in which only bytes 0 and 1 hold the id, then a
            // 16-byte text field.
            byte[] value = new byte[4 + OWNERTEXTLENGTH];
            int par = (int)parameter2write;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;

            // At most 16 bytes are copied. A shorter converted array leaves the rest of the field
            // zero, and a longer one is cut at 16.
            Array.Copy(ownerText, 0, value, 4, ownerText.Length < OWNERTEXTLENGTH ? ownerText.Length : OWNERTEXTLENGTH);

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
                        // The slot's parameter id, not a fixed constant, must appear in the
                        // reply's first two bytes.
                        int par = (int)parameter2write;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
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
