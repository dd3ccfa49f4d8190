/*
 * Reads one of five owner text entries from the detector. The constructor picks the OWNERn_S
 * parameter id from the OWNERS index. convert2read turns that id into the 32-bit value Send writes
 * into its request and ReceiveMeltafenMonCommand expects echoed back, so both sides always use the
 * same id. The accepted reply's text bytes are converted to a string through BeaconFont.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetOwner : CommandMeltafenMon
    {
        internal enum OWNERS { Owner0, Owner1, Owner2, Owner3, Owner4 };

        /// <summary>
        /// Size of the owner text buffer; reply text beyond this many bytes is dropped.
        /// </summary>
        public const int OWNERTEXTLENGTH = 16;

        private string owner;
        public string Owner { get { return owner; } }

        private MeltafenMonProtocol.READ_WRITE_PARAMETER parameter2read;

        public CommandMeltafenMonGetOwner(uint macAdr, OWNERS ownerIndex) : base(macAdr)
        {
            switch(ownerIndex)
            {
                case OWNERS.Owner0:
                    parameter2read = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER0_S;
                    break;
                case OWNERS.Owner1:
                    parameter2read = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER1_S;
                    break;
                case OWNERS.Owner2:
                    parameter2read = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER2_S;
                    break;
                case OWNERS.Owner3:
                    parameter2read = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER3_S;
                    break;
                case OWNERS.Owner4:
                    parameter2read = MeltafenMonProtocol.READ_WRITE_PARAMETER.OWNER4_S;
                    break;
                // Reached only for a value outside the five named members, such as (OWNERS)7, so a
                // bad index fails at construction rather than at Send.
                default:
                    throw new Exception("illigal parameter CommandMeltafenMonGetOwner()");
            }
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(convert2read(), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = convert2read();

            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // The buffer starts zero-filled, so bytes the reply does not supply stay zero. A
            // 10-byte reply copies 6 text bytes and leaves 10 zeros, while a 30-byte reply copies
            // only the first 16.
            byte[] arr = new byte[OWNERTEXTLENGTH];

            Array.Copy(parameter, 4, arr, 0, parameter.Length - 4 < OWNERTEXTLENGTH ? parameter.Length - 4 : OWNERTEXTLENGTH);

            owner = BeaconFont.Instance().ConvertByteArrayToString(arr);

            commandResult = Result.Success;
            return true;
        }

        private UInt32 convert2read()
        {
            return Convert.ToUInt32(parameter2read);
        }

    }
}
