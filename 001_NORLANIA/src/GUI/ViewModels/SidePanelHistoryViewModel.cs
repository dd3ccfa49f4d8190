/*
 * Fills a side panel with details of the entry selected in MaintenanceHistoryStore. It shows the
 * entry's comment and, for MaintenanceEntryService entries, a label-to-text dictionary of dates,
 * software version, two durations and a fixed state text. refresh_content runs once in the
 * constructor. Nothing here subscribes to the store, so an owner must call refresh_content again
 * whenever the selection changes.
 */
using NORLANIA.Server.Models;
using NORLANIA.Stores;
using System;
using System.Collections.Generic;
using System.Windows;

namespace NORLANIA.GUI.ViewModels
{
    public class SidePanelHistoryViewModel : ViewModelBase
    {


        public string CommentText { get; set; }
        public IDictionary<string, string> MyDictionary { get; set; } = new Dictionary<string, string>();




        public SidePanelHistoryViewModel()
        {
            refresh_content();
        }
        public override void Dispose()
        {
            base.Dispose();
        }


        public void refresh_content()
        {

            IDictionary<string, string> dict = new Dictionary<string, string>();
            // Empties the dictionary instance the view may still be bound to; the view picks up
            // the new instance only when MyDictionary is raised at the end.
            MyDictionary.Clear();
            if (MaintenanceHistoryStore.Instance.SelectedDevice == null)
            {
                // With no selection the panel shows an empty comment and an empty dictionary.
                CommentText = "";
            }
            else
            {
                CommentText = MaintenanceHistoryStore.Instance.SelectedDevice.Comment;

                // Any other entry type shows only its comment, with an empty dictionary.
                if (MaintenanceHistoryStore.Instance.SelectedDevice is MaintenanceEntryService)
                {
                    MaintenanceEntryService sel_device = (MaintenanceEntryService)MaintenanceHistoryStore.Instance.SelectedDevice;
                    dict.Add("Entry Date", new Models.BarryDate(sel_device.Data.entry_date).ToString());
                    dict.Add("Next Maintenance Date", new Models.BarryDate(sel_device.Data.maintenance_date).ToString());
                    dict.Add("Warranty Date", new Models.BarryDate(sel_device.Data.warranty_date).ToString());
                    dict.Add("Software Version", new Models.BarryVersion(sel_device.Data.sw_version).ToString());
                    dict.Add("Search Time", duration(sel_device.Data.search_time));
                    dict.Add("Operation Time", duration(sel_device.Data.operation_time));
                    dict.Add("State", "???");
                    MyDictionary = dict;
                }
            }

            // Assigned on every path, so the view always receives a fresh instance, which is empty
            // unless a MaintenanceEntryService was selected.
            MyDictionary = dict;
            OnPropertyChanged("CommentText");
            OnPropertyChanged("MyDictionary");

        }

    /// <summary>
    /// Static pass-through to MaintenanceEntryService.duration, so both panels format times the
    /// same way.
    /// </summary>
    public static string duration(int dur)
    {
        return MaintenanceEntryService.duration(dur);
    }
}
}
