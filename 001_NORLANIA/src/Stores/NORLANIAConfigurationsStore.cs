/*
 * Starts with configurations in which add-devices and device-view-settings modes are off and the
 * server state is OFF. It keeps its PropertyChanged subscription on whichever configurations
 * object is current.
 */
using NORLANIA.GUI.ViewModels;
using NORLANIA.GUI.Views.Service_Views.AddDevice_Views;
using NORLANIA.GUI.Views.Service_Views.ComponentChangeLedger_Views;
using NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views;
using NORLANIA.GUI.Views.Service_Views.Intro_Views;
using NORLANIA.GUI.Views.Service_Views.LatestDeviceInfo_Views;
using NORLANIA.GUI.Views.Service_Views.ProofOfInspection_Views;
using NORLANIA.GUI.Views.Service_Views.ServerSettings_Views;
using NORLANIA.GUI.Views.Service_Views.SpecialFunctions_Views;
using NORLANIA.GUI.Views.Service_Views.Test_Init_Views;
using NORLANIA.GUI.Views.Service_Views.UpdateNotification_Views;
using NORLANIA.GUI.Views.Service_Views;
using NORLANIA.GUI.Views.Service_Views.SelectFirmware_Views;
using NORLANIA.GUI.Views.Service_Views.BackupRestore_Views;
using NORLANIA.Models;
using NORLANIA.Util;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace NORLANIA.Stores
{
    /// <summary>
    /// Holds the app settings and forwards every property change on them as
    /// CurrentNORLANIAConfigurationsChanged, in addition to raising it when the whole object is
    /// replaced.
    /// </summary>
    public class NORLANIAConfigurationsStore
    {
        private NORLANIAConfigurations _norlaniaConfigurations;

        public event Action CurrentNORLANIAConfigurationsChanged;

        public NORLANIAConfigurations CurrentNORLANIAConfigurations
        {
            get => _norlaniaConfigurations;
            set
            {
                // The old object is unsubscribed first, so later changes to a replaced object no
                // longer raise the store's event.
                if (_norlaniaConfigurations != null)
                {
                    _norlaniaConfigurations.PropertyChanged -= CurrentNORLANIAConfigurationsVariablesChanged;
                }
                _norlaniaConfigurations = value;
                // A null value is stored without subscribing, and listeners are still notified.
                if (_norlaniaConfigurations != null)
                {
                    _norlaniaConfigurations.PropertyChanged += CurrentNORLANIAConfigurationsVariablesChanged;
                }
                CurrentNORLANIAConfigurationsChanged?.Invoke();
            }
        }

        public NORLANIAConfigurationsStore()
        {
            // Assigning through the property rather than the field attaches the PropertyChanged
            // handler. The event fires here before any listener can be attached.
            CurrentNORLANIAConfigurations = new NORLANIAConfigurations()
            {
                IsAddDevicesMode = false,
                IsDeviceViewSettingsMode = false,
                ServerStatus = ServerState.OFF,
            };
        }

        /// <summary>
        /// The property name in e is not passed on, so listeners must re-read whatever they depend
        /// on.
        /// </summary>
        private void CurrentNORLANIAConfigurationsVariablesChanged(object sender, PropertyChangedEventArgs e)
        {
            CurrentNORLANIAConfigurationsChanged?.Invoke();
        }
    }
}
