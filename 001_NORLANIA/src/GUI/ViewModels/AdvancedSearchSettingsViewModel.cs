using NORLANIA.GUI.Commands;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Stores;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// Advanced Search Settings view model. This class connects user interface with the actual NORLANIA code. (underlying program)
    /// 
    /// Separates responsibilities so that the actual system can process the actions and convey the outcomes back to the user interface for user to view.
    /// </summary>
    public class AdvancedSearchSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Device family flags read this store (the current device), not the merged selection.
        /// </summary>
        private readonly Prilano2Store _prilanoStore;
        /// <summary>
        /// This holds the merged view of the selected devices. Every setting property below reads
        /// and writes _merged.Merged.
        /// </summary>
        private readonly MergedPrilano2Store _merged;
        private readonly ContextStore _contextStore;

        /// <summary>
        /// Creation of the Advanced Search Settings View Model event, which connects underlying system to the user interface. Event contains actions that
        /// would be used to determine changes of user's change setting selection choices and current setting status, such as PRO SEARCH setting changes. Changing this
        /// setting and its conditions are misc.
        /// </summary>
        /// <param name="prilanoStore"></param>
        /// <param name="userSettingsPrilanoStore"></param>
        /// <param name="contextStore"></param>
        public AdvancedSearchSettingsViewModel(Prilano2Store prilanoStore, MergedPrilano2Store userSettingsPrilanoStore, ContextStore contextStore)
        {
            _prilanoStore = prilanoStore;
            _merged = userSettingsPrilanoStore;
            _contextStore = contextStore;
            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);
            // These three subscriptions are removed in Dispose. Each one keeps this instance alive
            // while subscribed.
            _merged.OnChanged += _merged_OnChanged;
            _prilanoStore.CurrentPrilano2Changed += _prilanoStore_CurrentPrilano2Changed;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        private void _contextStore_CurrentSettingsChanged()
        {
            // This depends only on the context settings, so only this one property is raised here.
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        private void _prilanoStore_CurrentPrilano2Changed()
        {
            // Only the family flags depend on the current device. The setting properties are
            // refreshed through the merged store instead.
            OnPropertyChanged(nameof(IsDeviceFamilyS));
            OnPropertyChanged(nameof(IsDeviceFamilyB));
        }

        /// <summary>
        ///  Undo latest settings changes command from the user interface. When this command is called this command convey an instruction to clear all 
        /// any setting changes user has done to their selected list of Prilanos' setting values and set it to its current value.
        /// </summary>
        public ICommand UndoChangesCommand { get; }

        /// <summary>
        /// Check if the current selected list of Prilanos are ready.
        /// </summary>
        public bool AreAllSelectedPrilanoReady { get => _merged.AreAllPrilanoStatusIconReady(); }

        /// <summary>
        /// Check if the clear changes button should be visible in the user interface, by checking if any of the settings has been modified.
        /// </summary>
        public bool IsClearChangesButtonVisible
        {
            get
            {
                // The nine settings checked here must match the nine reverted in
                // UndoChangesCommandCallback and the ones raised in UpdateAllProperties. If one is
                // added to only some of these places, the clear button, undo or refresh misses it.
                return _merged.Merged.ProSearch.Changed
                    || _merged.Merged.ProCheck.Changed
                    || _merged.Merged.AutoRevertSearchToSend.Changed
                    || _merged.Merged.VitalData.Changed
                    || _merged.Merged.AudioGuidance.Changed
                    || _merged.Merged.FineSearchGuidance.Changed
                    || _merged.Merged.AutoRevertSearchToSendTimeout.Changed
                    || _merged.Merged.DarkMode.Changed
                    || _merged.Merged.SilentMode.Changed;
            }
        }

        /// <summary>
        /// Check if device description view is visible for overview page, by checking if description is hidden.
        /// </summary>
        public bool IsDeviceDescriptionVisible { get => !_contextStore.Settings.hide_individual_device_descriptions; }

        #region PRO SEARCH
        /// <summary>
        /// Check if PRO SEARCH should be off in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool ProSearchOff
        {
            // Off and On form a radio pair bound two-way, so exactly one of them reads true for a
            // boolean setting.
            get { return !_merged.Merged.ProSearch.Value; }
            set
            {
                // Only a true assignment is acted on. When one radio button in a WPF group is
                // checked, the other is unchecked and pushes false through its binding. Acting on
                // that false would overwrite the value just chosen.
                if (value)
                {
                    _merged.Merged.ProSearch.Value = false;
                    // The setter raises no property change itself. The view refreshes when the
                    // merged store raises OnChanged.
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Check if PRO SEARCH should be on in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool ProSearchOn
        {
            get { return _merged.Merged.ProSearch.Value; }
            set
            {
                // A false assignment is ignored, as in ProSearchOff, so the pair cannot undo each
                // other.
                if (value)
                {
                    _merged.Merged.ProSearch.Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Condition to check the PRO SEARCH state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int ProSearchState { get => _merged.Merged.ProSearch.Changed ? 2 : _merged.Merged.ProSearch.Defined ? 1 : 0; }
        #endregion

        #region AUDIO GUIDANCE
        /// <summary>
        /// Check if audio guidance options should be analog in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool AudioGuidanceAnalog
        {
            // AudioGuidance is stored as 0 or 1 for the two options. Any other value leaves both
            // radio buttons unchecked.
            get { return _merged.Merged.AudioGuidance.Value == 0; }
            set
            {
                if (value)
                {
                    // This writes the shared merged value, so it applies to every selected device
                    // and not only the current one.
                    _merged.Merged.AudioGuidance.Value = 0;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Check if audio guidance options should be digital in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool AudioGuidanceDigital
        {
            get { return _merged.Merged.AudioGuidance.Value == 1; }
            set
            {
                if (value)
                {
                    _merged.Merged.AudioGuidance.Value = 1;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Condition to check the AUDIO GUIDANCE state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int AudioGuidanceState { get => _merged.Merged.AudioGuidance.Changed ? 2 : _merged.Merged.AudioGuidance.Defined ? 1 : 0; }
        #endregion

        #region FINE SEARCH GUIDANCE
        /// <summary>
        /// Check if fine search guidance options should be cross in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool FineSearchGuidanceCross
        {
            // FineSearchGuidance uses 0 and 4 for its two options. A value such as 1, 2 or 3 shows
            // neither option checked.
            get { return _merged.Merged.FineSearchGuidance.Value == 0; }
            set
            {
                if (value)
                {
                    _merged.Merged.FineSearchGuidance.Value = 0;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Check if fine search guidance options should be guidedPRO in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool FineSearchGuidanceGuidedPro
        {
            // 4, not 1, is the value this option reads and writes.
            get { return _merged.Merged.FineSearchGuidance.Value == 4; }
            set
            {
                if (value)
                {
                    _merged.Merged.FineSearchGuidance.Value = 4;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Condition to check the FINE SEARCH GUIDANCE state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int FineSearchGuidanceState { get => _merged.Merged.FineSearchGuidance.Changed ? 2 : _merged.Merged.FineSearchGuidance.Defined ? 1 : 0; }
        #endregion

        #region PRO CHECK 
        /// <summary>
        /// Check if PRO CHECK should be off in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool ProCheckOff { get { return !_merged.Merged.ProCheck.Value; } set { if (value) { _merged.Merged.ProCheck.Value = false; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Check if PRO CHECK should be on in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool ProCheckOn { get { return _merged.Merged.ProCheck.Value; } set { if (value) { _merged.Merged.ProCheck.Value = true; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Condition to check the PRO CHECK state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int ProCheckState { get => _merged.Merged.ProCheck.Changed ? 2 : _merged.Merged.ProCheck.Defined ? 1 : 0; }
        #endregion

        #region AUTO REVERT TO SEND 
        /// <summary>
        /// Check if AUTO REVERT TO SEND should be off in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool AutoRevertToSENDOff { get { return !_merged.Merged.AutoRevertSearchToSend.Value; } set { if (value) { _merged.Merged.AutoRevertSearchToSend.Value = false; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Check if AUTO REVERT TO SEND should be on in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool AutoRevertToSENDOn { get { return _merged.Merged.AutoRevertSearchToSend.Value; } set { if (value) { _merged.Merged.AutoRevertSearchToSend.Value = true; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Condition to check the AUTO REVERT TO SEND state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int AutoRevertToSENDState { get => _merged.Merged.AutoRevertSearchToSend.Changed ? 2 : _merged.Merged.AutoRevertSearchToSend.Defined ? 1 : 0; }
        #endregion

        #region AUTO REVERT TO SEND TIMEOUT 
        /// <summary>
        /// Check if AUTO REVERT TO SEND TIMEOUT 2 minutes should be off in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool AutoRevertToSENDTimeout2min { get { return _merged.Merged.AutoRevertSearchToSendTimeout.Value == 0; } set { if (value) { _merged.Merged.AutoRevertSearchToSendTimeout.Value = 0; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Check if AUTO REVERT TO SEND TIMEOUT 4 minutes should be on in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool AutoRevertToSENDTimeout4min { get { return _merged.Merged.AutoRevertSearchToSendTimeout.Value == 1; } set { if (value) { _merged.Merged.AutoRevertSearchToSendTimeout.Value = 1; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Condition to check the latest AUTO REVERT TO SEND TIMEOUT 2 minutes or 4 minutes has changed. 
        /// </summary>
        /// <returns>2 if the latest timeout settings, either 2 minutes or 4 minutes. 1 if, it does not matter what was the timeout has changed the definition will remain the same. 0 as the default current value of setting.</returns>
        public int AutoRevertToSENDTimeoutState { get => _merged.Merged.AutoRevertSearchToSendTimeout.Changed ? 2 : _merged.Merged.AutoRevertSearchToSendTimeout.Defined ? 1 : 0; }

        #endregion

        #region VITAL DATA SETTING
        /// <summary>
        /// Check if VITAL DATA should be off in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool VitalDataOff { get { return !_merged.Merged.VitalData.Value; } set { if (value) { _merged.Merged.VitalData.Value = false; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Check if VITAL DATA should be on in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool VitalDataOn { get { return _merged.Merged.VitalData.Value; } set { if (value) { _merged.Merged.VitalData.Value = true; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Condition to check the VITAL DATA state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int VitalDataState { get => _merged.Merged.VitalData.Changed ? 2 : _merged.Merged.VitalData.Defined ? 1 : 0; }
        #endregion

        #region DARK MODE 
        /// <summary>
        /// Check if DARK MODE should be off in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool DarkModeOff { get { return !_merged.Merged.DarkMode.Value; } set { if (value) { _merged.Merged.DarkMode.Value = false; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Check if DARK MODE should be on in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool DarkModeOn { get { return _merged.Merged.DarkMode.Value; } set { if (value) { _merged.Merged.DarkMode.Value = true; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Condition to check the DARK MODE state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int DarkModeState { get => _merged.Merged.DarkMode.Changed ? 2 : _merged.Merged.DarkMode.Defined ? 1 : 0; }

        #endregion

        #region SILENT MODE 
        /// <summary>
        /// Check if SILENT MODE should be off in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool SilentModeOff { get { return !_merged.Merged.SilentMode.Value; } set { if (value) { _merged.Merged.SilentMode.Value = false; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Check if SILENT MODE should be on in the user interface, base on the view model's boolean values.
        /// </summary>
        public bool SilentModeOn { get { return _merged.Merged.SilentMode.Value; } set { if (value) { _merged.Merged.SilentMode.Value = true; _merged.OnManualUpdateWhenChanged(); } } }

        /// <summary>
        /// Condition to check the SILE MODE state in the user interface.
        /// </summary>
        /// <returns>2 if the selected list of Prilanos setting has been change. 1 if the current list of selected Prilanos are all ready. 0 as the default current value of setting.</returns>
        public int SilentModeState { get => _merged.Merged.SilentMode.Changed ? 2 : _merged.Merged.SilentMode.Defined ? 1 : 0; }
        #endregion

        #region DEVICE FAMILY
        /// <summary>
        /// Check if current Prilano's device family is type 1 (S).
        /// </summary>
        public bool IsDeviceFamilyS { get => _prilanoStore.DeviceFamily == 1; }

        /// <summary>
        /// Check if current Prilano's device family is type 0 (B).
        /// </summary>
        public bool IsDeviceFamilyB { get => _prilanoStore.DeviceFamily == 0; }
        #endregion

        #region MODES
        /// <summary>
        /// Observer if Prilano can change DARB MODE setting.
        /// </summary>
        public bool CanChangeDarkMode { get => SettingsManager.IsSettingEnabled[LicensedSettings.DARK_MODE]; }

        /// <summary>
        /// Observer if Prilano can change SILENT MODE setting.
        /// </summary>
        public bool CanChangeSilentMode { get => SettingsManager.IsSettingEnabled[LicensedSettings.SILENT_MODE]; }
        #endregion

        /// <summary>
        /// Merged Settings list change action event handler, in which the user interface will update content's data every after a setting has been changed.
        /// </summary>
        private void _merged_OnChanged()
        {
            // Any change in the merged store refreshes every property. No tracking of which
            // setting changed is needed.
            UpdateAllProperties();
        }

        /// <summary>
        /// Callback command from undo changes user interface button. The actual callback instructs user interface to revert user changes and update/refresh user interface.
        /// </summary>
        /// <param name="parameter"></param>
        private void UndoChangesCommandCallback(object parameter)
        {
            // Each setting reverts on its own. The single manual update afterwards refreshes the
            // view once for all nine.
            _merged.Merged.ProSearch.Revert();
            _merged.Merged.ProCheck.Revert();
            _merged.Merged.AutoRevertSearchToSend.Revert();
            _merged.Merged.VitalData.Revert();
            _merged.Merged.AudioGuidance.Revert();
            _merged.Merged.FineSearchGuidance.Revert();
            _merged.Merged.AutoRevertSearchToSendTimeout.Revert();
            _merged.Merged.DarkMode.Revert();
            _merged.Merged.SilentMode.Revert();
            
            // Without this call no OnChanged-driven refresh is triggered, and the radio buttons
            // would keep showing the undone values.
            _merged.OnManualUpdateWhenChanged();
        }

        /// <summary>
        /// Update all content data for when changed in the user interface.
        /// </summary>
        private void UpdateAllProperties()
        {
            // nameof keeps these names in step with renames. CanChangeDarkMode,
            // CanChangeSilentMode and the family flags are not raised here; the family flags are
            // raised from the device store handler.
            OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));
            OnPropertyChanged(nameof(ProSearchOff));
            OnPropertyChanged(nameof(ProSearchOn));
            // Each *State value is 2 when Changed, otherwise 1 when Defined, otherwise 0. Changed
            // takes precedence, so a changed and defined setting gives 2.
            OnPropertyChanged(nameof(ProSearchState));
            OnPropertyChanged(nameof(ProCheckOff));
            OnPropertyChanged(nameof(ProCheckOn));
            OnPropertyChanged(nameof(ProCheckState));
            OnPropertyChanged(nameof(AutoRevertToSENDOff));
            OnPropertyChanged(nameof(AutoRevertToSENDOn));
            OnPropertyChanged(nameof(AutoRevertToSENDState));
            OnPropertyChanged(nameof(VitalDataOff));
            OnPropertyChanged(nameof(VitalDataOn));
            OnPropertyChanged(nameof(VitalDataState));
            OnPropertyChanged(nameof(AudioGuidanceAnalog));
            OnPropertyChanged(nameof(AudioGuidanceDigital));
            OnPropertyChanged(nameof(AudioGuidanceState));
            OnPropertyChanged(nameof(FineSearchGuidanceCross));
            OnPropertyChanged(nameof(FineSearchGuidanceGuidedPro));
            OnPropertyChanged(nameof(FineSearchGuidanceState));
            OnPropertyChanged(nameof(AutoRevertToSENDTimeout2min));
            OnPropertyChanged(nameof(AutoRevertToSENDTimeout4min));
            OnPropertyChanged(nameof(AutoRevertToSENDTimeoutState));
            OnPropertyChanged(nameof(DarkModeOff));
            OnPropertyChanged(nameof(DarkModeOn));
            OnPropertyChanged(nameof(DarkModeState));
            OnPropertyChanged(nameof(SilentModeOff));
            OnPropertyChanged(nameof(SilentModeOn));
            OnPropertyChanged(nameof(SilentModeState));
            // This must come after the per-setting values, since it is derived from the same nine
            // Changed flags.
            OnPropertyChanged(nameof(IsClearChangesButtonVisible));
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        /// <summary>
        /// This removes all three subscriptions made in the constructor before the base cleanup
        /// runs.
        /// </summary>
        public override void Dispose()

        {
            _merged.OnChanged -= _merged_OnChanged;
            _prilanoStore.CurrentPrilano2Changed -= _prilanoStore_CurrentPrilano2Changed;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            base.Dispose();
        }
    }
}
