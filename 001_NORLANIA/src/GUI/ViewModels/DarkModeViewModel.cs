/*
 * Binds a pair of on/off options to the DarkMode flag of the merged Prilano2 store. DarkModeOn and
 * DarkModeOff read the same flag, one inverted, and each setter acts only when given true.
 * DarkModeState condenses the flag's status into 0 (not defined), 1 (defined) or 2 (changed). Undo
 * reverts a changed flag. Every store OnChanged event re-raises all three properties. The
 * subscription made in the constructor is removed in Dispose.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;
using static System.Net.Mime.MediaTypeNames;

namespace NORLANIA.GUI.ViewModels
{
    public class DarkModeViewModel : ViewModelBase
    {
        public bool DarkModeOff
        {
            get
            {
                return !_userSettingsPrilanoStore.Merged.DarkMode.Value;
            }
            set
            {
                // A false write is ignored, so clearing this option never touches the flag; only
                // selecting the partner property sets the other value.
                if (value == true)
                {
                    _userSettingsPrilanoStore.Merged.DarkMode.Value = false;
                    // Only the state property is raised here, not the On/Off pair.
                    OnPropertyChanged(nameof(DarkModeState));
                }
            }
        }
        public bool DarkModeOn
        {
            get
            {
                return _userSettingsPrilanoStore.Merged.DarkMode.Value;
            }
            set
            {
                if (value == true)
                {
                    _userSettingsPrilanoStore.Merged.DarkMode.Value = true;
                    OnPropertyChanged(nameof(DarkModeState));
                }
            }
        }

        public int DarkModeState
        {
            get
            {
                // Changed is tested first, so a value that is both changed and defined reports 2.
                if (_userSettingsPrilanoStore.Merged.DarkMode.Changed)
                {
                    return 2;
                }
                else if (_userSettingsPrilanoStore.Merged.DarkMode.Defined)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public ICommand UndoChangesCommand { get; }

        private readonly MergedPrilano2Store _userSettingsPrilanoStore;

        public DarkModeViewModel(MergedPrilano2Store userSettingsPrilanoStore)
        {
            _userSettingsPrilanoStore = userSettingsPrilanoStore;

            // ProxyCommand routes each execution of the bound command to the callback below.
            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);

            // The store holds a reference to this view model through the handler until Dispose
            // unsubscribes it.
            _userSettingsPrilanoStore.OnChanged += OnCurrentPrilano2Changed;

        }

        private void UndoChangesCommandCallback(object parameter)
        {
            // When nothing is changed, undo does nothing and raises no property events.
            if (_userSettingsPrilanoStore.Merged.DarkMode.Changed)
            {
                _userSettingsPrilanoStore.Merged.DarkMode.Revert();
                UpdateAllProperties();
            }
        }

        private void OnCurrentPrilano2Changed()
        {
            UpdateAllProperties();
        }


        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(DarkModeOff));
            OnPropertyChanged(nameof(DarkModeOn));
            OnPropertyChanged(nameof(DarkModeState));
        }


        public override void Dispose()
        {
            _userSettingsPrilanoStore.OnChanged -= OnCurrentPrilano2Changed;

            base.Dispose();
        }
    }
}
