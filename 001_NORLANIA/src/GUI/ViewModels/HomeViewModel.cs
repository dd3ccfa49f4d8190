/*
 * Runs the home screen's status panel for the Bluetooth stick and the tester, and decides whether
 * a function test may start. Its state comes from several stores, the HIDManager Dongle and Tester
 * connection flags, and the shared SYVALIXCommandHandler queue. Most bound flags are computed on
 * each read, so every event handler only raises PropertyChanged for the properties whose inputs it
 * touched. SetBLEVisuals and SetTesterVisuals choose an icon, a translated text and a brush from a
 * ladder of connection and init checks. Commands either enqueue work on the handler or set
 * configuration flags before navigation, and Dispose detaches every handler the constructor
 * attached.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.license;
using System;
using NORLANIA.Util;
using NORLANIA.Commands;
using NORLANIA.Stores;
using NORLANIA.HID.Commands;
using NORLANIA.HID;

namespace NORLANIA.GUI.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        /// Stores injected through the constructor; the getters below read them on every call and
        /// never cache their values.
        /// </summary>
        private BLEStickStore _bleStickStore;
        private Tester2Store _tester2Store;
        private LimitsStore _limitsStore;
        private TestStepStore _testStepStore;
        private ContextStore _contextStore;
        private Prilano2Store _prilano2Store;
        private NORLANIAConfigurationsStore _configurationsStore;

        public string BluetoothStickStateIcon {
            get; private set;
        }

        public string BluetoothStickStateText {
            get; private set;
        }

        public string BluetoothStickActionText {
            get; private set;
        }


        public Brush BLEForegroundColor {
            get; private set;
        }

        public string TesterStateIcon {
            get; private set;
        }

        public string TesterStateText {
            get; private set;
        }

        public string TesterActionText {
            get; private set;
        }

        public Brush TesterForegroundColor {
            get; private set;
        }

        public ICommand NavigateConnectDeviceCommand { get; }
        public ICommand ScanDeviceCommand { get; }
        public ICommand ConnectDeviceCommand { get; }
        public ICommand SetNextTestStepVisibleCommand { get; }
        public ICommand StartFunctionTestCommand { get; }
        public ICommand RefreshAmbientCommand { get; }

        /// <summary>
        /// True only when the settings mark a tester as available, and then only if hiding is off
        /// or the tester is connected right now. For example, tester_available true,
        /// hide_tester_when_not_connected true and a disconnected tester give false.
        /// </summary>
        public bool TesterConnectedAtLeastOnce => 
            _contextStore.Settings.tester_available && 
            (!_contextStore.Settings.hide_tester_when_not_connected || HIDManager.Tester.Connected);

        /// <summary>
        /// Every one of the nine blockers must be false. The device list and the command queue must
        /// be empty, and no ambient read may be running. The three light and noise limit checks
        /// only count while IsRefreshButtonEnabled holds, but a noise reading of exactly zero
        /// blocks even when the tester is disconnected.
        /// </summary>
        public bool IsFunctionTestAllowed =>
                    !IsAmbientLightTooDark 
                    && !IsAmbientLightTooBright
                    && !IsAmbientNoiseTooLoud
                    && !IsAmbientNoiseMicrophoneNOK
                    && !IsDongleNotReady
                    && !IsTesterNotReady
                    && !IsRefreshIconVisible
                    && !IsDeviceListNotEmpty
                    && !IsTaskQueueNotEmpty;

        /// <summary>
        /// Shown only when the test is blocked for a reason other than an ambient read in progress.
        /// </summary>
        public bool IsFunctionTestNotAllowedTooltipVisible =>
            !IsFunctionTestAllowed && !IsRefreshIconVisible;

        public bool IsRefreshIconVisible =>
            HIDManager.Tester.Connected && _tester2Store.CurrentTester2.IsReadingAmbient;

        public bool IsRefreshButtonEnabled =>
            HIDManager.Tester.Connected && !_tester2Store.CurrentTester2.IsReadingAmbient;

        /// <summary>
        /// Reduces to !(Connected &amp;&amp; IsReadingAmbient), the exact complement of
        /// IsRefreshIconVisible, so the button and the icon always swap places.
        /// </summary>
        public bool IsRefreshButtonVisible =>
            !HIDManager.Tester.Connected || (HIDManager.Tester.Connected && !_tester2Store.CurrentTester2.IsReadingAmbient);

        public bool IsRefreshAmbientAllowed =>
            _tester2Store.CurrentTester2.init_ok;

        public bool IsDongleReady =>
            _bleStickStore.CurrentBLEStick.init_ok;

        public bool IsDongleNotReady =>
            !_bleStickStore.CurrentBLEStick.init_ok;

        public bool IsTesterReady =>
            _tester2Store.CurrentTester2.init_ok;

        public bool IsTesterNotReady =>
            !_tester2Store.CurrentTester2.init_ok;

        /// <summary>
        /// The lower bound is inclusive: with a minimum of 50, a reading of 50 already counts as
        /// too dark. Gating on IsRefreshButtonEnabled makes the check false while the tester is
        /// disconnected or a refresh is running.
        /// </summary>
        public bool IsAmbientLightTooDark =>
            _tester2Store.CurrentTester2.AmbientLight <= _limitsStore.CurrentLimits.LightSensorEnvironmentTestEntryValueMin && IsRefreshButtonEnabled;

        /// <summary>
        /// Inclusive upper bound, checked against LightSensorEnvironmentValueMax rather than an
        /// entry value.
        /// </summary>
        public bool IsAmbientLightTooBright =>
            _tester2Store.CurrentTester2.AmbientLight >= _limitsStore.CurrentLimits.LightSensorEnvironmentValueMax && IsRefreshButtonEnabled;

        /// <summary>
        /// Noise at or above SpeakerTestEntryValueMin counts as too loud, and that limit is used
        /// here as an upper bound.
        /// </summary>
        public bool IsAmbientNoiseTooLoud =>
            _tester2Store.CurrentTester2.AmbientNoise >= _limitsStore.CurrentLimits.SpeakerTestEntryValueMin && IsRefreshButtonEnabled;

        /// <summary>
        /// A noise reading of exactly zero is treated as a microphone fault. It is not gated by the
        /// connection state.
        /// </summary>
        public bool IsAmbientNoiseMicrophoneNOK =>
            _tester2Store.CurrentTester2.AmbientNoise == 0;

        /// <summary>
        /// Any entry in the Prilano2 list blocks the function test.
        /// </summary>
        public bool IsDeviceListNotEmpty =>
            _prilano2Store.List.Count != 0;

        public bool IsTaskQueueNotEmpty
        {
            get
            {
                // While an ambient read is shown, the queue holds the RefreshAmbientTesterCommand.
                // Reporting false here leaves that case to IsRefreshIconVisible alone.
                if (IsRefreshIconVisible)
                {
                    return false;
                }
                return SYVALIXCommandHandler.Instance.Count != 0;
            }
        }

        /// <summary>
        /// Fields are assigned before SetBLEVisuals and SetTesterVisuals run, because both read the
        /// stores. The visuals are computed once before any event is subscribed, so the first
        /// binding pass already sees values.
        /// </summary>
        public HomeViewModel(
            BLEStickStore bleStickStore,
            Tester2Store tester2Store,
            LimitsStore limitsStore,
            TestStepStore testStepStore,
            ContextStore contextStore,
            Prilano2Store prilano2Store,
            NORLANIAConfigurationsStore norlaniaConfigurationsStore,
            INavigationService deviceSettingsNavigationService,
            INavigationService functionTestNavigationService)
        {
            _bleStickStore = bleStickStore;
            _tester2Store = tester2Store;
            _limitsStore = limitsStore;
            _testStepStore = testStepStore;
            _contextStore = contextStore;
            _prilano2Store = prilano2Store;
            _configurationsStore = norlaniaConfigurationsStore;

            NavigateConnectDeviceCommand = new ProxyCommand(NavigateConnectDeviceCommandCallback);
            ScanDeviceCommand = new ProxyCommand(ScanDeviceCommandCallback);
            // Combines three commands in this order: switch the configuration to add-devices mode,
            // navigate to the device settings view, then start a BLE scan.
            ConnectDeviceCommand = new MultiCommandCommand(NavigateConnectDeviceCommand, new NavigateCommand(deviceSettingsNavigationService), ScanDeviceCommand);
            // Restarts the test steps, then navigates to the function test view.
            StartFunctionTestCommand = new MultiCommandCommand(new ProxyCommand(StartFunctionTestCommandCallback), new NavigateCommand(functionTestNavigationService));
            RefreshAmbientCommand = new ProxyCommand(RefreshAmbientCommandCallback);


            SetBLEVisuals();
            SetTesterVisuals();

            // The connection events pass a bool, but the handlers ignore it and re-read HIDManager
            // state.
            HIDManager.Dongle.connectedChanged += OnCurrentBluetoothStickStateChanged;
            HIDManager.Tester.connectedChanged += OnCurrentTesterStateChanged;

            // Any translation change re-fetches the state texts in the new language.
            TranslationSource.Instance.PropertyChanged += OnCurrentTranslationSourceChanged;

            _tester2Store.CurrentTester2Changed += _tester2Store_CurrentTester2Changed;
            _bleStickStore.CurrentBLEStickChanged += _bleStickStore_CurrentBLEStickChanged;
            _prilano2Store.CurrentPrilano2Changed += _prilano2Store_CurrentPrilano2Changed;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
            // Fires when the command queue size changes, which feeds IsTaskQueueNotEmpty.
            SYVALIXCommandHandler.Instance.amount_change += Instance_amount_change;
        }

        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(TesterConnectedAtLeastOnce));
        }

        private void _prilano2Store_CurrentPrilano2Changed()
        {
            OnPropertyChanged(nameof(IsDeviceListNotEmpty));
            OnPropertyChanged(nameof(IsFunctionTestAllowed));
            OnPropertyChanged(nameof(IsFunctionTestNotAllowedTooltipVisible));
        }

        private void Instance_amount_change()
        {
            OnPropertyChanged(nameof(IsTaskQueueNotEmpty));
            OnPropertyChanged(nameof(IsFunctionTestAllowed));
            OnPropertyChanged(nameof(IsFunctionTestNotAllowedTooltipVisible));
        }

        /// <summary>
        /// SetTesterVisuals runs first and reads the ambient flags itself. After it, every property
        /// derived from CurrentTester2 is re-announced.
        /// </summary>
        private void _tester2Store_CurrentTester2Changed()
        {
            SetTesterVisuals();
            OnPropertyChanged(nameof(IsTesterReady));
            OnPropertyChanged(nameof(IsTesterNotReady));
            OnPropertyChanged(nameof(IsRefreshAmbientAllowed));
            OnPropertyChanged(nameof(IsRefreshIconVisible));
            OnPropertyChanged(nameof(IsRefreshButtonEnabled));
            OnPropertyChanged(nameof(IsRefreshButtonVisible));
            OnPropertyChanged(nameof(IsAmbientLightTooDark));
            OnPropertyChanged(nameof(IsAmbientLightTooBright));
            OnPropertyChanged(nameof(IsAmbientNoiseTooLoud));
            OnPropertyChanged(nameof(IsAmbientNoiseMicrophoneNOK));
            OnPropertyChanged(nameof(IsFunctionTestAllowed));
            OnPropertyChanged(nameof(IsFunctionTestNotAllowedTooltipVisible));
        }

        private void _bleStickStore_CurrentBLEStickChanged()
        {
            SetBLEVisuals();
            OnPropertyChanged(nameof(IsDongleReady));
            OnPropertyChanged(nameof(IsDongleNotReady));
            OnPropertyChanged(nameof(IsFunctionTestAllowed));
            OnPropertyChanged(nameof(IsFunctionTestNotAllowedTooltipVisible));
        }

        /// <summary>
        /// Moves the shared configuration from view-settings mode into add-devices mode.
        /// ConnectDeviceCommand runs this before navigating to the device settings view.
        /// </summary>
        private void NavigateConnectDeviceCommandCallback(object obj)
        {
            _configurationsStore.CurrentNORLANIAConfigurations.IsDeviceViewSettingsMode = false;
            _configurationsStore.CurrentNORLANIAConfigurations.IsAddDevicesMode = true;
        }

        private void RefreshAmbientCommandCallback(object parameter)
        {
            // The guard stops a second refresh from being queued while one is already pending.
            if (!_tester2Store.CurrentTester2.IsReadingAmbient)
            {
                _tester2Store.CurrentTester2.IsReadingAmbient = true;
                // The read is marked as running and published through the store before the command
                // is enqueued, so the flag is already set when the command is queued.
                _tester2Store.Update();

                SYVALIXCommandHandler.Instance.Enqueue(new RefreshAmbientTesterCommand(_tester2Store));
            }
        }

        /// <summary>
        /// Repeats the text-selecting ladders of SetBLEVisuals and SetTesterVisuals but updates
        /// only the two state strings. Icons and brushes do not depend on the language. The action
        /// texts keep their earlier translation until the next Set...Visuals call.
        /// </summary>
        private void OnCurrentTranslationSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            //Bluetooth stick
            if (HIDManager.Dongle.Connected && _bleStickStore.CurrentBLEStick.init_ok)
            {
                BluetoothStickStateText = TranslationSource.Instance["xg038_ready"];
            }
            else if (HIDManager.Dongle.Connected && !_bleStickStore.CurrentBLEStick.init_ok)
            {
                BluetoothStickStateText = TranslationSource.Instance["xg030_connected"];
            }
            else
            {
                BluetoothStickStateText = TranslationSource.Instance["xg031_not_connected"];
            }

            //Tester
            if (HIDManager.Tester.Connected && _tester2Store.CurrentTester2.init_ok
                    && !IsAmbientLightTooDark
                    && !IsAmbientLightTooBright
                    && !IsAmbientNoiseTooLoud
                    && !IsAmbientNoiseMicrophoneNOK
                    && !IsRefreshIconVisible)
            {
                TesterStateText = TranslationSource.Instance["xg038_ready"];
            }
            else if ((HIDManager.Tester.Connected && _tester2Store.CurrentTester2.init_ok && IsRefreshIconVisible) || (HIDManager.Tester.Connected && _tester2Store.CurrentTester2.init_ok 
                && (IsAmbientLightTooDark || IsAmbientLightTooBright || IsAmbientNoiseTooLoud || IsAmbientNoiseMicrophoneNOK)))
            {
                TesterStateText = TranslationSource.Instance["xg039_refresh_ambient"];
            }
            else if (HIDManager.Tester.Connected && !_tester2Store.CurrentTester2.init_ok)
            {
                TesterStateText = TranslationSource.Instance["xg030_connected"];
            }
            else
            {
                TesterStateText = TranslationSource.Instance["xg031_not_connected"];
            }

            OnPropertyChanged(nameof(BluetoothStickStateText));
            OnPropertyChanged(nameof(TesterStateText));
        }

        /// <summary>
        /// The connected argument is unused; SetBLEVisuals reads HIDManager.Dongle.Connected
        /// directly.
        /// </summary>
        private void OnCurrentBluetoothStickStateChanged(bool connected)
        {
            SetBLEVisuals();
            OnPropertyChanged(nameof(IsDongleReady));
            OnPropertyChanged(nameof(IsDongleNotReady));
            OnPropertyChanged(nameof(IsFunctionTestAllowed));
            OnPropertyChanged(nameof(IsFunctionTestNotAllowedTooltipVisible));
        }

        /// <summary>
        /// Also re-announces TesterConnectedAtLeastOnce and IsTaskQueueNotEmpty, since both read
        /// Tester.Connected directly or through IsRefreshIconVisible.
        /// </summary>
        private void OnCurrentTesterStateChanged(bool connected)
        {
            SetTesterVisuals();
            OnPropertyChanged(nameof(IsRefreshIconVisible));
            OnPropertyChanged(nameof(IsRefreshButtonEnabled));
            OnPropertyChanged(nameof(IsRefreshButtonVisible));
            OnPropertyChanged(nameof(TesterConnectedAtLeastOnce));
            OnPropertyChanged(nameof(IsAmbientLightTooDark));
            OnPropertyChanged(nameof(IsAmbientLightTooBright));
            OnPropertyChanged(nameof(IsAmbientNoiseTooLoud));
            OnPropertyChanged(nameof(IsTaskQueueNotEmpty));
            OnPropertyChanged(nameof(IsFunctionTestAllowed));
            OnPropertyChanged(nameof(IsFunctionTestNotAllowedTooltipVisible));
        }

        private void SetBLEVisuals()
        {
            // Three states: connected and initialised, connected only, or neither. The `as` cast
            // yields null when a resource is not a SolidColorBrush.
            if (HIDManager.Dongle.Connected && _bleStickStore.CurrentBLEStick.init_ok)
            {
                BluetoothStickStateIcon = "check_circle";
                BluetoothStickStateText = TranslationSource.Instance["xg038_ready"];
                BLEForegroundColor = Application.Current.Resources["FlatNephritis"] as SolidColorBrush;
            }
            else if (HIDManager.Dongle.Connected && !_bleStickStore.CurrentBLEStick.init_ok)
            {
                BluetoothStickStateIcon = "offline_pin";
                BluetoothStickStateText = TranslationSource.Instance["xg030_connected"];
                BLEForegroundColor = Application.Current.Resources["ZennebexOrange"] as SolidColorBrush;
            }
            else
            {
                BluetoothStickStateIcon = "cancel";
                BluetoothStickStateText = TranslationSource.Instance["xg031_not_connected"];
                BLEForegroundColor = Application.Current.Resources["FlatAlizarin"] as SolidColorBrush;
            }

            // The action text depends only on need_update, not on the connection state.
            if (_bleStickStore.CurrentBLEStick.need_update)
            { 
                BluetoothStickActionText = TranslationSource.Instance["xm106_update_required"];
            }
            else
            {
                BluetoothStickActionText = "";
            }
             
            OnPropertyChanged(nameof(BluetoothStickStateIcon));
            OnPropertyChanged(nameof(BluetoothStickStateText));
            OnPropertyChanged(nameof(BLEForegroundColor));
            OnPropertyChanged(nameof(BluetoothStickActionText));
        }

        private void SetTesterVisuals()
        {
            // Ready needs a connected, initialised tester with no ambient problem and no read
            // running. For example, a connected, initialised tester whose light reading is below
            // the minimum, with no read running, falls to the next branch. While a read runs, the
            // gated ambient flags are false but IsRefreshIconVisible is true, which also selects
            // the next branch.
            if (HIDManager.Tester.Connected && _tester2Store.CurrentTester2.init_ok
                && !IsAmbientLightTooDark
                && !IsAmbientLightTooBright
                && !IsAmbientNoiseTooLoud
                && !IsAmbientNoiseMicrophoneNOK
                && !IsRefreshIconVisible)
            {
                TesterStateIcon = "check_circle";
                TesterStateText = TranslationSource.Instance["xg038_ready"];
                TesterForegroundColor = Application.Current.Resources["FlatNephritis"] as SolidColorBrush;
            }
            else if((HIDManager.Tester.Connected && _tester2Store.CurrentTester2.init_ok && IsRefreshIconVisible) || (HIDManager.Tester.Connected && _tester2Store.CurrentTester2.init_ok
                    && (IsAmbientLightTooDark || IsAmbientLightTooBright || IsAmbientNoiseTooLoud || IsAmbientNoiseMicrophoneNOK)))
            {
                TesterStateIcon = "change_circle";
                TesterStateText = TranslationSource.Instance["xg039_refresh_ambient"];
                TesterForegroundColor = Application.Current.Resources["ZennebexOrange"] as SolidColorBrush;
            }
            else if (HIDManager.Tester.Connected && !_tester2Store.CurrentTester2.init_ok)
            {
                // Also re-announces TesterConnectedAtLeastOnce in this connected-but-uninitialised
                // case.
                OnPropertyChanged(nameof(TesterConnectedAtLeastOnce));
                TesterStateIcon = "offline_pin";
                TesterStateText = TranslationSource.Instance["xg030_connected"];
                TesterForegroundColor = Application.Current.Resources["ZennebexOrange"] as SolidColorBrush;
            }
            else
            {
                TesterStateIcon = "cancel";
                TesterStateText = TranslationSource.Instance["xg031_not_connected"];
                TesterForegroundColor = Application.Current.Resources["FlatAlizarin"] as SolidColorBrush;
            }

            if(_tester2Store.CurrentTester2.need_update)
            {
                TesterActionText = TranslationSource.Instance["xm106_update_required"];
            }
            else
            {
                TesterActionText = "";
            }

            OnPropertyChanged(nameof(TesterStateIcon));
            OnPropertyChanged(nameof(TesterStateText));
            OnPropertyChanged(nameof(TesterForegroundColor));
            OnPropertyChanged(nameof(TesterActionText));
        }

        /// <summary>
        /// The method is async void, so the try/catch discards any exception from the enqueue or
        /// the awaited command instead of letting it escape the method.
        /// </summary>
        public async void ScanDeviceCommandCallback(object parameter)
        {
            Console.WriteLine("Scan device started");
            try
            {
                await SYVALIXCommandHandler.Instance.Enqueue(new EnableBLEStickCommand(true));
            }
            catch { }
            
        }

        /// <summary>
        /// StartFunctionTestCommand runs this before its navigation step.
        /// </summary>
        public void StartFunctionTestCommandCallback(object parameter)
        {
            _testStepStore.RestartFunctionTest();
        }

        /// <summary>
        /// HIDManager, TranslationSource.Instance and SYVALIXCommandHandler.Instance are shared and
        /// live longer than this view model. Without these removals, their handlers would keep the
        /// instance alive and keep raising notifications.
        /// </summary>
        public override void Dispose()
        {
            HIDManager.Dongle.connectedChanged -= OnCurrentBluetoothStickStateChanged;
            HIDManager.Tester.connectedChanged -= OnCurrentTesterStateChanged;
            TranslationSource.Instance.PropertyChanged -= OnCurrentTranslationSourceChanged;
            _tester2Store.CurrentTester2Changed -= _tester2Store_CurrentTester2Changed;
            _bleStickStore.CurrentBLEStickChanged -= _bleStickStore_CurrentBLEStickChanged;
            _prilano2Store.CurrentPrilano2Changed -= _prilano2Store_CurrentPrilano2Changed;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            SYVALIXCommandHandler.Instance.amount_change -= Instance_amount_change;
            base.Dispose();
        }

    }
}
