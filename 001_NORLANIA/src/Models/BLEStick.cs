/*
 * Holds an init flag, an update flag and two BarryVersion values, which start as
 * BarryVersion.EMPTY so they are never null before assignment.
 */
using Newtonsoft.Json.Linq;

namespace NORLANIA.Models
{
    public class BLEStick
    {
        public bool init_ok { get; set; }
        public BarryVersion stm_version { get; set; } = BarryVersion.EMPTY;
        public bool need_update { get; set; }
        public BarryVersion ble_version { get; set; } = BarryVersion.EMPTY;

        public BLEStick()
        {

        }

        public BLEStick(BLEStick copy_dongle)
        {
            // The copy shares each version object, whose readonly fields cannot change.
            stm_version = copy_dongle.stm_version.Clone();
            ble_version = copy_dongle.ble_version.Clone();
            init_ok = copy_dongle.init_ok;
        }
    }
}
