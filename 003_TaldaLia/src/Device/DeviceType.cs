namespace TaldaLia.Device
{
    /// <summary>
    /// Device type (market) as a byte on the wire. The numbers are not given by the code; they
    /// follow BeaconInformation.DeviceRegion (Europe 0, NorthAmerica 1, Asia 2, Init 222).
    /// </summary>
    internal enum DeviceType : byte
    {
        EU = 0,
        US = 1,
        JP = 2,
        /// <summary>
        /// Not yet configured.
        /// </summary>
        Init = 222,
        Other
    }
}
