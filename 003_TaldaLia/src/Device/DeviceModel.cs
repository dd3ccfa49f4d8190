namespace TaldaLia.Device
{
    /// <summary>
    /// Device model; Unknown is the default and, as a list filter, means no filter.
    /// </summary>
    internal enum DeviceModel
    {
        Unknown,
        PrilanoS,
        PrilanoB,
        PrilanoA,
        X1
    }
}
