/*
 * Shows a recall inspection prompt for the merged device and records the operator's pass or fail
 * verdict in the context store. IsNewDevice and IsNotNewDevice choose between the prompt and the
 * already-inspected view, using the context store's list. Both are false while the pass
 * confirmation is shown. A verdict only stores the matching Prilano2 in a field, and
 * CheckMarkedToBeRemovedDeviceExists later performs the removal. Two commands open external pages
 * in the shell.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using NORLANIA.FileHandling;
using NORLANIA.GUI.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using System.Diagnostics;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// View model for the recall check dialog of the merged device. Pass and fail add an inspection
    /// entry to the context store and mark the matching Prilano2 for removal. The removal itself
    /// happens later, on close, acknowledge, a merged change or dispose.
    /// </summary>
    public class InspectionDialogViewModel : ViewModelBase
    {
        private readonly MergedPrilano2Store _merged;
        private readonly ContextStore _contextStore;
        private Prilano2Store _prilanoStore;
        /// <summary>
        /// Holds the device waiting for removal after a verdict. It is null when nothing is pending
        /// or when no Prilano2 matched the serial.
        /// </summary>
        private Prilano2 _barryToBeRemoved;


        public string SerialNumber => _merged.Merged.SerialNumber.Value; 

        /// <summary>
        /// The two are exclusive while the pass dialog is hidden, and both are false while it is
        /// shown.
        /// </summary>
        public bool IsNewDevice => !_contextStore.InspectedDeviceInList(_merged.Merged.SerialNumber.Value) && !IsPassDialogVisible;
        public bool IsNotNewDevice => _contextStore.InspectedDeviceInList(_merged.Merged.SerialNumber.Value) && !IsPassDialogVisible;

        /// <summary>
        /// The setter raises no change, so every writer raises IsPassDialogVisible itself.
        /// </summary>
        public bool IsPassDialogVisible { get; set; } = false;   

        public ICommand PassPressedCommand { get; }
        public ICommand FailPressedCommand { get; }
        public ICommand AcknowledgedCommand { get; }
        public ICommand OpenContactFormCommand { get; }
        public ICommand MoreInfoCommand { get; }
        public ICommand ClosePassDialogCommand { get; }

        public string ContactFormUrl { get; } = "https://www.support-portal.example/contact?form=repairWarranty";
        public string MoreInfoUrl { get; } = "https://recall-info.example/voluntary-recall-avalanche-transceiver";

        public InspectionDialogViewModel(MergedPrilano2Store mergedStore, ContextStore contextStore, Prilano2Store prilanoStore)
        {
            _merged = mergedStore;
            _contextStore = contextStore;
            _prilanoStore = prilanoStore;

            PassPressedCommand = new ProxyCommand(PassPressedCommandCallback);
            FailPressedCommand = new ProxyCommand(FailPressedCommandCallback);
            AcknowledgedCommand = new ProxyCommand(AcknowledgedCommandCallback);
            OpenContactFormCommand = new ProxyCommand(OpenContactFormCommandCallback);
            MoreInfoCommand = new ProxyCommand(MoreInfoCommandCallback);
            ClosePassDialogCommand = new ProxyCommand(ClosePassDialogCommandCallback);

            _merged.OnChanged += _merged_OnChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsNewDevice));
            OnPropertyChanged(nameof(IsNotNewDevice));
        }

        /// <summary>
        /// A new merged device ends the pass confirmation and first removes the device still
        /// pending from the previous verdict. Only then are the serial-bound properties refreshed.
        /// </summary>
        private void _merged_OnChanged()
        {
            IsPassDialogVisible = false;

            CheckMarkedToBeRemovedDeviceExists();

            OnPropertyChanged(nameof(IsNewDevice));
            OnPropertyChanged(nameof(IsNotNewDevice));

            OnPropertyChanged(nameof(SerialNumber));
            OnPropertyChanged(nameof(IsPassDialogVisible));
        }

        /// <summary>
        /// After a pass, the context Update waits for this close; after a fail, the update runs at
        /// once.
        /// </summary>
        private void ClosePassDialogCommandCallback(object obj)
        {
            IsPassDialogVisible = false;
            OnPropertyChanged(nameof(IsPassDialogVisible));
            _contextStore.Update();
            CheckMarkedToBeRemovedDeviceExists();
        }

        private void MoreInfoCommandCallback(object obj)
        {
            // UseShellExecute lets the shell hand the address to the default browser.
            Process.Start(new ProcessStartInfo(MoreInfoUrl) { UseShellExecute = true });
        }

        private void OpenContactFormCommandCallback(object obj)
        {
            Process.Start(new ProcessStartInfo(ContactFormUrl) { UseShellExecute = true });
        }

        private void AcknowledgedCommandCallback(object obj)
        {
            // The acknowledgement is keyed by serial, and the pending removal follows it.
            _contextStore.SetInspectionAffectedAcknowledged(_merged.Merged.SerialNumber.Value);
            CheckMarkedToBeRemovedDeviceExists();
        }

        private void PassPressedCommandCallback(object obj)
        {
            // MaintenanceDate keeps only the date part of the merged next service date. Affected
            // is false for pass and true for fail.
            var inspectionDevice = new InspectionDevice
            {
                SerialNumber = _merged.Merged.SerialNumber.Value,
                MaintenanceDate = _merged.Merged.NextServiceDate.Value.Date,
                Affected = false,
                Dirty = true
            };

            // The pass confirmation is shown first, which also hides both prompt views.
            IsPassDialogVisible = true;

            OnPropertyChanged(nameof(IsNewDevice));
            OnPropertyChanged(nameof(IsNotNewDevice));
            OnPropertyChanged(nameof(IsPassDialogVisible));


            _contextStore.AddInspectedDevice(inspectionDevice);

            // FirstOrDefault gives null when the Prilano2 store has no device with this serial,
            // and then nothing is removed later.
            _barryToBeRemoved = _prilanoStore.List.FirstOrDefault(d => d.SerialNumber == _merged.Merged.SerialNumber.Value);
        }

        private void FailPressedCommandCallback(object obj)
        {
            var inspectionDevice = new InspectionDevice
            {
                SerialNumber = _merged.Merged.SerialNumber.Value,
                MaintenanceDate = _merged.Merged.NextServiceDate.Value.Date,
                Affected = true,
                Dirty = true
            };

            _contextStore.AddInspectedDevice(inspectionDevice);

            _contextStore.Update();

            _barryToBeRemoved = _prilanoStore.List.FirstOrDefault(d => d.SerialNumber == _merged.Merged.SerialNumber.Value);
        }


        private void CheckMarkedToBeRemovedDeviceExists()
        {
            if (_barryToBeRemoved != null)
            {
                // The field is cleared after removal, so the several callers remove the device at
                // most once.
                _prilanoStore.RemoveDevice(_barryToBeRemoved);
                _barryToBeRemoved = null;
            }
        }
        public override void Dispose()
        {
            // The removal runs before unsubscribing, so a verdict given just before closing still
            // removes its device.
            CheckMarkedToBeRemovedDeviceExists();

            _merged.OnChanged -= _merged_OnChanged;


            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;

            base.Dispose();
        }
    }
}
