/*
 * Writes the caller's bytes to the next-service-date flash parameter, then reads that parameter
 * back into the device's NextServiceDate. The model therefore holds what was read back rather than
 * what was sent.
 */
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
    public class WriteAndReadNewServiceDateCommand : ProtocolCommandBase
    {
        private readonly Prilano2 _device;

        private readonly byte[] _data;

        public WriteAndReadNewServiceDateCommand(Prilano2 device, byte[] data)
        {
            this._device = device;
            this._data = data;
        }

        public override void Execute()
        {
            WriteParameterCommand.Transmit(FlashParameter.NEXT_SERVICE_DATE, _data);
            _device.NextServiceDate = ParameterCommandRead.ReadNextServiceDate();
        }
    }
}
