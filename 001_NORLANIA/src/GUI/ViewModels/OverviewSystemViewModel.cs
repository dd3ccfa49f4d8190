using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// System overview page of the settings window: the software version and the state and
    /// versions of the BLE stick and the tester, refreshed when their stores change.
    /// </summary>
    public class OverviewSystemViewModel : ViewModelBase
    {
        private readonly BLEStickStore _bleStickStore;
        private readonly Tester2Store _tester2Store;
        private readonly ContextStore _contextStore;

        /// <summary>
        /// Not raised by either change handler below, so a binding keeps the version it read first.
        /// </summary>
        public string SoftwareVersion => _contextStore.SwVersion;

        /// <summary>
        /// Each getter reads CurrentBLEStick anew, so a replaced stick shows once the change
        /// handler re-raises these names.
        /// </summary>
        public bool IsBLEStickReady => _bleStickStore.CurrentBLEStick.init_ok;
        public string BLEStickControllerVersion => _bleStickStore.CurrentBLEStick.stm_version.ToString();
        public string BLEStickRadioVersion => _bleStickStore.CurrentBLEStick.ble_version.ToString();
        public bool IsBLEStickUpdateNeeded => _bleStickStore.CurrentBLEStick.need_update;

        public bool IsTesterReady => _tester2Store.CurrentTester2.init_ok;
        public string TesterSerialNumber => _tester2Store.CurrentTester2.SerialNumber;
        public string TesterFirmwareVersion => _tester2Store.CurrentTester2.FirmwareVersionWithSVN.ToString();
        public int TesterHardwareIndex => _tester2Store.CurrentTester2.HardwareIndex;
        public bool IsTesterUpdateNeeded => _tester2Store.CurrentTester2.need_update;

        public OverviewSystemViewModel(BLEStickStore bleStickStore, Tester2Store tester2Store, ContextStore contextStore)
        {
            _bleStickStore = bleStickStore;
            _tester2Store = tester2Store;
            _contextStore = contextStore;

            // Both subscriptions are removed in Dispose.
            _bleStickStore.CurrentBLEStickChanged += _bleStickStore_CurrentBLEStickChanged;
            _tester2Store.CurrentTester2Changed += _tester2Store_CurrentTester2Changed;
        }

        /// <summary>
        /// Must name every BLE stick property above; a name left out keeps a stale value on screen
        /// after the stick changes.
        /// </summary>
        private void _bleStickStore_CurrentBLEStickChanged()
        {
            OnPropertyChanged(nameof(IsBLEStickReady));
            OnPropertyChanged(nameof(BLEStickControllerVersion));
            OnPropertyChanged(nameof(BLEStickRadioVersion));
            OnPropertyChanged(nameof(IsBLEStickUpdateNeeded));
        }

        /// <summary>
        /// Must list every tester property above, for the same reason as the BLE stick handler.
        /// </summary>
        private void _tester2Store_CurrentTester2Changed()
        {
            OnPropertyChanged(nameof(IsTesterReady));
            OnPropertyChanged(nameof(TesterSerialNumber));
            OnPropertyChanged(nameof(TesterFirmwareVersion));
            OnPropertyChanged(nameof(TesterHardwareIndex));
            OnPropertyChanged(nameof(IsTesterUpdateNeeded));
        }

        public override void Dispose()
        {
            // Detached before base.Dispose: the stores' events hold references to this view model
            // and would keep it alive.
            _bleStickStore.CurrentBLEStickChanged -= _bleStickStore_CurrentBLEStickChanged;
            _tester2Store.CurrentTester2Changed -= _tester2Store_CurrentTester2Changed;

            base.Dispose();
        }
    }
}
