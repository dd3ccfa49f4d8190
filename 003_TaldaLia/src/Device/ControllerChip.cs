namespace TaldaLia.Device
{
    /// <summary>
    /// Radio/controller chip of a device. The numbers are not given by the code; plain
    /// consecutive values are used.
    /// </summary>
    internal enum ControllerChip
    {
        Unkown,
        CC1100,
        CC1101,
        CC115,
        T420,
        ARM_A,
        ARM_B,
        ARM_C,
        ARM_D
    }
}
