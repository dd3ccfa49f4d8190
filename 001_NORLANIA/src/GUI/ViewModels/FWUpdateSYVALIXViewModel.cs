/*
 * Drives a modal that updates firmware on a group of devices one after another and shows progress,
 * time estimates and failures to the bound view. Either start command (default firmware, or a ZIP
 * file the user picks) sets the start flag and runs updateCommand. updateCommand walks the store's
 * merged device list and awaits one UpdateFirmwareCommand per device on the shared
 * SYVALIXCommandHandler queue. The stop command only sets a flag, which the loop checks before
 * each device. The loop's finally block sets the done state, picks the result icon and raises the
 * notifications the buttons depend on. Dispose detaches the two singleton events subscribed in the
 * constructor.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace NORLANIA.GUI.ViewModels
{
    public class FWUpdateSYVALIXViewModel : ViewModelBase
    {
        // --- Fields ---
        private MergedPrilano2Store? _selectedPrilanoStore;
        private readonly ContextStore _contextStore;
        private INavigationService? _closeModalNavigationService;

        /// <summary>
        /// Total shown on the right of the progress text. It is set from the store's device count
        /// and lowered to the current progress when the user stops.
        /// </summary>
        private int _amountToBeUpdated;
        private int _currentProgress;
        /// <summary>
        /// Counted down just before each device starts, so it already excludes the device being
        /// updated. TimeLeftText is computed from it.
        /// </summary>
        private int _remainingDevices;

        private bool _stopRequested;
        private bool _allUpdatesDone;
        private bool _atLeastOneFailedUpdate;
        private bool _startFWUpdatePressed;

        // --- Properties ---
        public string UpdateStateIcon { get; private set; }
        public Brush UpdateStateIconForegroundColor { get; private set; }
        public ObservableCollection<string> FailedDevices { get; set; } = new();

        public bool IsStopRequested => _stopRequested;
        public bool IsStopButtonNotPressed => _stopButtonNotPressed;
        /// <summary>
        /// Starts true and is false only from a stop request until the update loop ends, which sets
        /// it back to true.
        /// </summary>
        private bool _stopButtonNotPressed = true;

        /// <summary>
        /// Visibility comes from two flags. Before start only the start button shows, during the
        /// run only stop, and after the loop finishes only close.
        /// </summary>
        public bool IsStopButtonVisible => !_allUpdatesDone && _startFWUpdatePressed;
        public bool IsCloseButtonVisible => _allUpdatesDone && _startFWUpdatePressed;
        public bool IsStartButtonVisible => !_startFWUpdatePressed;
        public bool IsStartButtonNotVisible => _startFWUpdatePressed;
        public bool IsAtLeastOneUpdatedFailed => _atLeastOneFailedUpdate;

        public string FWUpdateStateMessage => $"{_currentProgress} / {_amountToBeUpdated}";

        public string EstimatedTimeText
        {
            get
            {
                var singleDeviceUpdateTime = getDeviceFamilyUpdateTime();
                // Per-device time multiplied by the device count. For example, family 0 at 135 s
                // with 3 devices gives 405 s, shown as "Estimated Time: 6m 45s."; family 1 at 225
                // s with 20 devices gives 4500 s, shown with hours as 1h 15m 0s.
                var totalUpdateTime = TimeSpan.FromTicks(singleDeviceUpdateTime.Ticks * _amountToBeUpdated);

                return totalUpdateTime.Hours == 0
                    ? $"Estimated Time: {totalUpdateTime.Minutes}m {totalUpdateTime.Seconds}s."
                    : $"Estimated Time: {totalUpdateTime.Hours}h {totalUpdateTime.Minutes}m {totalUpdateTime.Seconds}s.";
            }
        }
        public string TimeLeftText
        {
            get
            {
                var singleDeviceUpdateTime = getDeviceFamilyUpdateTime();
                var totalUpdateTime = TimeSpan.FromTicks(singleDeviceUpdateTime.Ticks * _remainingDevices);

                // When no devices remain, the last device is still running, so the text falls back
                // to one device's duration instead of zero. For example, family 0 with 3 devices
                // gives 4m 30s while the first runs (2 remaining × 135 s) and 2m 15s during the
                // last.
                return _remainingDevices != 0
                    ? $"~{totalUpdateTime.Minutes}m {totalUpdateTime.Seconds}s left"
                    : $"~{singleDeviceUpdateTime.Minutes}m {singleDeviceUpdateTime.Seconds}s left";
            }
        }
        TimeSpan getDeviceFamilyUpdateTime()
        {
            // The family of the first entry in List sets the per-device duration for the whole
            // batch. Families other than 0 and 1 give zero, so both time texts then read 0m 0s.
            int deviceFamily = _selectedPrilanoStore.List[0].Family;
            switch (deviceFamily)
            {
                case 0: return TimeSpan.FromSeconds(135);
                case 1: return TimeSpan.FromSeconds(225);
                case 2:
                default: return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Reports whether the licensed setting CAN_SELECT_DEVICE_FW_FILE is enabled, which decides
        /// whether a custom firmware file can be chosen.
        /// </summary>
        public bool CanSelectFWFile => SettingsManager.IsSettingEnabled[LicensedSettings.CAN_SELECT_DEVICE_FW_FILE];

        // --- Commands ---
        public ICommand StopDeviceFWUpdateCommand { get; }
        public ICommand CloseDeviceFWUpdateCommand { get; }
        public ICommand StartDeviceFWUpdateCommand { get; }
        public ICommand StartCustomDeviceFWUpdateCommand { get; }

        // --- Constructor ---
        public FWUpdateSYVALIXViewModel(
            MergedPrilano2Store selectedPrilanoStore,
            ContextStore contextStore,
            INavigationService closeModalNavigationService)
        {
            _selectedPrilanoStore = selectedPrilanoStore;
            _contextStore = contextStore;
            _closeModalNavigationService = closeModalNavigationService;

            // Both counters start from List.Count, so the progress text reads 0 / N before the
            // start button is pressed.
            _amountToBeUpdated = _selectedPrilanoStore.List.Count;
            _remainingDevices = _amountToBeUpdated;

            // Initialize commands
            StopDeviceFWUpdateCommand = new ProxyCommand(StopDeviceFWUpdateCommandCallback);
            CloseDeviceFWUpdateCommand = new ProxyCommand(CloseDeviceFWUpdateCommandCallback);
            StartDeviceFWUpdateCommand = new ProxyCommand(StartDeviceFWUpdateCommandCallback);
            StartCustomDeviceFWUpdateCommand = new ProxyCommand(StartCustomDeviceFWUpdateCommandCallback);


            // Subscribe to events
            TranslationSource.Instance.PropertyChanged += OnCurrentTranslationSourceChanged;
            // amount_change from the command handler refreshes the progress text. Both
            // subscriptions are removed again in Dispose.
            SYVALIXCommandHandler.Instance.amount_change += OnMessageChanged;

            // Notify UI for initial states
            OnPropertyChanged(nameof(IsStopButtonNotPressed));
            OnPropertyChanged(nameof(FailedDevices));
            OnPropertyChanged(nameof(IsStopButtonVisible));
            OnPropertyChanged(nameof(IsCloseButtonVisible));
            OnPropertyChanged(nameof(IsAtLeastOneUpdatedFailed));
            OnPropertyChanged(nameof(UpdateStateIcon));
            OnPropertyChanged(nameof(IsStopRequested));
            OnPropertyChanged(nameof(UpdateStateIconForegroundColor));
            OnPropertyChanged(nameof(IsStartButtonVisible));
            OnPropertyChanged(nameof(IsStartButtonNotVisible));
        }

        // --- Command Callbacks ---

        private void StartCustomDeviceFWUpdateCommandCallback(object? obj)
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Title = "Select ZIP file",
                Filter = "ZIP files (*.zip)|*.zip" // Restrict to ZIP files
            };

            // Cancelling the file dialog leaves every flag unchanged, so the start buttons stay
            // available.
            var result = openFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                var selectedZipPath = openFileDialog.FileName;
                // The flags and notifications are raised before the first device starts, so the
                // start buttons are swapped for stop during the whole run.
                _startFWUpdatePressed = true;
                OnPropertyChanged(nameof(IsStartButtonVisible));
                OnPropertyChanged(nameof(IsStartButtonNotVisible));
                OnPropertyChanged(nameof(IsStopButtonVisible));
                OnPropertyChanged(nameof(IsCloseButtonVisible));

                updateCommand(selectedZipPath);
            }
        }

        private void OnCurrentTranslationSourceChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(EstimatedTimeText));
            OnPropertyChanged(nameof(TimeLeftText));
        }

        private void StartDeviceFWUpdateCommandCallback(object? obj)
        {
            _startFWUpdatePressed = true;
            OnPropertyChanged(nameof(IsStartButtonVisible));
            OnPropertyChanged(nameof(IsStartButtonNotVisible));
            OnPropertyChanged(nameof(IsStopButtonVisible));
            OnPropertyChanged(nameof(IsCloseButtonVisible));

            // No custom path is passed here, unlike the ZIP variant, which hands the selected file
            // to updateCommand.
            updateCommand(null);
        }
        /// <summary>
        /// Callers don't wait on this async void method, so the command returns at once. The await
        /// inside stops the next device from starting until the current enqueued command completes.
        /// </summary>
        private async void updateCommand(string? customPath = null)
        {
            try
            {
                foreach (var barry in _selectedPrilanoStore.Merged.List)
                {
                    // A stop request skips every remaining device, but the loop still runs to the
                    // end of the list before the finally block runs.
                    if (!_stopRequested)
                    {
                        // Update progress has to be displayed before the command is executed
                        if (_remainingDevices > 0)
                        {
                            _remainingDevices--;
                            _currentProgress++;
                            OnPropertyChanged(nameof(FWUpdateStateMessage));
                        }

                        // The callback adds the device's serial to FailedDevices through the UI
                        // dispatcher, so the bound collection changes on the UI thread. Devices
                        // with an empty serial are not listed and so do not affect the result
                        // icon.
                        var _updateFW = new UpdateFirmwareCommand(barry, _contextStore, false, customPath, () =>
                        {
                            if (!string.IsNullOrEmpty(barry.SerialNumber))
                            {
                                Application.Current.Dispatcher.Invoke(() => FailedDevices.Add(barry.SerialNumber));
                            }
                        });

                        await SYVALIXCommandHandler.Instance.Enqueue(_updateFW);

                        OnPropertyChanged(nameof(TimeLeftText));
                    }
                }
            }
            finally
            {
                // Runs whether the loop finished, was stopped or threw. It marks the run done,
                // clears the stop request and shows a green check or a red cancel icon depending
                // on whether any serial reached FailedDevices.
                _allUpdatesDone = true;
                _stopRequested = false;
                _stopButtonNotPressed = true;
                if (FailedDevices.Count == 0)
                {
                    UpdateStateIcon = "check_circle";
                    UpdateStateIconForegroundColor = Application.Current.Resources["FlatNephritis"] as SolidColorBrush;
                }
                else
                {
                    _atLeastOneFailedUpdate = true;
                    UpdateStateIcon = "cancel";
                    UpdateStateIconForegroundColor = Application.Current.Resources["FlatAlizarin"] as SolidColorBrush;
                }
                OnPropertyChanged(nameof(IsStopButtonNotPressed));
                OnPropertyChanged(nameof(FailedDevices));
                OnPropertyChanged(nameof(IsStopButtonVisible));
                OnPropertyChanged(nameof(IsCloseButtonVisible));
                OnPropertyChanged(nameof(IsAtLeastOneUpdatedFailed));
                OnPropertyChanged(nameof(UpdateStateIcon));
                OnPropertyChanged(nameof(IsStopRequested));
                OnPropertyChanged(nameof(UpdateStateIconForegroundColor));
            }
        }
        private void StopDeviceFWUpdateCommandCallback(object parameter)
        {
            // Freezing the total at the devices already started makes the text read, for example,
            // 2 / 2 when stopped during the second of five devices. The device in progress still
            // completes, because only the loop checks the flag.
            _amountToBeUpdated = _currentProgress;
            _stopRequested = true;
            _stopButtonNotPressed = false;
            OnPropertyChanged(nameof(IsStopButtonNotPressed));
            OnPropertyChanged(nameof(IsStopRequested));
            OnPropertyChanged(nameof(FWUpdateStateMessage));
            OnPropertyChanged(nameof(TimeLeftText));
        }

        private void CloseDeviceFWUpdateCommandCallback(object parameter)
        {
            // The failed list is emptied before the modal closes.
            FailedDevices.Clear();
            _closeModalNavigationService.Navigate();
        }

        // --- Event Handlers ---
        private void OnMessageChanged()
        {
            OnPropertyChanged(nameof(FWUpdateStateMessage));
        }

        // --- Dispose ---
        public override void Dispose()
        {
            // Both events belong to singletons. Without unsubscribing, they would keep this view
            // model reachable and keep raising notifications on it.
            TranslationSource.Instance.PropertyChanged -= OnCurrentTranslationSourceChanged;
            SYVALIXCommandHandler.Instance.amount_change -= OnMessageChanged;
            base.Dispose();
        }
    }
}
