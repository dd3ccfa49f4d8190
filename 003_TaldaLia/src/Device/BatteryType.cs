namespace TaldaLia.Device
{
    /// <summary>
    /// Battery type reported by the device. The numbers are not given by the code; plain
    /// consecutive values are used.
    /// </summary>
    internal enum BatteryType
    {
        Unknown,
        Alkaline,
        Lithium
    }
}
