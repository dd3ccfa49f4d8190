/*
 * The typed Add overload is chosen for BeaconVitalLog arguments, while the inherited Add(object)
 * still accepts any other type.
 */
using System.Collections;

namespace TaldaLia.Device
{
    class BeaconVitalLogList : ArrayList
    {
        public void Add(BeaconVitalLog beaconVitalLog)
        {
            base.Add(beaconVitalLog);
        }

    }
}
