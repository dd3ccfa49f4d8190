/*
 * Writes today's local date to the last-service-date flash parameter as eight ASCII digits. It
 * then reads the parameter back into the device model and refreshes the store on the UI thread.
 */
using NORLANIA.Models;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class UpdateLastServiceDateCommand : ProtocolCommandBase
    {
        private Prilano2Store _prilano2Store;

        private readonly Prilano2 _device;

        public UpdateLastServiceDateCommand(Prilano2 device)
        {
            this._device = device;
            _prilano2Store = App.ServiceManager.RequestServiceOfType<Prilano2Store>();
        }

        public override void Execute()
        {
            Console.WriteLine("Update last maintenance date...");
            var now = DateTime.Now;
            var array = new byte[8];
            // Each field is split into decimal digits and 48 is added to form ASCII, in day,
            // month, year order. For example, day 7 becomes 48 and 55, the codes of '0' and '7'.
            array[0] = (byte)(now.Day / 10 % 10 + 48);
            array[1] = (byte)(now.Day % 10 + 48);
            array[2] = (byte)(now.Month / 10 % 10 + 48);
            array[3] = (byte)(now.Month % 10 + 48);
            array[4] = (byte)(now.Year / 1000 % 10 + 48);
            array[5] = (byte)(now.Year / 100 % 10 + 48);
            array[6] = (byte)(now.Year / 10 % 10 + 48);
            array[7] = (byte)(now.Year % 10 + 48);

            WriteParameterCommand.Transmit(FlashParameter.LAST_SERVICE_DATE, array);
            _device.LastServiceDate = ParameterCommandRead.ReadLastServiceDate();

            // Dispatcher.Invoke runs Update on the WPF UI thread and blocks until it finishes.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                _prilano2Store.Update();
            });
        }
    }
}
