/*
 * Form for appending a maintenance entry to the device's server history. On each
 * MaintenanceHistoryStore.ServerRecordChanged event it reloads the next-maintenance date, the
 * warranty date and the state from ServerRecord, and clears the comment. While ServerRecord is
 * null it only sets isLoading. Append turns the form back into data: dates become timestamps, the
 * chosen state text becomes a number from 1 to 4, and the serial number comes from the store's
 * merged record. The result is queued on ServerManager, and the command's completion callback
 * invokes onAppend. Dispose removes the store subscription.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Converters;
using NORLANIA.Models;
using NORLANIA.Server;
using NORLANIA.Server.Commands;
using NORLANIA.Server.Models;
using NORLANIA.Stores;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class SidePanelNewEntryViewModel : ViewModelBase
    {
        public bool isLoading { get; private set; } = true;


        /// <summary>
        /// These texts must match the strings in refresh_content's switch and
        /// AppendCommandCallback's if-chain exactly, or conversion falls back to the default or
        /// aborts.
        /// </summary>
        public IList<string> StateList { get; set; } 

        private readonly object stateLock = new object();
        /// <summary>
        /// Starts as Operating, the same text refresh_content picks for an unknown server state.
        /// </summary>
        private string _selectedState = "Operating"; // oder ein gültiger Default-Wert 

        public string SelectedState
        {
            get
            {
                // Reads and writes go through stateLock. The setter also raises PropertyChanged
                // while still holding the lock.
                lock (stateLock)
                {
                    return _selectedState;
                }
            }
            set
            {
                lock (stateLock)
                {
                    // Writing the current value raises no event and logs nothing.
                    if (_selectedState != value)
                    {
                        Console.WriteLine("SelectedState geändert von " + _selectedState + " zu " + value);
                        _selectedState = value;
                        OnPropertyChanged(nameof(SelectedState));
                    }
                }
            }
        }


        public ICommand AppendCommand { get; }

        public string SelectedNextMaintenanceDate { get; set; }
        public string SelectedWarrantyDate { get; set; }

        public string CommentText { get; set; }




        public SidePanelNewEntryViewModel()
        {
            AppendCommand = new ProxyCommand(AppendCommandCallback);
            // The subscription happens before the first refresh, so it is in place by the time
            // refresh_content reads the store.
            MaintenanceHistoryStore.Instance.ServerRecordChanged += OnServerRecordChanged;
            StateList = new List<string>() { "New", "Operating", "Defective", "Refurbished" };
            refresh_content();
        }

        private void OnServerRecordChanged()
        {
            refresh_content();
        }


        public void refresh_content()
        {
            // A null record means the history has not been fetched yet. The date, state and
            // comment fields keep their previous values, and only isLoading is reported as true.
            if (MaintenanceHistoryStore.Instance.ServerRecord == null)
            {
                isLoading = true;
                OnPropertyChanged(nameof(isLoading));
                return;
            }
            else
            {
                isLoading = false;
                OnPropertyChanged(nameof(isLoading));
            }

            SelectedNextMaintenanceDate = new BarryDate(MaintenanceHistoryStore.Instance.ServerRecord.maintenance_date).ToString();
            SelectedWarrantyDate = new BarryDate(MaintenanceHistoryStore.Instance.ServerRecord.warranty_date).ToString();

            int state = MaintenanceHistoryStore.Instance.ServerRecord.state;

            Console.WriteLine(string.Format("Determined state: {0}", state));


            // Maps the server's numeric state to a list entry, for example 3 gives Defective,
            // while 0 or any value above 4 gives Operating.
            switch (state)
            {
                case 1:
                    SelectedState = "New";
                    break;
                case 2:
                    SelectedState = "Operating";
                    break;
                case 3:
                    SelectedState = "Defective";
                    break;
                case 4:
                    SelectedState = "Refurbished";
                    break;
                default:
                    SelectedState = "Operating";
                    break; // oder ein gültiger Default-Wert
            }
            Console.WriteLine("SelectedState: " + SelectedState);



            // The comment is cleared on every reload, so text not yet appended is discarded when
            // the server record changes.
            CommentText = "";

            OnPropertyChanged(nameof(SelectedNextMaintenanceDate));
            OnPropertyChanged(nameof(SelectedWarrantyDate));
            // If SelectedState did not change above, its setter raised nothing, so this raise
            // makes sure the view refreshes anyway.
            OnPropertyChanged(nameof(SelectedState));
            OnPropertyChanged(nameof(CommentText));
        }

        /// <summary>
        /// Set by the parent panel; if left null, completion of the push does nothing here.
        /// </summary>
        public Action onAppend;
        public void AppendCommandCallback(object parameter)
        {
            Console.WriteLine("Append clicked");

            string serial_number = MaintenanceHistoryStore.Instance.Merged.SerialNumber.Value;
            // The date texts, whether loaded from the server or edited by the user, are parsed
            // back through BarryDate into timestamps.
            long warranty = new BarryDate(SelectedWarrantyDate).getTimestamp();
            long maintenance = new BarryDate(SelectedNextMaintenanceDate).getTimestamp();
            string comment = CommentText;
            uint state = 0;
            if (SelectedState == "New")
            {
                state = 1;
            }
            else if (SelectedState == "Operating")
            {
                state = 2;
            }
            else if (SelectedState == "Defective")
            {
                state = 3;
            }
            else if (SelectedState == "Refurbished")
            {
                state = 4;
            }
            else
            {
                // A state text outside the four known values returns without queuing anything and
                // keeps the comment.
                return;
            }


            Console.WriteLine(string.Format("Before Push - SelectedState: {0}, state: {1}", SelectedState, state));


            // The state is held as uint and cast to int for the push; values 1 to 4 are unaffected
            // by the cast.
            ServerManager.Instance.Enqueue(new ServerDeviceMaintenancePush(serial_number, warranty, maintenance, comment, (int)state, () =>
            {
                onAppend?.Invoke(); // kommt vom parent, SidePanel

            }));

            // The comment is cleared as soon as the push is queued, before the server has
            // answered; onAppend fires only when the queued command calls back.
            CommentText = "";
            OnPropertyChanged(nameof(CommentText));
        }
        public override void Dispose()
        {
            MaintenanceHistoryStore.Instance.ServerRecordChanged -= OnServerRecordChanged;
            base.Dispose();
        }

    }
}
