/*
 * Wraps a hardware index number, read back through HwIndex and printed by ToString as that
 * number's plain decimal text.
 */
using TaldaLia.Device;

namespace TaldaLia.Device
{
    class BeaconHwVersion
    {
        private int hwIndex;

        public int HwIndex
        {
            get { return hwIndex; }
        }

        public BeaconHwVersion(int hwIndex)
        {
            this.hwIndex = hwIndex;
        }

        public override string ToString()
        {
            return hwIndex.ToString();
        }
    }
}
