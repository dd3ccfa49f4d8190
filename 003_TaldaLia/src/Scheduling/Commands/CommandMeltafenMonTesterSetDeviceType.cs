/*
 * Sets the device type with TC_SET_DEVICE_TYPE, sending four zero bytes and then the type's raw
 * value. Any reply of that command type is success, TC_ERROR ends the command with ErrorResponse,
 * and other replies are left unclaimed.
 */
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonTesterSetDeviceType : CommandMeltafenMon
    {
        /// <summary>
        /// Cast to one byte in Send, so its numeric value must fit in a byte.
        /// </summary>
        BeaconConfig.DevType deviceType;

        public CommandMeltafenMonTesterSetDeviceType(uint macAdr, BeaconConfig.DevType deviceType) : base (macAdr)
        {
            this.deviceType = deviceType;
        }

        protected override Result Send()
        {
            var parameter = new byte [5];

            parameter[0] = 0x00; // Reserved
            parameter[1] = 0x00; // Reserved
            parameter[2] = 0x00; // Reserved
            parameter[3] = 0x00; // Reserved
            // Raw value, not ASCII, unlike the LED and illumination commands.
            parameter[4] = (byte)deviceType;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_SET_DEVICE_TYPE, parameter);            
        }

        /// <summary>
        /// The reply payload is not checked; a matching command type alone completes the command.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Returns false without changing commandResult.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_SET_DEVICE_TYPE)
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }
    }
}
