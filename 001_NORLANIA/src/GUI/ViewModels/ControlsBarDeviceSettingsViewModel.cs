/*
 * Drives the settings toolbar for the devices selected in the merged store. It exposes enable and
 * visibility flags and five commands: apply pending changes, load and save settings as JSON,
 * factory reset, and undo. Apply and factory reset each queue command groups per device on the
 * shared SYVALIXCommandHandler. Each then awaits a zero-length DelayCommand queued behind those
 * groups and calls Revert on the merged store. Two "finished" flags block the other buttons while
 * that runs. A change counter, recomputed on every OnChanged event of the merged store, drives the
 * Apply and Undo buttons and the counter badge. The constructor subscribes to the store events and
 * Dispose removes those handlers.
 */
using NORLANIA.FileHandling;
using NORLANIA.GUI.Commands;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using NORLANIA.Versioning;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// View model for the device-settings toolbar; it holds no device data of its own and reads
    /// everything from the merged store and the BLE stick store.
    /// </summary>
    public class ControlsBarDeviceSettingsViewModel : ViewModelBase
    {
        private readonly MergedPrilano2Store _merged;
        private readonly BLEStickStore _bleStickStore;
        private readonly ContextStore _contextStore;
        /// <summary>
        /// Both the apply and reset callbacks clear both flags, so neither command can start while
        /// the other is still waiting on the queue.
        /// </summary>
        private bool _factoryResetCommandFinished = true;
        private bool _applyChangesCommandFinsished = true;

        /// <summary>
        /// One per changed merged field, plus one each for a pending Image or Owner; zero disables
        /// Apply, hides Undo and hides the counter badge.
        /// </summary>
        private int _mergedChangeCounter;

        public ICommand ApplyChangesCommand { get; }
        public ICommand LoadDeviceSettingsCommand { get; }
        public ICommand SaveDeviceSettingsCommand { get; }
        public ICommand FactoryResetCommand { get; }
        public ICommand UndoAllCommand { get; }

        /// <summary>
        /// Reset needs an initialised BLE stick, supported firmware versions, no running apply or
        /// reset, and ready status icons.
        /// </summary>
        public bool IsFactoryResetEnabled => 
            _bleStickStore.CurrentBLEStick.init_ok 
            && DeviceInfoAndFWChecker.are_versions_supported(_merged) 
            && _factoryResetCommandFinished 
            && _merged.AreAllPrilanoStatusIconReady();

        /// <summary>
        /// Same gates as factory reset, plus at least one pending change, because there is nothing
        /// to write when the counter is 0.
        /// </summary>
        public bool IsApplyChangesEnabled => 
            _bleStickStore.CurrentBLEStick.init_ok 
            && DeviceInfoAndFWChecker.are_versions_supported(_merged) 
            && _applyChangesCommandFinsished 
            && _mergedChangeCounter != 0 
            && _merged.AreAllPrilanoStatusIconReady();

        /// <summary>
        /// Loading only edits the merged store and never talks to a device, so init_ok of the BLE
        /// stick is not checked here.
        /// </summary>
        public bool IsLoadButtonEnabled => 
            DeviceInfoAndFWChecker.are_versions_supported(_merged) 
            && _applyChangesCommandFinsished 
            && _factoryResetCommandFinished 
                && _merged.AreAllPrilanoStatusIconReady();

        /// <summary>
        /// Saving also requires every loadable value to be defined, so that a multi-device
        /// selection with differing values cannot be written to a file.
        /// </summary>
        public bool IsSaveButtonEnabled => 
            DeviceInfoAndFWChecker.are_versions_supported(_merged) 
            && _applyChangesCommandFinsished 
            && _factoryResetCommandFinished 
                && _merged.AreAllPrilanoStatusIconReady() 
                && are_all_loadable_values_defined();

        public bool IsUndoButtonVisible =>
            _applyChangesCommandFinsished
                && _factoryResetCommandFinished
                && _mergedChangeCounter != 0
                && _merged.AreAllPrilanoStatusIconReady();

        public int MergedChangeCounter => _mergedChangeCounter;
        public bool IsMergedChangeCounterVisible => _mergedChangeCounter != 0;

        public ControlsBarDeviceSettingsViewModel (MergedPrilano2Store userSettingsPrilanoStore, BLEStickStore bleStickStore, ContextStore contextStore)
        {
            _merged = userSettingsPrilanoStore;
            _bleStickStore = bleStickStore;
            _contextStore = contextStore;

            ApplyChangesCommand = new ProxyCommand(ApplyChangesCommandCallback);
            LoadDeviceSettingsCommand = new ProxyCommand(LoadDeviceSettingsCommandCallback);
            SaveDeviceSettingsCommand = new ProxyCommand(SaveDeviceSettingsCommandCallback);
            FactoryResetCommand = new ProxyCommand(FactoryResetCommandCallback);
            UndoAllCommand = new ProxyCommand(UndoAllCommandCallback);

            // These handlers keep the store alive-linked to this instance until Dispose removes
            // them.
            _merged.OnChanged += MergedChanged;
            _bleStickStore.CurrentBLEStickChanged += _bleStickStore_CurrentBLEStickChanged;
        }

        /// <summary>
        /// Only Apply and Factory reset read init_ok, so those are the only two flags refreshed
        /// when the stick changes.
        /// </summary>
        private void _bleStickStore_CurrentBLEStickChanged ()
        {
            OnPropertyChanged (nameof (IsApplyChangesEnabled));
            OnPropertyChanged (nameof (IsFactoryResetEnabled));
        }

        public override void Dispose ()
        {
            _merged.OnChanged -= MergedChanged;
            _bleStickStore.CurrentBLEStickChanged -= _bleStickStore_CurrentBLEStickChanged;
            base.Dispose();
        }

        /// <summary>
        /// Async void so the command can fire and forget; the flags are cleared and announced
        /// before any device work is queued, so the buttons grey out at once.
        /// </summary>
        public async void ApplyChangesCommandCallback(object parameter)
        {
            _applyChangesCommandFinsished = false;
            _factoryResetCommandFinished = false;
            OnPropertyChanged(nameof(IsApplyChangesEnabled));
            OnPropertyChanged(nameof(IsFactoryResetEnabled));
            OnPropertyChanged(nameof(IsLoadButtonEnabled));
            OnPropertyChanged(nameof(IsSaveButtonEnabled));
            OnPropertyChanged(nameof(IsUndoButtonVisible));
            // Only enqueues the per-device groups; it does not wait for them.
            apply_all_changes();
            // This zero-delay command sits behind the groups just queued; awaiting it delays the
            // steps below until the handler completes it.
            await SYVALIXCommandHandler.Instance.Enqueue(new DelayCommand(0));
            // Called only after that await.
            _merged.Revert();
            _applyChangesCommandFinsished = true;
            _factoryResetCommandFinished = true;
            OnPropertyChanged(nameof(IsApplyChangesEnabled));
            OnPropertyChanged(nameof(IsFactoryResetEnabled));
            OnPropertyChanged(nameof(IsLoadButtonEnabled));
            OnPropertyChanged(nameof(IsSaveButtonEnabled));
            OnPropertyChanged(nameof(IsUndoButtonVisible));

        }

        /// <summary>
        /// Reads a settings file chosen by the user and merges it into the pending edits; nothing
        /// is sent to a device until Apply runs.
        /// </summary>
        public void LoadDeviceSettingsCommandCallback(object parameter)
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "JSON Files (*.json)|*.json|All Files (*.*)|*.*",
                FileName = "prilano_settings.json",
                InitialDirectory = _contextStore.prilano_settings_path
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    string contents = File.ReadAllText(openFileDialog.FileName);
                    Prilano2File read_barry = Prilano2File.fromJson(contents);
                    // A null Owner or Image in the file leaves the current pending value as it was
                    // instead of clearing it.
                    if (read_barry.Owner != null)
                    {
                        _merged.Owner = read_barry.Owner;
                    }
                    if (read_barry.Image != null)
                    {
                        _merged.Image = read_barry.Image;
                    }
                    // Whether the inventory number is also taken from the file depends on the
                    // allow_inventory_number_read setting.
                    _merged.Merged.MimicDevice(read_barry.Barry, _contextStore.Settings.allow_inventory_number_read);
                    // Raises the store's change notification, which in turn reruns
                    // count_merged_changes through MergedChanged.
                    _merged.OnManualUpdateWhenChanged();
                }
                catch (Exception)
                {
                    // Any failure while reading or parsing the file ends up here and is shown only
                    // as a translated error box.
                    MessageBox.Show(TranslationSource.Instance["xd151_file_read_error"], TranslationSource.Instance["xg073_import_error"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// The guard repeats IsSaveButtonEnabled's last check, so calling the command in any other
        /// way with undefined values does nothing.
        /// </summary>
        public void SaveDeviceSettingsCommandCallback(object parameter)
        {
            if (are_all_loadable_values_defined())
            {
                // The file content is built from a snapshot before the dialog opens, so edits made
                // while the dialog is shown are not included.
                var file = new Prilano2File(_merged.Merged.get_snapshot());
                file.Owner = _merged.Owner;
                file.Image = _merged.Image;
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "JSON Files (*.json)|*.json|All Files (*.*)|*.*",
                    FileName = "prilano_settings.json",
                    InitialDirectory = _contextStore.prilano_settings_path
                };

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var file_path = saveFileDialog.FileName;
                    var data = file.toJson();
                    try
                    {
                        File.WriteAllText(file_path, data);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        MessageBox.Show(ex.Message, TranslationSource.Instance["xg071_warning"], MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation first; on No, nothing changes and no flags are touched.
        /// </summary>
        public async void FactoryResetCommandCallback(object parameter)
        {
            if (MessageBox.Show(TranslationSource.Instance["xd101_factory_settings_check_msg"], TranslationSource.Instance["xg071_warning"], MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                _factoryResetCommandFinished = false;
                _applyChangesCommandFinsished = false;
                OnPropertyChanged(nameof(IsFactoryResetEnabled));
                OnPropertyChanged(nameof(IsApplyChangesEnabled));
                OnPropertyChanged(nameof(IsLoadButtonEnabled));
                OnPropertyChanged(nameof(IsSaveButtonEnabled));
                OnPropertyChanged(nameof(IsUndoButtonVisible));
                // Queues a connect, reset and restart group for each selected device.
                factory_reset();
                await SYVALIXCommandHandler.Instance.Enqueue(new DelayCommand(0));
                // Runs after the awaited zero-delay command, just as in
                // ApplyChangesCommandCallback.
                _merged.Revert();
                _factoryResetCommandFinished = true;
                _applyChangesCommandFinsished = true;
                OnPropertyChanged(nameof(IsFactoryResetEnabled));
                OnPropertyChanged(nameof(IsApplyChangesEnabled));
                OnPropertyChanged(nameof(IsLoadButtonEnabled));
                OnPropertyChanged(nameof(IsSaveButtonEnabled));
                OnPropertyChanged(nameof(IsUndoButtonVisible));
            }
        }

        /// <summary>
        /// Clears the pending startup image and owner before Revert, so the counter loses those two
        /// entries as well.
        /// </summary>
        public void UndoAllCommandCallback(object parameter)
        {
            _merged.Image = null;
            _merged.Owner = null;
            _merged.Revert();
        }

        /// <summary>
        /// Takes one copy and one snapshot before the loop, so every selected device is written
        /// from the same state even if the store changes while commands are queued.
        /// </summary>
        private void apply_all_changes ()
        {
            var mergedCopy = _merged.Merged.get_copy();
            var merged_snapshot = _merged.Merged.get_snapshot();
            var _localImage = _merged.Image;
            var _localOwner = _merged.Owner;

            foreach (var barry in mergedCopy.List)
            {
                // Set per device before its commands are built, so devices with different firmware
                // each get their own version.
                StartupImageMarginRule.SetVersion(barry.FirmwareVersionWithSVN);
                var group_command = new CommandGroup(0);
                // The group, which holds the write and any picture upload, is retried up to 3
                // times.
                group_command.Retrys(3);
                group_command.Add(new WriteAllChangesCommand(barry, merged_snapshot, mergedCopy));

                bool need_to_restart = false;
                // A startup-picture upload and a restart are added only when an owner or an image
                // is pending.
                if (_localOwner != null || _localImage != null)
                {
                    var new_localImage = _localImage;
                    var new_localOwner = _localOwner;

                    // CLEAR_INSTANCE is matched by reference and turned into null before it
                    // reaches the upload command.
                    if (_localImage == SyvalixImageInfo.CLEAR_INSTANCE)
                        new_localImage = null;
                    if (_localOwner == SyvalixImageInfo.CLEAR_INSTANCE)
                        new_localOwner = null;

                    // Only major and minor are compared, so any 4.0 build matches. Example:
                    // firmware 4.0.x with an image but no owner gets a default owner text; 4.1
                    // with the same input keeps a null owner.
                    var version_4_0 = new BarryVersion(4, 0);
                    if (new_localOwner == null && new_localImage != null && barry.FirmwareVersionWithSVN.Major == version_4_0.Major && barry.FirmwareVersionWithSVN.Minor == version_4_0.Minor)
                    {
                        new_localOwner = new SyvalixImageInfo();
                        new_localOwner.Text = "Prilano S2\r\n";
                    }
                    group_command.Add(new LoadStartupPictureDoubleCommand(barry, new_localImage, new_localOwner));
                    need_to_restart = true;
                }
                SYVALIXCommandHandler.Instance.Enqueue(group_command);
                // A device restarts after a picture upload or an inventory number change;
                // otherwise it is reconnected and read back. Both are queued after the write
                // group.
                if (need_to_restart || mergedCopy.InventoryNumber.Changed)
                {
                    SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new RestartDeviceCommand(barry)).Retrys(3));
                }
                else
                {
                    SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup(0).Add(new ConnectToAndReadAllCommand(barry)).Retrys(3));
                }

                // Not awaited. It saves the original owner and image, including any CLEAR_INSTANCE
                // values, not the null-translated ones.
                System.Threading.Tasks.Task.Run(() =>
                {
                    var file = new PrilanoStartupInfoFile(_localOwner, _localImage, barry);
                    file.save_full_automatic();
                });
            }
        }

        /// <summary>
        /// Unlike apply, this iterates the live merged list; each device gets connect, reset user
        /// data and restart in one group retried up to 3 times.
        /// </summary>
        private void factory_reset()
        {
            foreach (var barry in _merged.Merged.List)
            {
                var group_command = new CommandGroup(0);
                group_command.Retrys(3);
                group_command.Add(new ConnectToBeaconCommand(barry));
                group_command.Add(new ResetUserDataCommand());
                group_command.Add(new RestartDeviceCommand(barry));
                SYVALIXCommandHandler.Instance.Enqueue(group_command);
            }
        }

        /// <summary>
        /// A single selected device always passes. With several, each listed field must be Defined
        /// across the selection. With none, both branches fail and it returns false.
        /// </summary>
        private bool are_all_loadable_values_defined()
        {
            if (_merged.Merged.List.Count == 1)
                return true;
            if (_merged.Merged.List.Count > 1
                && _merged.Merged.Language.Defined
                && _merged.Merged.ProSearch.Defined
                && _merged.Merged.AudioGuidance.Defined
                && _merged.Merged.FineSearchGuidance.Defined
                && _merged.Merged.ProCheck.Defined
                && _merged.Merged.AutoRevertSearchToSend.Defined
                && _merged.Merged.AutoRevertSearchToSendTimeout.Defined
                && _merged.Merged.VitalData.Defined
                && _merged.Merged.GroupCheckDistance.Defined
                && _merged.Merged.DarkMode.Defined
                && _merged.Merged.SilentMode.Defined
                        && _merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Defined
                        && _merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Defined
                        && _merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Defined
                        && _merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Defined
                        && _merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Defined
                        && _merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Defined
                && _merged.Merged.ShowGroupCheckMenuVisibility.Defined
                && _merged.Merged.ShowSettingsMenuVisibility.Defined
                && _merged.Merged.ShowServiceInfoMenuVisibility.Defined
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the count from zero on each call. Example: language changed plus a pending
        /// image and nothing else gives 2.
        /// </summary>
        private void count_merged_changes()
        {
            _mergedChangeCounter = 0;
            if (_merged.Merged.Language.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.VoiceGuidance.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.VoiceGuidanceUnlock.Changed)
                _mergedChangeCounter++;
            if (_merged.Image != null)
                _mergedChangeCounter++;
            if (_merged.Owner != null)
                _mergedChangeCounter++;
            if (_merged.Merged.ProSearch.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.AudioGuidance.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.FineSearchGuidance.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.ProCheck.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.AutoRevertSearchToSend.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.AutoRevertSearchToSendTimeout.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.VitalData.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.GroupCheckDistance.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.DarkMode.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.SilentMode.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.ShowGroupCheckMenuVisibility.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.ShowSettingsMenuVisibility.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.ShowServiceInfoMenuVisibility.Changed)
                _mergedChangeCounter++;
            if (_merged.Merged.InventoryNumber.Changed)
                _mergedChangeCounter++;
        }

        /// <summary>
        /// The recount happens before the notifications so that bindings reading
        /// MergedChangeCounter and the flags see the new value.
        /// </summary>
        private void MergedChanged()
        {
            count_merged_changes();
            OnPropertyChanged(nameof(MergedChangeCounter));
            OnPropertyChanged(nameof(IsFactoryResetEnabled));
            OnPropertyChanged(nameof(IsApplyChangesEnabled));
            OnPropertyChanged(nameof(IsLoadButtonEnabled));
            OnPropertyChanged(nameof(IsSaveButtonEnabled));
            OnPropertyChanged(nameof(IsUndoButtonVisible));
            OnPropertyChanged(nameof(IsMergedChangeCounterVisible));
        }
    }
}
