/*
 * Holds the observable state of one tester device for data binding. This state covers identity
 * data (serial number, hardware index, firmware version, release date, device type), a pending
 * self-test flag, ambient light and noise readings, and per-axis reference and antenna environment
 * levels. Each of these is backed by a private field, and its setter raises PropertyChanged only
 * when the value changes. The MAC is fixed when the object is constructed. need_update and init_ok
 * are plain auto-properties with no notification. The copy constructor passes the observable
 * values through the setters.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices; // For CallerMemberName

namespace NORLANIA.Models
{
    public class Tester2 : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName makes each setter report its own property name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Readonly, so it can be set only in a constructor. The byte[] constructor sets it, while
        /// the parameterless and copy constructors leave it null.
        /// </summary>
        private readonly byte[] _mac;

        private bool _selfTest; // Does the Tester have a pending SelfTest?
        private string _serialNumber;
        private int _hardwareIndex;
        /// <summary>
        /// Starts at BarryVersion.EMPTY, and the release date starts at BarryDate.EMPTY, until real
        /// values are assigned.
        /// </summary>
        private BarryVersion _firmwareVersionWithSVN = BarryVersion.EMPTY;
        private BarryDate _releaseDate = BarryDate.EMPTY;
        private int _deviceType;
        /// <summary>
        /// Starts true, unlike the other flags. The copy constructor does not copy it, so every
        /// copy also starts with it true.
        /// </summary>
        private bool _isReadingAmbient = true;

        #region Public Properties
        public byte[] Mac => _mac;

        /// <summary>
        /// These two are auto-properties with no change check and no PropertyChanged, so bindings
        /// do not see updates to them.
        /// </summary>
        public bool need_update { get; set; }
        public bool init_ok { get; set; }

        public bool SelfTest
        {
            get => _selfTest;
            set
            {
                if (_selfTest != value)
                {
                    _selfTest = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                // Compares string contents, so an equal serial number raises no change.
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        public int HardwareIndex
        {
            get => _hardwareIndex;
            set
            {
                if (_hardwareIndex != value)
                {
                    _hardwareIndex = value;
                    OnPropertyChanged();
                }
            }
        }

        public BarryVersion FirmwareVersionWithSVN
        {
            get => _firmwareVersionWithSVN;
            set
            {
                // Whether an equal-valued replacement raises a change depends on how BarryVersion
                // defines !=, and ReleaseDate likewise relies on BarryDate's !=.
                if (_firmwareVersionWithSVN != value)
                {
                    _firmwareVersionWithSVN = value;
                    OnPropertyChanged();
                }
            }
        }

        public BarryDate ReleaseDate
        {
            get => _releaseDate;
            set
            {
                if (_releaseDate != value)
                {
                    _releaseDate = value;
                    OnPropertyChanged();
                }
            }
        }

        public int DeviceType
        {
            get => _deviceType;
            set
            {
                if (_deviceType != value)
                {
                    _deviceType = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsReadingAmbient
        {
            get => _isReadingAmbient;
            set
            {
                if (_isReadingAmbient != value)
                {
                    _isReadingAmbient = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _ambientLight;
        public int AmbientLight
        {
            get => _ambientLight;
            set
            {
                if (_ambientLight != value)
                {
                    _ambientLight = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _ambientNoise;
        public int AmbientNoise
        {
            get => _ambientNoise;
            set
            {
                if (_ambientNoise != value)
                {
                    _ambientNoise = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The reference levels and antenna environment values are ushort, so each holds 0 to
        /// 65535.
        /// </summary>
        private ushort _referenceLevelRX;
        public ushort ReferenceLevelRX
        {
            get => _referenceLevelRX;
            set
            {
                if (_referenceLevelRX != value)
                {
                    _referenceLevelRX = value;
                    OnPropertyChanged();
                }
            }
        }

        private ushort _referenceLevelRY;
        public ushort ReferenceLevelRY
        {
            get => _referenceLevelRY;
            set
            {
                if (_referenceLevelRY != value)
                {
                    _referenceLevelRY = value;
                    OnPropertyChanged();
                }
            }
        }

        private ushort _referenceLevelRZ;
        public ushort ReferenceLevelRZ
        {
            get => _referenceLevelRZ;
            set
            {
                if (_referenceLevelRZ != value)
                {
                    _referenceLevelRZ = value;
                    OnPropertyChanged();
                }
            }
        }

        private ushort _antennaXEnvironmentValue;
        public ushort AntennaXEnvironmentValue
        {
            get => _antennaXEnvironmentValue;
            set
            {
                if (_antennaXEnvironmentValue != value)
                {
                    _antennaXEnvironmentValue = value;
                    OnPropertyChanged();
                }
            }
        }

        private ushort _antennaYEnvironmentValue;
        public ushort AntennaYEnvironmentValue
        {
            get => _antennaYEnvironmentValue;
            set
            {
                if (_antennaYEnvironmentValue != value)
                {
                    _antennaYEnvironmentValue = value;
                    OnPropertyChanged();
                }
            }
        }

        private ushort _antennaZEnvironmentValue;
        public ushort AntennaZEnvironmentValue
        {
            get => _antennaZEnvironmentValue;
            set
            {
                if (_antennaZEnvironmentValue != value)
                {
                    _antennaZEnvironmentValue = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        /// <summary>
        /// Mac stays null.
        /// </summary>
        public Tester2() { }

        public Tester2(byte[] mac)
        {
            // Stores the caller's array reference without copying it.
            _mac = mac;
        }

        /// <summary>
        /// Copies the observable values through their setters. No listener exists yet, so no events
        /// fire. Mac, IsReadingAmbient, need_update and init_ok are not copied, so the copy has a
        /// null Mac, IsReadingAmbient true and both flags false.
        /// </summary>
        public Tester2(Tester2 tester)
        {
            SelfTest = tester.SelfTest;
            SerialNumber = tester.SerialNumber;
            HardwareIndex = tester.HardwareIndex;
            // Unlike the Prilano2 copy constructor, the version and release date are assigned as
            // they are, without a Clone call.
            FirmwareVersionWithSVN = tester.FirmwareVersionWithSVN;
            ReleaseDate = tester.ReleaseDate;
            DeviceType = tester.DeviceType;
            AmbientLight = tester.AmbientLight;
            AmbientNoise = tester.AmbientNoise;
            ReferenceLevelRX = tester.ReferenceLevelRX;
            ReferenceLevelRY = tester.ReferenceLevelRY;
            ReferenceLevelRZ = tester.ReferenceLevelRZ;
            AntennaXEnvironmentValue = tester.AntennaXEnvironmentValue;
            AntennaYEnvironmentValue = tester.AntennaYEnvironmentValue;
            AntennaZEnvironmentValue = tester.AntennaZEnvironmentValue;
        }
    }
}
