/*
 * Subclass of ArrayList with no members of its own, so it accepts items of any type.
 */
using System.Collections;

namespace TaldaLia.Device
{
    class BeaconServiceLogList : ArrayList
    {
    }
}
