/*
 * Keeps in one instance which side panel is shown: new entry, history or report. Assigning
 * CurrentVisibilities raises CurrentVisibilitiesChanged. The set helpers only change flags on the
 * held object and raise nothing, so listeners hear of their changes only after Update is called.
 */
using NORLANIA.Models;
using System;

namespace NORLANIA.Stores
{
    public class VisibilityStore
    {
        private static VisibilityStore instance = new VisibilityStore();

        public static VisibilityStore Instance {
            get
            {
                return instance;
            }
        }

        public event Action CurrentVisibilitiesChanged;
        
        private Visibility _currentVisibilities;
        public Visibility CurrentVisibilities 
        {
            get
            {
                return _currentVisibilities;
            }
            set
            {
                _currentVisibilities = value;
                CurrentVisibilitiesChanged?.Invoke();
            }
        }
        
        private VisibilityStore() 
        {
            // All three panels start hidden.
            _currentVisibilities = new Visibility()
            {
                SidePanelHistory = false,
                SidePanelNewEntry = false,
                SidePanelReport = false
            };
        }

        /// <summary>
        /// Raises the change event without replacing the object, after flags were changed in place.
        /// </summary>
        public void Update()
        {
            CurrentVisibilitiesChanged?.Invoke();
        }

        /// <summary>
        /// Each helper writes all three flags, so afterwards at most one panel is visible, and none
        /// after this one.
        /// </summary>
        public void setAllPanelsOff()
        {
            CurrentVisibilities.SidePanelNewEntry = false;
            CurrentVisibilities.SidePanelHistory = false;
            CurrentVisibilities.SidePanelReport = false;
        }

        public void setToNewEntry()
        {
            CurrentVisibilities.SidePanelNewEntry = true;
            CurrentVisibilities.SidePanelHistory = false;
            CurrentVisibilities.SidePanelReport = false;
        }

        public void setToHistory()
        {
            CurrentVisibilities.SidePanelNewEntry = false;
            CurrentVisibilities.SidePanelHistory = true;
            CurrentVisibilities.SidePanelReport = false;
        }

        public void setToReport()
        {
            CurrentVisibilities.SidePanelNewEntry = false;
            CurrentVisibilities.SidePanelHistory = false;
            CurrentVisibilities.SidePanelReport = true;
        }
    }
}
