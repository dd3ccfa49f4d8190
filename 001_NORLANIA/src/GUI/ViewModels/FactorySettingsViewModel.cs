/*
 * Exposes one bit of the store's CtlShowMenus bit field, the reset-to-factory-settings menu
 * visibility, as a bindable bool. MenuVisibilityState reports that bit as 0 (undefined), 1
 * (defined) or 2 (changed). Unlike the paired on/off view models, the setter writes whatever value
 * it receives. Undo reverts the whole CtlShowMenus field when this bit is marked changed. Store
 * change events re-raise both properties until Dispose unsubscribes.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class FactorySettingsViewModel : ViewModelBase
    {
        public bool ResetToFactorySettingsMenuVisibility
        {
            get
            {
                return _merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value;
            }
            set
            {
                // Writes straight into the merged store's bit; the bool property itself is
                // re-raised only by undo or a store OnChanged event.
                _merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Value = value;
                OnPropertyChanged(nameof(MenuVisibilityState));
            }
        }

        public int MenuVisibilityState
        {
            get
            {
                // Changed wins over Defined, so a changed bit reports 2 regardless of its defined
                // status.
                if (_merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Changed)
                {
                    return 2;
                }
                else if (_merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Defined)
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

        private readonly MergedPrilano2Store _merged;

        public FactorySettingsViewModel(MergedPrilano2Store userSettingsPrilanoStore)
        {
            _merged = userSettingsPrilanoStore;

            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);

            _merged.OnChanged += OnCurrentPrilano2Changed;

        }

        private void UndoChangesCommandCallback(object parameter)
        {
            if (_merged.Merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Changed)
            {
                // Revert acts on the whole CtlShowMenus value, so any other bits changed in that
                // field are undone along with this one.
                _merged.Merged.CtlShowMenus.Revert();
                UpdateAllProperties();
            }
        }

        private void OnCurrentPrilano2Changed()
        {
            UpdateAllProperties();
        }


        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(ResetToFactorySettingsMenuVisibility));
            OnPropertyChanged(nameof(MenuVisibilityState));
        }


        public override void Dispose()
        {
            _merged.OnChanged -= OnCurrentPrilano2Changed;

            base.Dispose();
        }
    }
}
