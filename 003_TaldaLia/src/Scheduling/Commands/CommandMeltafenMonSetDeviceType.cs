/*
 * Writes the device type into the BEACON_ROLE_S parameter of the device at the given MAC address
 * and sets commandResult from the matching reply. Send and ReceiveMeltafenMonCommand share only
 * the parameter id, which the reply must echo in its first two bytes.
 */
using System;

using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetDeviceType : CommandMeltafenMon
    {
        private DeviceType Type
        { get; set; }

        public CommandMeltafenMonSetDeviceType(uint macAdr, DeviceType type)
            : base(macAdr)
        {
            Type = type;
        }

        override protected Result Send()
        {
            // Five bytes, zeroed by new: bytes 0 and 1 hold the parameter id low byte first, bytes
            // 2 and 3 stay zero, and byte 4 holds the type.
            byte[] value = new byte[5];
            value.Initialize();

            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.BEACON_ROLE_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // Only the low 8 bits of the DeviceType value go on the wire.
            value[4] = (byte)Type;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, value);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            switch (meltafenMonCommand)
            {
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR:
                    commandResult = Result.ErrorResponse;
                    // An error reply counts as handled, so true is returned together with
                    // ErrorResponse.
                    return true;

                case MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE:
                    {
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.BEACON_ROLE_S;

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
