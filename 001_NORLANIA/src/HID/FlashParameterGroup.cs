namespace NORLANIA.HID
{
    /// <summary>
    /// Explicit values from 0 to 13 with no gaps. Reordering the members keeps their numbers, but
    /// changing a number changes what stored values mean.
    /// </summary>
    public enum FlashParameterGroup: uint
    {
        /// <summary>
        /// In this group we have all the alternative test value. They are all stored starting with 0.
        /// Every alternative test area must have its own parameter group area.
        /// </summary>
        Alternativ = 0,
        Antenna = 1,
        Audio = 2,
        Battery = 3,
        Control = 4,
        /// <summary>
        /// Used mainly for debug purpose, but some parameters like user_show_dialog_register need to be placed here for now
        /// </summary>
        Debug = 5,
        DSP = 6,
        GroupCheck = 7,
        Miscellaneous = 8,
        MMI = 9,
        Multi = 10,
        Sensors = 11,
        Transmit = 12,
        User = 13
    }
}
