using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// Writes the region of the beacon in the five-byte layout of the single-byte writes: the id
    /// in bytes 0-1 and the value in byte 4.
    /// </summary>
    class CommandSetDeviceRegion : CommandMeltafenMon
    {
        private BeaconInformation.DeviceRegion region;

        public CommandSetDeviceRegion(uint macAdr, BeaconInformation.DeviceRegion region) : base(macAdr)
        {
            this.region = region;
        }

        protected override Result Send()
        {
            // Only the low two bytes of the id are written; bytes 2 and 3 stay zero.
            byte[] value = new byte[5];
            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.DEVICE_REGION;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;
            // The region is cut to one byte.
            value[4] = (byte)region;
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
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.DEVICE_REGION;
                        // The acknowledge must echo the two id bytes; one for another parameter is
                        // left for its own command.
                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            return false;
                        }
                        commandResult = Result.Success;
                        return true;
                    }
            }
            // Other command types are not taken, so the command keeps waiting.
            return false;
        }
    }
}
