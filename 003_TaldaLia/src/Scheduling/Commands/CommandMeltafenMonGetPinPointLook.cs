/*
 * Reads the PIN_POINT_LOOK value from the detector at ReceiverMacAdr as a
 * BeaconConfig.PinPointLooks. Send asks for that id with TC_PARAMETER_READ, and
 * ReceiveMeltafenMonCommand takes only a reply of the same type that echoes the id.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonGetPinPointLook : CommandMeltafenMon
    {
        private BeaconConfig.PinPointLooks pinPointLook;
        public BeaconConfig.PinPointLooks PinPointLook { get { return pinPointLook; } }

        public CommandMeltafenMonGetPinPointLook(uint macAdr) : base(macAdr)
        {
        }

        protected override Result Send()
        {
            // The parameter id alone, written little-endian into four bytes, forms the request.
            byte[] parameter = new byte[4];

            ByteArrayHelper.WriteUInt32LittleEndian(Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.PIN_POINT_LOOK), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            // An error reply still counts as this command's answer, returning true with
            // ErrorResponse.
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            UInt32 readableParameter = Convert.ToUInt32(MeltafenMonProtocol.READ_WRITE_PARAMETER.PIN_POINT_LOOK);

            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // One byte at offset 4 carries the look. It is cast without a range check, and
            // commandResult becomes Success.
            pinPointLook = (BeaconConfig.PinPointLooks)parameter[4];

            commandResult = Result.Success;
            return true;
        }
    }
}
