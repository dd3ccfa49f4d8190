/*
 * Binds a pair of on/off options to the SilentMode flag of the merged Prilano2 store. SilentModeOn
 * and SilentModeOff read the same flag, one inverted, and each setter acts only on true.
 * SilentModeState condenses the flag's status into 0 (not defined), 1 (defined) or 2 (changed).
 * Undo reverts a changed flag. Store OnChanged events re-raise all three properties until Dispose
 * unsubscribes.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class SilentModeViewModel : ViewModelBase
    {
        private readonly MergedPrilano2Store _merged_store;

        public bool SilentModeOff
        {
            get
            {
                return !_merged_store.Merged.SilentMode.Value;
            }
            set
            {
                // Writing false is ignored, so deselecting this option leaves the flag alone; the
                // partner property's true write sets the other value.
                if (value == true)
                {
                    _merged_store.Merged.SilentMode.Value = false;
                    OnPropertyChanged(nameof(SilentModeState));
                }
            }
        }
        public bool SilentModeOn
        {
            get
            {
                return _merged_store.Merged.SilentMode.Value;
            }
            set
            {
                if (value == true)
                {
                    _merged_store.Merged.SilentMode.Value = true;
                    OnPropertyChanged(nameof(SilentModeState));
                }
            }
        }

        public int SilentModeState
        {
            get
            {
                // Changed is tested before Defined, so a changed value always yields 2.
                if (_merged_store.Merged.SilentMode.Changed)
                {
                    return 2;
                }
                else if (_merged_store.Merged.SilentMode.Defined)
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

        public SilentModeViewModel(MergedPrilano2Store userSettingsPrilanoStore)
        {
            _merged_store = userSettingsPrilanoStore;

            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);

            // This handler keeps the view model referenced by the store until Dispose removes it.
            _merged_store.OnChanged += OnCurrentPrilano2Changed;

        }

        private void UndoChangesCommandCallback(object parameter)
        {
            // Reverting only when Changed is set avoids raising events for an unmodified flag.
            if (_merged_store.Merged.SilentMode.Changed)
            {
                _merged_store.Merged.SilentMode.Revert();
                UpdateAllProperties();
            }
        }

        private void OnCurrentPrilano2Changed()
        {
            UpdateAllProperties();
        }


        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(SilentModeOff));
            OnPropertyChanged(nameof(SilentModeOn));
            OnPropertyChanged(nameof(SilentModeState));
        }


        public override void Dispose()
        {
            _merged_store.OnChanged -= OnCurrentPrilano2Changed;

            base.Dispose();
        }
    }
}
