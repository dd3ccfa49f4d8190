using NORLANIA.Models;

namespace NORLANIA.GUI.Util
{
    /// <summary>
    /// Family values of <see cref="Family"/> as int constants, so they compare with
    /// Prilano2Store.DeviceFamily without a cast.
    /// </summary>
    public static class DeviceFamilyEnum
    {
        public const int B = (int)Family.Prilano2;
        public const int S = (int)Family.PrilanoS;
    }
}
