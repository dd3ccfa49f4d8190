using System.ComponentModel;
using System.Runtime.CompilerServices; // For CallerMemberName

namespace NORLANIA.Models
{
    /// <summary>
    /// Global view modes and server status. Each setter raises PropertyChanged only on a real
    /// change, so setting the same mode twice triggers no second refresh.
    /// </summary>
    public class NORLANIAConfigurations : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _isDeviceViewSettingsMode = false;

        /// <summary>
        /// Indicates whether the device view is in settings mode, used for inhibitting input to the Prilano2 control when settings are visible.
        /// </summary>
        public bool IsDeviceViewSettingsMode
        {
            get => _isDeviceViewSettingsMode;
            set
            {
                if (_isDeviceViewSettingsMode != value)
                {
                    _isDeviceViewSettingsMode = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _isAddDevicesMode = false;

        /// <summary>
        /// Indicates whether the device view is in add devices mode, used for inhibitting input to the Prilano2 control when add devices menu is visible.
        /// </summary>
        public bool IsAddDevicesMode
        {
            get {return _isAddDevicesMode;}
            set
            {
                if (_isAddDevicesMode != value)
                {
                    _isAddDevicesMode = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts at default(ServerState) until first assigned; the setter relies on ServerState's
        /// != to skip unchanged values.
        /// </summary>
        private ServerState _serverStatus;
        public ServerState ServerStatus
        {
            get => _serverStatus;
            set
            {
                if(_serverStatus != value)
                {
                    _serverStatus = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
