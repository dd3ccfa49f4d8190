/*
 * Edits seven menu visibility flags held in the CtlShowMenus bit field of the merged device store.
 * Each flag is exposed as an On and an Off boolean, suited to a pair of option buttons, plus an
 * integer state that says whether the flag is changed, defined or undefined. Setters act only when
 * given true: they write the flag and call OnManualUpdateWhenChanged on the merged store, and no
 * property change is raised at that point. Bound values refresh through the store's OnChanged
 * event, whose handler raises every property at once. An undo command reverts the whole bit field,
 * and a context setting decides whether device descriptions are shown.
 */
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.license;
using System.Dynamic;
using System.Reflection.Emit;
using System.Windows.Input;
using NORLANIA.GUI.Commands;

namespace NORLANIA.GUI.ViewModels


{
    public class SettingsMenuVisibilitiesViewModel : ViewModelBase
    {
        /// <summary>
        /// The merged store is the only source for all the flags; every read and write goes
        /// straight to its CtlShowMenus data.
        /// </summary>
        private MergedPrilano2Store _merged;
        private readonly ContextStore _contextStore;
        public ICommand UndoChangesCommand { get; }
        public bool AreAllSelectedPrilanoReady
        {
            get
            {
               // Asks the store on each read, and it is raised again with the other properties
               // whenever the store raises OnChanged.
               return _merged.AreAllPrilanoStatusIconReady();
            }
        }
        public bool IsClearChangesButtonVisible
        {
            get
            {
                // True as soon as any one of the seven flags reports Changed, so the clear button
                // shows while at least one edit is pending.
                return _merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Changed ||
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Changed ||
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Changed ||
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Changed ||
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Changed ||
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Changed ||
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Changed;
            }
        }

        public bool IsDeviceDescriptionVisible
        {
            get
            {
                // Inverted because the setting names what to hide, while this property names what
                // to show.
                return !_contextStore.Settings.hide_individual_device_descriptions;
            }
        }

        public bool LanguageMenuVisibilityOn
        {
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Value; }
            set 
            {
                // A false value is ignored, so when one button of the pair becomes checked and its
                // partner unchecked, only the checked one writes. For example, checking On writes
                // true, and the Off button receiving false changes nothing.
                if (value == true)
                {
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }
        public bool LanguageMenuVisibilityOff
        {
            // Off is always the negation of the same bit as On, so the pair can never both read
            // true.
            get { return !_merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    // Checking Off stores false; the matching On setter then receives false and
                    // does nothing.
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
            
        }

        public int LanguageMenuVisibilityState
        {
            get
            {
                // Changed is tested first, so a flag that is both changed and defined reports
                // Changed. Defined comes next and Undefined is the fallback, and the enum is cast
                // to int for binding.
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Changed)
                {
                    return (int)BarryVisiblitesStates.Changed;
                }
                else if(_merged.Merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Defined)
                {
                    return (int)BarryVisiblitesStates.Defined;

                }
                else
                {
                    return (int)BarryVisiblitesStates.Undefined;
                }
            }
        }
        public bool VoiceGuidanceMenuVisibilityOn
        {
            // Read without any license check; CanChangeVoiceGuidance is a separate property for
            // that.
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    // Writing the value the flag already has still calls
                    // OnManualUpdateWhenChanged, since no comparison is made here.
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }
        public bool VoiceGuidanceMenuVisibilityOff
        {
            get { return !_merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int VoiceGuidanceMenuVisibilityState
        {
            get
            {
                // Same priority as the other state getters: Changed, then Defined, then Undefined.
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Changed)
                {
                    return (int)BarryVisiblitesStates.Changed;
                }
                else if (_merged.Merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Defined)
                {
                    return (int)BarryVisiblitesStates.Defined;

                }
                else
                {
                    return (int)BarryVisiblitesStates.Undefined;
                }
            }
        }

        public bool OwnerMenuVisibilityOn
        {
            // Reads the owner menu bit from the merged data on every get; no copy is cached in
            // this class.
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Value; }
            set 
            { 
                // As with the other flags, only true writes, so unchecking the On button leaves
                // the bit alone.
                if(value == true)
                {
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool OwnerMenuVisibilityOff
        {
            get { return !_merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int OwnerMenuVisibilityState
        {
            get
            {
                // An owner flag that was never defined and never changed returns the Undefined
                // value.
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Changed)
                {
                    return (int)BarryVisiblitesStates.Changed;
                }
                else if (_merged.Merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Defined)
                {
                    return (int)BarryVisiblitesStates.Defined;

                }
                else
                {
                    return (int)BarryVisiblitesStates.Undefined;
                }
            }
        }

        public bool AdvancedSearchSettingsMenuVisibilityOn
        {
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool AdvancedSearchSettingsMenuVisibilityOff
        {
            get { return !_merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    // Sets the advanced search bit to false, so
                    // AdvancedSearchSettingsMenuVisibilityOn reads false once the properties are
                    // raised again.
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int AdvancedSearchSettingsMenuVisibilityState
        {
            get
            {
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Changed)
                {
                    return (int)BarryVisiblitesStates.Changed;
                }
                else if (_merged.Merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Defined)
                {
                    return (int)BarryVisiblitesStates.Defined;

                }
                else
                {
                    return (int)BarryVisiblitesStates.Undefined;
                }
            }
        }

        public bool GroupCheckDistanceMenuVisibilityOn
        {
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    // Turns the group check distance menu bit on; the view sees it only after the
                    // store's OnChanged leads to UpdateAllProperties.
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool GroupCheckDistanceMenuVisibilityOff
        {
            get { return !_merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int GroupCheckDistanceMenuVisibilityState
        {
            get
            {
                // A changed group check distance bit reports Changed even when it was also defined
                // before the edit.
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Changed)
                {
                    return (int)BarryVisiblitesStates.Changed;
                }
                else if (_merged.Merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Defined)
                {
                    return (int)BarryVisiblitesStates.Defined;

                }
                else
                {
                    return (int)BarryVisiblitesStates.Undefined;
                }
            }
        }

        public bool BluetoothMenuVisibilityOn
        {
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Value; }
            set 
            {
                if (value == true)
                {
                    // Writes the Bluetooth menu bit in the merged data and notifies the store, in
                    // the same order as every other setter here.
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool BluetoothMenuVisibilityOff
        {
            get { return !_merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int BluetoothMenuVisibilityState
        {
            get
            {
                // Reports Changed for an edited Bluetooth bit, which also makes
                // IsClearChangesButtonVisible true.
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Changed)
                {
                    return (int)BarryVisiblitesStates.Changed;
                }
                else if (_merged.Merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Defined)
                {
                    return (int)BarryVisiblitesStates.Defined;

                }
                else
                {
                    return (int)BarryVisiblitesStates.Undefined;
                }
            }
        }

        public bool ResetToFactorySettingsMenuVisibilityOn
        {
            get { return _merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    // Turns the factory reset menu bit on; a false value passed in does nothing.
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool ResetToFactorySettingsMenuVisibilityOff
        {
            get { return !_merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value; }
            set
            {
                if (value == true)
                {
                    // Turns the factory reset menu bit off; checking this button is the only way
                    // this class clears the bit.
                    _merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int ResetToFactorySettingsMenuVisibilityState
        {
            get
            {
                // The last of the seven state getters, with the same Changed, Defined, Undefined
                // order.
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Changed)
                {
                    return (int)BarryVisiblitesStates.Changed;
                }
                else if (_merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Defined)
                {
                    return (int)BarryVisiblitesStates.Defined;

                }
                else
                {
                    return (int)BarryVisiblitesStates.Undefined;
                }
            }
        }

        public bool CanChangeVoiceGuidance
        {
            get 
            {
                // Looked up in the static SettingsManager table under
                // LicensedSettings.VOICE_GUIDANCE on every read. It is not among the properties
                // raised in UpdateAllProperties.
                return SettingsManager.IsSettingEnabled[LicensedSettings.VOICE_GUIDANCE];
            }
        }
        /// <summary>
        /// Subscribing here ties this instance to both stores until Dispose detaches the handlers.
        /// </summary>
        public SettingsMenuVisibilitiesViewModel(MergedPrilano2Store merged, ContextStore contextStore)
        {
            _merged = merged;
            _contextStore = contextStore;
            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);
            _merged.OnChanged += _merged_OnChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        /// <summary>
        /// Only the description flag depends on the context settings, so it is the only property
        /// raised.
        /// </summary>
        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        private void UndoChangesCommandCallback(object parameter)
        {
            // Revert acts on the whole CtlShowMenus field, so all seven flags are undone together,
            // not only the one the user touched.
            _merged.Merged.CtlShowMenus.Revert();
            // Nothing is raised here directly; the bound values refresh when the store's OnChanged
            // reaches _merged_OnChanged.
            _merged.OnManualUpdateWhenChanged();
        }

        /// <summary>
        /// Raises every bound property, since one store change can affect any flag, its state and
        /// the clear button.
        /// </summary>
        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));

            OnPropertyChanged(nameof(LanguageMenuVisibilityOn));
            OnPropertyChanged(nameof(LanguageMenuVisibilityOff));
            OnPropertyChanged(nameof(LanguageMenuVisibilityState));

            OnPropertyChanged(nameof(VoiceGuidanceMenuVisibilityOn));
            OnPropertyChanged(nameof(VoiceGuidanceMenuVisibilityOff));
            OnPropertyChanged(nameof(VoiceGuidanceMenuVisibilityState));

            OnPropertyChanged(nameof(OwnerMenuVisibilityOn));
            OnPropertyChanged(nameof(OwnerMenuVisibilityOff));
            OnPropertyChanged(nameof(OwnerMenuVisibilityState));

            OnPropertyChanged(nameof(AdvancedSearchSettingsMenuVisibilityOn));
            OnPropertyChanged(nameof(AdvancedSearchSettingsMenuVisibilityOff));
            OnPropertyChanged(nameof(AdvancedSearchSettingsMenuVisibilityState));

            OnPropertyChanged(nameof(GroupCheckDistanceMenuVisibilityOn));
            OnPropertyChanged(nameof(GroupCheckDistanceMenuVisibilityOff));
            OnPropertyChanged(nameof(GroupCheckDistanceMenuVisibilityState));

            OnPropertyChanged(nameof(BluetoothMenuVisibilityOn));
            OnPropertyChanged(nameof(BluetoothMenuVisibilityOff));
            OnPropertyChanged(nameof(BluetoothMenuVisibilityState));

            OnPropertyChanged(nameof(ResetToFactorySettingsMenuVisibilityOn));
            OnPropertyChanged(nameof(ResetToFactorySettingsMenuVisibilityOff));
            OnPropertyChanged(nameof(ResetToFactorySettingsMenuVisibilityState));
            OnPropertyChanged(nameof(IsClearChangesButtonVisible));

            // Also raised here, so a store change refreshes the description flag even without a
            // context settings event.
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }
        private void _merged_OnChanged()
        {
            UpdateAllProperties();
        }
        public override void Dispose()
        {
            // Detaches both handlers attached in the constructor before the base dispose runs.
            _merged.OnChanged -= _merged_OnChanged;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            base.Dispose();
        }
    }
}
