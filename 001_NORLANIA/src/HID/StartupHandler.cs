/*
 * Reacts to the dongle and tester links connecting and disconnecting: it reads each device's data
 * and flags whether the device needs an update. attach_events hooks both
 * Connection.connectedChanged events, so HIDManager.initialize must have run first, and the
 * handlers fire on whatever thread changes the connection state. On connect, a command group (a
 * delay, then a read-all command) is queued on SYVALIXCommandHandler and awaited, and version
 * checks on the results set need_update; any failure shows a warning box. On disconnect, the
 * stores are marked disconnected and their flags cleared.
 */
using System;
using System.Windows;
using NORLANIA.Commands;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.HID
{
    public class StartupHandler
    {
        private BLEStickStore _bleStickStore;
        private Tester2Store _tester2Store;
        private ContextStore _contextStore;

        public StartupHandler(BLEStickStore bleStickStore, Tester2Store tester2Store, ContextStore contextStore)
        {
            _bleStickStore = bleStickStore;
            _tester2Store = tester2Store;
            _contextStore = contextStore;
        }

        public void attach_events()
        {
            HIDManager.Tester.connectedChanged += on_tester_connect_state_change;
            HIDManager.Dongle.connectedChanged += on_dongle_connect_state_change;
        }

        /// <summary>
        /// Passes the same handler methods as attach_events, so the delegates compare equal and are
        /// removed.
        /// </summary>
        public void detach_events()
        {
            HIDManager.Tester.connectedChanged -= on_tester_connect_state_change;
            HIDManager.Dongle.connectedChanged -= on_dongle_connect_state_change;
        }

        /// <summary>
        /// need_update becomes false only when both isGreaterOrEqualThan checks return true, and
        /// true if either returns false.
        /// </summary>
        private async void on_dongle_connect_state_change(bool connected)
        {
            if (connected)
            {
                var cg = new CommandGroup(0);
                // The 1200 ms wait happens inside the queued group, ahead of the read.
                cg.Add(new DelayCommand(1200));
                cg.Add(new DongleReadAllCommand(_bleStickStore));
                try
                {
                    await SYVALIXCommandHandler.Instance.Enqueue(cg);

                    bool ok = true;
                    ok &= _bleStickStore.CurrentBLEStick.stm_version.isGreaterOrEqualThan(0, 2);
                    ok &= _bleStickStore.CurrentBLEStick.ble_version.isGreaterOrEqualThan(1, 3);

                    _bleStickStore.CurrentBLEStick.need_update = !ok;

                    _bleStickStore.Update();
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xm102_init_dongle_error"], TranslationSource.Instance["xg071_warning"], MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                // need_update and init_ok are cleared after mark_as_disconnected, and the command
                // handler's connected MAC is dropped.
                _bleStickStore.mark_as_disconnected();
                _bleStickStore.CurrentBLEStick.need_update = false;
                _bleStickStore.CurrentBLEStick.init_ok = false;
                SYVALIXCommandHandler.connection_state.connected_mac = null;
            }
        }

        private async void on_tester_connect_state_change(bool connected)
        {
            if (connected)
            {
                // tester_available is set before the read starts and is not cleared on disconnect
                // below.
                _contextStore.Settings.tester_available = true;
                _contextStore.Update();

                var cg = new CommandGroup(0);
                cg.Add(new DelayCommand(5000));
                // Retrys(3) is applied to the value Add returns; the 5000 ms delay comes before
                // the read in the same group.
                cg.Add(new TesterReadAllCommand(_tester2Store)).Retrys(3);

                try
                {

                    await SYVALIXCommandHandler.Instance.Enqueue(cg);


                    bool ok = true;
                    // need_update ends up true exactly when this firmware check returns false.
                    ok &= _tester2Store.CurrentTester2.FirmwareVersionWithSVN.isGreaterOrEqualThan(1, 40);

                    _tester2Store.CurrentTester2.need_update = !ok;

                    _tester2Store.Update();
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show(TranslationSource.Instance["xm103_init_tester_error"], TranslationSource.Instance["xg071_warning"], MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                _tester2Store.mark_as_disconnected();
                _tester2Store.CurrentTester2.need_update = false;
                _tester2Store.CurrentTester2.init_ok = false;
            }
        }
    }
}
