/*
 * Holds six string settings set through public properties; none has a default, so each is null
 * until assigned.
 */
namespace NORLANIA.Models
{
    public class Directories
    {
        public string NORLANIASettings { get; set; }

        public string DeviceList { get; set; }

        public string TestReport { get; set; }

        public string FirmwareUpdateReport { get; set; }

        public string StartupImage { get; set; }

        public string SettingsProfile { get; set; }

        public Directories() { }
    }
}
