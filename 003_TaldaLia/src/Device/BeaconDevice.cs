namespace TaldaLia.Device
{
    /// <summary>
    /// Hardware indexes of the device families, compared with BeaconHwVersion.HwIndex and the
    /// hardware version of a firmware image. The numbers are defined in the device's bootloader
    /// and not given by the code; plain consecutive values are used.
    /// </summary>
    internal enum BeaconDevice
    {
        HwA9_6e_4m,
        HwA9_6e_5m,
        HwA9_6e_ME,
        HwA9_6e_4mS,
        HwA9_6e_5mS
    }
}
