namespace NORLANIA.Models
{
    /// <summary>
    /// Device family as the device reports it in status byte 23: 0 is the Prilano 2 ("B" device,
    /// _2 limits), 1 the Prilano S2 ("S" device, _S2 limits). PrilanoFamily and DeviceFamilyEnum
    /// give the same values as int constants for comparing with int fields.
    /// </summary>
    public enum Family
    {
        Prilano2 = 0,
        PrilanoS = 1
    }
}
