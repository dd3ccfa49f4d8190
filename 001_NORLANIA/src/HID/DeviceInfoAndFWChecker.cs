using System.Linq;
using NORLANIA.Models;
using NORLANIA.Stores;

namespace NORLANIA.HID
{
    /// <summary>
    /// Tells whether this software handles the selected devices, and which firmware it brings.
    /// </summary>
    public static class DeviceInfoAndFWChecker
    {
        /// <summary>
        /// The bundled device firmware, data/syvalix_b_v4_020.zip and syvalix_s_v4_020.zip (see
        /// UpdateFirmwareCommand). Their file names carry the version; their revision is not known.
        /// </summary>
        public static readonly BarryVersion Latest_FirmwareVersionWithSVN = new BarryVersion(4, 20);

        /// <summary>
        /// True when every selected device runs a firmware of the bundled generation (4.x) that is
        /// not newer than the bundled one.
        /// </summary>
        public static bool are_versions_supported(MergedPrilano2Store merged)
        {
            return merged.List.All(is_supported);
        }

        internal static bool is_supported(Prilano2 prilano)
        {
            BarryVersion firmware = prilano.FirmwareVersionWithSVN;
            return firmware.isGreaterOrEqualThan(Latest_FirmwareVersionWithSVN.Major, 0)
                && Latest_FirmwareVersionWithSVN.isGreaterOrEqualThan(firmware.Major, firmware.Minor);
        }
    }
}
