/*
 * Exposes three menu-visibility flags of the merged device data, GroupCheck, Settings and
 * ServiceInfo, as separate On and Off booleans plus a 0/1/2 state for the view. It also exposes an
 * undo for these flags, a readiness flag and a device-description flag. Writes go straight into
 * `_merged.Merged` and are followed by OnManualUpdateWhenChanged. The view refreshes only when the
 * store raises OnChanged, which is forwarded to UpdateAllProperties, or when the ContextStore
 * raises CurrentSettingsChanged. Both subscriptions are made in the constructor and removed in
 * Dispose.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.license;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class MainMenuVisibilitiesViewModel : ViewModelBase
    {
        #region fields
        private readonly Stores.MergedPrilano2Store _merged;
        private readonly Stores.ContextStore _contextStore;
        #endregion
        #region commands
        public ICommand UndoChangesCommand { get; }
        #endregion
        #region properties       

        public bool AreAllSelectedPrilanoReady
        {
            get { return _merged.AreAllPrilanoStatusIconReady(); }
        }

        /// <summary>
        /// True as soon as any one of the three visibility values differs from its stored value.
        /// This property covers exactly the three values that UndoChangesCommandCallback reverts.
        /// </summary>
        public bool IsClearChangesButtonVisible
        {
            get
            {
                return _merged.Merged.ShowGroupCheckMenuVisibility.Changed ||
                    _merged.Merged.ShowSettingsMenuVisibility.Changed ||
                    _merged.Merged.ShowServiceInfoMenuVisibility.Changed;
            }   
        }

        public bool IsDeviceDescriptionVisible
        {
            get
            {
                return !_contextStore.Settings.hide_individual_device_descriptions;
            }
        }

        /// <summary>
        /// Only an assignment of true writes. An assignment of false is ignored, so On and Off act
        /// as two views of one flag. Clearing one side has no effect until the other side is set to
        /// true, which writes false to the shared value.
        /// </summary>
        public bool GroupCheckVisibilityOn
        {
            get { return _merged.Merged.ShowGroupCheckMenuVisibility.Value; }
            set
            {
                if (value)
                {
                    _merged.Merged.ShowGroupCheckMenuVisibility.Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Mirror of GroupCheckVisibilityOn: a true assignment stores false into the shared value.
        /// An assignment of false does nothing.
        /// </summary>
        public bool GroupCheckVisibilityOff
        {
            get { return !_merged.Merged.ShowGroupCheckMenuVisibility.Value; }
            set
            {
                if (value)
                {
                    _merged.Merged.ShowGroupCheckMenuVisibility.Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// 2 means changed, 1 means defined and unchanged, 0 means undefined. Changed is tested
        /// first, so a value that is both Defined and Changed yields 2, not 1.
        /// </summary>
        public int GroupCheckVisibilityState
        {
            get { return _merged.Merged.ShowGroupCheckMenuVisibility.Changed ? 2 : (_merged.Merged.ShowGroupCheckMenuVisibility.Defined ? 1 : 0); }
        }


        public bool SettingsVisibilityOn
        {
            get { return _merged.Merged.ShowSettingsMenuVisibility.Value; }
            set
            {
                if (value)
                {
                    _merged.Merged.ShowSettingsMenuVisibility.Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool SettingsVisibilityOff
        {
            get { return !_merged.Merged.ShowSettingsMenuVisibility.Value; }
            set
            {
                if (value)
                {
                    _merged.Merged.ShowSettingsMenuVisibility.Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int SettingsVisibilityState
        {
            get { return _merged.Merged.ShowSettingsMenuVisibility.Changed ? 2 : (_merged.Merged.ShowSettingsMenuVisibility.Defined ? 1 : 0); }
        }

        public bool ServiceInfoVisibilityOn
        {
            get { return _merged.Merged.ShowServiceInfoMenuVisibility.Value; }
            set
            {
                if (value)
                {
                    _merged.Merged.ShowServiceInfoMenuVisibility.Value = true;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool ServiceInfoVisibilityOff
        {
            get { return !_merged.Merged.ShowServiceInfoMenuVisibility.Value; }
            set
            {
                if (value)
                {
                    _merged.Merged.ShowServiceInfoMenuVisibility.Value = false;
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public int ServiceInfoVisibilityState
        {
            get { return _merged.Merged.ShowServiceInfoMenuVisibility.Changed ? 2 : (_merged.Merged.ShowServiceInfoMenuVisibility.Defined ? 1 : 0); }
        }

        /// <summary>
        /// This is derived from the two On getters, so it has no setter of its own. It is refreshed
        /// only through UpdateAllProperties.
        /// </summary>
        public bool SettingsAndGroupCheckVisibility
        {
            get { return SettingsVisibilityOn || GroupCheckVisibilityOn; }
        }

        #endregion
        public MainMenuVisibilitiesViewModel(Stores.MergedPrilano2Store userSettingsPrilanoStore, Stores.ContextStore contextStore)
        {
            _merged = userSettingsPrilanoStore;
            _contextStore = contextStore;

            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);

            // These handlers keep the store and the context store referring to this instance until
            // Dispose removes them.
            _merged.OnChanged += _merged_OnChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        #region commands callback
        /// <summary>
        /// All three values are reverted before a single OnManualUpdateWhenChanged call, so the
        /// store is told about the change once rather than three times.
        /// </summary>
        private void UndoChangesCommandCallback(object parameter)
        {
            _merged.Merged.ShowGroupCheckMenuVisibility.Revert();
            _merged.Merged.ShowSettingsMenuVisibility.Revert();
            _merged.Merged.ShowServiceInfoMenuVisibility.Revert();
            _merged.OnManualUpdateWhenChanged();
        }
        #endregion

        private void _merged_OnChanged()
        {
            UpdateAllProperties();
        }

        /// <summary>
        /// Every property that depends on the merged data is re-announced, because the OnChanged
        /// event does not say which value changed. Any new property that reads `_merged` needs its
        /// name added here to refresh.
        /// </summary>
        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));

            //Main Menu Visibilities
            OnPropertyChanged(nameof(GroupCheckVisibilityOn));
            OnPropertyChanged(nameof(GroupCheckVisibilityOff));
            OnPropertyChanged(nameof(GroupCheckVisibilityState));

            OnPropertyChanged(nameof(SettingsVisibilityOn));
            OnPropertyChanged(nameof(SettingsVisibilityOff));
            OnPropertyChanged(nameof(SettingsVisibilityState));

            OnPropertyChanged(nameof(ServiceInfoVisibilityOn));
            OnPropertyChanged(nameof(ServiceInfoVisibilityOff));
            OnPropertyChanged(nameof(ServiceInfoVisibilityState));

            OnPropertyChanged(nameof(IsClearChangesButtonVisible));

            OnPropertyChanged(nameof(SettingsAndGroupCheckVisibility));

            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }
        public override void Dispose()
        {
            // The handlers are removed here so the longer-lived stores stop invoking this view
            // model after it is discarded.
            _merged.OnChanged -= _merged_OnChanged;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            base.Dispose();
        }
    }
}
