/*
 * Edits the group check distance of the merged device selection as two exclusive options. The
 * value 0 maps to the touring option and 1 to the snowmobile option. Setters write the merged
 * value and call OnManualUpdateWhenChanged, and the merged store's change event then refreshes
 * every bound property. A separate state value tells the view whether the distance is unset, set,
 * or changed, and an undo command reverts the pending change.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class GroupCheckDistanceViewModel : ViewModelBase
    {
        private readonly MergedPrilano2Store _merged;
        private readonly ContextStore _contextStore;
        
        public ICommand UndoChangesCommand { get; }
        
        public bool AreAllSelectedPrilanoReady => _merged.AreAllPrilanoStatusIconReady();

        public bool IsClearChangesButtonVisible => _merged.Merged.GroupCheckDistance.Changed;

        public bool IsDeviceDescriptionVisible => !_contextStore.Settings.hide_individual_device_descriptions;

        /// <summary>
        /// If the merged value is neither 0 nor 1, neither option reads as checked.
        /// </summary>
        public bool GroupCheckDistanceTouring1m
        {
            get { return _merged.Merged.GroupCheckDistance.Value == 0; }
            set
            {
                // Only a true write changes anything, so the option being unchecked cannot
                // overwrite the value the newly checked option just set.
                if (value != true)
                    return;

                _merged.Merged.GroupCheckDistance.Value = 0;
                _merged.OnManualUpdateWhenChanged();
            }
        }

        public bool GroupCheckDistanceSnowmobile5m
        {
            get { return _merged.Merged.GroupCheckDistance.Value == 1; }
            set
            {
                if (value != true)
                    return;

                _merged.Merged.GroupCheckDistance.Value = 1;
                _merged.OnManualUpdateWhenChanged();
            }
        }

        /// <summary>
        /// Changed is tested before Defined, so a defined value that was edited reports 2. Example:
        /// unset gives 0, loaded gives 1, edited gives 2.
        /// </summary>
        public int GroupCheckDistanceState
        {
            get
            {
                if (_merged.Merged.GroupCheckDistance.Changed)
                    return 2;

                if (_merged.Merged.GroupCheckDistance.Defined)
                    return 1;

                return 0;
            }
        }

        public GroupCheckDistanceViewModel(MergedPrilano2Store userSettingsPrilanoStore, ContextStore contextStore)
        {
            _merged = userSettingsPrilanoStore;
            _contextStore = contextStore;

            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);
            
            _merged.OnChanged += _merged_OnChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        /// <summary>
        /// Revert is followed by the same OnManualUpdateWhenChanged call the setters make after
        /// writing.
        /// </summary>
        private void UndoChangesCommandCallback(object parameter)
        {
            _merged.Merged.GroupCheckDistance.Revert();
            _merged.OnManualUpdateWhenChanged();
        }

        private void _merged_OnChanged()
        {
            UpdateAllProperties();
        }
        
        /// <summary>
        /// IsDeviceDescriptionVisible is raised here as well as on settings changes, so it is
        /// refreshed on both paths.
        /// </summary>
        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));
            OnPropertyChanged(nameof(GroupCheckDistanceTouring1m));
            OnPropertyChanged(nameof(GroupCheckDistanceSnowmobile5m));
            OnPropertyChanged(nameof(GroupCheckDistanceState));
            OnPropertyChanged(nameof(IsClearChangesButtonVisible));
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
