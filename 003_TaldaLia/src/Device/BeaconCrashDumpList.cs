using System.Collections;

namespace TaldaLia.Device
{
    /// <summary>
    /// Untyped list of BeaconCrashDump records, like BeaconServiceLogList.
    /// </summary>
    class BeaconCrashDumpList : ArrayList
    {
    }
}
