/*
 * Offers two ways to recover a device through the BLE stick from a modal. The black-screen path
 * switches the configuration into add-devices mode, opens device settings and enables the stick,
 * leaving RescueMode set when it succeeds. The update-required path enables the stick, waits for
 * exactly one new device to appear in the store, updates its firmware, disconnects it and finally
 * clears rescue state, removes the device and disables scanning. IsRescueEnabled is refreshed from
 * the command handler's amount_change event, which Dispose detaches.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.HID.Commands;
using NORLANIA.HID;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using NORLANIA.Util;
using NORLANIA.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.FunctionTest;

namespace NORLANIA.GUI.ViewModels
{
    public class RescueModeViewModel: ViewModelBase
    {
        private Prilano2Store _prilanoStore;
        private readonly NORLANIAConfigurationsStore _configurationsStore;
        private readonly ContextStore _contextStore;
        private readonly INavigationService _deviceSettingsNavigationService;
        private INavigationService? _closeModalNavigationService;
        private Prilano2 _prilano;


        /// <summary>
        /// Set for the whole update-required path. Through IsRescueEnabled it blocks starting
        /// either rescue while that path runs.
        /// </summary>
        private bool _update_requied_rescue_running = false;
        public ICommand StartBlackScreenRescueCommand { get; }
        public ICommand StartUpdateRequiredRescueCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Rescue is offered only when the shared command queue is empty and no update-required
        /// rescue is running.
        /// </summary>
        public bool IsRescueEnabled => SYVALIXCommandHandler.Instance.Count == 0 && _update_requied_rescue_running == false;
        public bool IsUpdateRequiredRescueRunning => _update_requied_rescue_running;
        public bool IsUpdateRequiredRescueNotRunning => _update_requied_rescue_running == false;


        public RescueModeViewModel(
            Prilano2Store prilano2Store,
            NORLANIAConfigurationsStore configurationsStore,
            ContextStore contextStore,
            INavigationService deviceSettingsNavigationService,
            INavigationService? closeModalNavigationService
            )
        {
            _prilanoStore = prilano2Store;
            _configurationsStore = configurationsStore;
            _contextStore = contextStore;
            _deviceSettingsNavigationService = deviceSettingsNavigationService;
            _closeModalNavigationService = closeModalNavigationService;


            StartBlackScreenRescueCommand = new ProxyCommand(StartBlackScreenRescueCommandCallback);
            StartUpdateRequiredRescueCommand = new ProxyCommand(StartUpdateRequiredRescueCommandCallback);
            CancelCommand = new ProxyCommand(CancelCommandCallback);

            SYVALIXCommandHandler.Instance.amount_change += Instance_amount_change;
        }

        private void Instance_amount_change()
        {
            OnPropertyChanged(nameof(IsRescueEnabled));
            OnPropertyChanged(nameof(IsUpdateRequiredRescueRunning));
            OnPropertyChanged(nameof(IsUpdateRequiredRescueNotRunning));
        }

        private async void StartBlackScreenRescueCommandCallback(object? obj)
        {
            System.Console.WriteLine("Rescue device black screen started");
            try
            {
                _prilanoStore.RescueMode = true;
                _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = false;
                _configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = true;
                _deviceSettingsNavigationService.Navigate();
                // If enabling the stick throws, RescueMode is reset; the modal is closed in every
                // case. After success RescueMode stays true for the device settings view.
                await SYVALIXCommandHandler.Instance.Enqueue(new EnableBLEStickCommand(true));
            }
            catch
            {
                _prilanoStore.RescueMode = false;
            }
            finally
            {
                _closeModalNavigationService.Navigate();
            }
        }
        private async void StartUpdateRequiredRescueCommandCallback(object? obj)
        {
            System.Console.WriteLine("Rescue device update required started");
            try
            {
                try
                {
                    _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = false;
                    _configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = false;
                    _deviceSettingsNavigationService.Navigate();

                    // The device count taken before the stick is enabled is the baseline for
                    // detecting the device that appears.
                    int currentBarrysInList = _prilanoStore.List.Count;

                    _update_requied_rescue_running = true;
                    _prilanoStore.RescueMode = true;

                    await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new EnableBLEStickCommand(true)).Retrys(3));
                    int i = 0;
                    // Polls every 800 ms and checks i after each delay, so it throws after the
                    // 11th wait, about 8.8 s with no new device.
                    while (_prilanoStore.List.Count == currentBarrysInList)
                    {
                        await Task.Delay(800);
                        if (i >= 10)
                        {
                            throw new Exception(TranslationSource.Instance["xm230_rescue_update_err1"]);
                        } i++;
                    }

                    // More than one new device leaves the target unclear, so the rescue aborts.
                    // With exactly one, the newest entry is taken as the device to rescue.
                    if (_prilanoStore.List.Count != currentBarrysInList + 1)
                    {
                        throw new Exception(TranslationSource.Instance["xm231_rescue_update_err2"]);
                    }
                    _prilano = _prilanoStore.List[_prilanoStore.List.Count - 1];

                    // Any failure of the firmware update is replaced by a translated message,
                    // which the outer catch shows in a message box.
                    try
                    {
                        await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new UpdateFirmwareCommand(_prilano, _contextStore, true)).Retrys(3));
                    }
                    catch
                    {
                        throw new Exception(TranslationSource.Instance["xm232_rescue_update_err3"]);
                    }

                    await SYVALIXCommandHandler.Instance.Enqueue(
                        new CommandGroup().Add(new DisconnectBeaconInMaintenanceModeCommand(_prilano, _prilanoStore)));


                    // The modal closes only on success. On an error the message box is shown and
                    // the modal stays open.
                    _closeModalNavigationService.Navigate();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            finally
            {
                // Runs after success and failure alike. It clears both rescue flags, removes the
                // device picked above from the store and disables scanning again.
                _update_requied_rescue_running = false;
                _prilanoStore.RescueMode = false;
                _prilanoStore.RemoveDevice(_prilano);
                await SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new ScanningDisableCommand()).Retrys(3));
            }
        }
        private void CancelCommandCallback(object? obj)
        {
            _closeModalNavigationService.Navigate();
        }

        public override void Dispose()
        {
            SYVALIXCommandHandler.Instance.amount_change -= Instance_amount_change;
            base.Dispose();
        }
    }
}
