using NORLANIA.GUI.Commands;
using NORLANIA.license;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// Voice guidance panel: voice guidance and its unlock, each as an on/off radio pair bound to
    /// the merged value, with an undo command for both.
    /// </summary>
    public class VoiceGuidanceViewModel : ViewModelBase
    {
        private readonly MergedPrilano2Store _merged;
        private readonly ContextStore _contextStore;

        public ICommand UndoChangesCommand { get; }

        /// <summary>
        /// Re-read only when UpdateAllProperties raises it after a merged change.
        /// </summary>
        public bool AreAllSelectedPrilanoReady => _merged.AreAllPrilanoStatusIconReady();

        /// <summary>
        /// Undo is offered when either of the two settings has a pending change.
        /// </summary>
        public bool IsClearChangesButtonVisible => _merged.Merged.VoiceGuidance.Changed || _merged.Merged.VoiceGuidanceUnlock.Changed;

        public bool IsDeviceDescriptionVisible => !_contextStore.Settings.hide_individual_device_descriptions;

        public bool CanChangeVoiceGuidanceUnlock => SettingsManager.IsSettingEnabled[LicensedSettings.VOICE_GUIDANCE_UNLOCK];

        public bool VoiceGuidanceOff
        {
            get { return !_merged.Merged.VoiceGuidance.Value; }
            // Radio buttons also write false to the option being unchecked; only true is acted on.
            set
            {
                if (!value)
                    return;

                _merged.Merged.VoiceGuidance.Value = false;
                // Pushes the edit to the store; the radio getters are re-read only when the store
                // raises OnChanged.
                _merged.OnManualUpdateWhenChanged();
            }
        }

        public bool VoiceGuidanceOn
        {
            get { return _merged.Merged.VoiceGuidance.Value; }
            set
            {
                if (!value)
                    return;

                _merged.Merged.VoiceGuidance.Value = true;
                _merged.OnManualUpdateWhenChanged();
            }
        }

        /// <summary>
        /// Same true-only pattern as the voice guidance pair above.
        /// </summary>
        public bool VoiceGuidanceUnlockOff
        {
            get { return !_merged.Merged.VoiceGuidanceUnlock.Value; }
            set
            {
                if (!value)
                    return;

                _merged.Merged.VoiceGuidanceUnlock.Value = false;
                _merged.OnManualUpdateWhenChanged();
            }
        }

        public bool VoiceGuidanceUnlockOn
        {
            get { return _merged.Merged.VoiceGuidanceUnlock.Value; }
            set
            {
                if (!value)
                    return;

                _merged.Merged.VoiceGuidanceUnlock.Value = true;
                _merged.OnManualUpdateWhenChanged();
            }
        }

        /// <summary>
        /// Checked Changed, then Defined, then Undefined: a changed setting is usually also defined
        /// (Changed and Defined both true gives 2), so the order decides. Returned as int for the
        /// view's bindings.
        /// </summary>
        public int VoiceGuidanceState
        {
            get
            {
                if (_merged.Merged.VoiceGuidance.Changed)
                    return (int)BarryVisiblitesStates.Changed;

                if (_merged.Merged.VoiceGuidance.Defined)
                    return (int)BarryVisiblitesStates.Defined;

                return (int)BarryVisiblitesStates.Undefined;
            }
        }

        /// <summary>
        /// Same order and values as VoiceGuidanceState.
        /// </summary>
        public int VoiceGuidanceUnlockState
        {
            get
            {
                if (_merged.Merged.VoiceGuidanceUnlock.Changed)
                    return (int)BarryVisiblitesStates.Changed;

                if (_merged.Merged.VoiceGuidanceUnlock.Defined)
                    return (int)BarryVisiblitesStates.Defined;

                return (int)BarryVisiblitesStates.Undefined;
            }
        }

        public VoiceGuidanceViewModel(MergedPrilano2Store userSettingsPrilanoStore, ContextStore contextStore)
        {
            _merged = userSettingsPrilanoStore;
            _contextStore = contextStore;

            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);

            // Both handlers are detached in Dispose.
            _merged.OnChanged += _merged_OnChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        /// <summary>
        /// Only the two voice guidance settings are reverted. Other merged settings keep their
        /// pending changes.
        /// </summary>
        private void UndoChangesCommandCallback(object parameter)
        {
            _merged.Merged.VoiceGuidance.Revert();
            _merged.Merged.VoiceGuidanceUnlock.Revert();
            // One update after both reverts, not one per setting.
            _merged.OnManualUpdateWhenChanged();
        }

        private void _merged_OnChanged()
        {
            UpdateAllProperties();
        }

        /// <summary>
        /// Raises both sides of each radio pair, so the unchecked button refreshes together with
        /// the checked one.
        /// </summary>
        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));
            OnPropertyChanged(nameof(VoiceGuidanceOff));
            OnPropertyChanged(nameof(VoiceGuidanceOn));
            OnPropertyChanged(nameof(VoiceGuidanceUnlockOff));
            OnPropertyChanged(nameof(VoiceGuidanceUnlockOn));
            OnPropertyChanged(nameof(VoiceGuidanceState));
            OnPropertyChanged(nameof(VoiceGuidanceUnlockState));
            OnPropertyChanged(nameof(IsClearChangesButtonVisible));
            // Also raised by the settings handler; repeated so a merged change refreshes it as
            // well.
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        public override void Dispose()
        {
            _merged.OnChanged -= _merged_OnChanged;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;

            base.Dispose();
        }
    }
}
