namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Buttons and switch of the device, as CheckButtonCommand reads them.
    /// </summary>
    public static class Tester2Button
    {
        public const byte BUTTON_BOTTOM = (byte)Protocol.SYVALIX_BUTTON_SWITCH.DOWN;
        public const byte BUTTON_TOP = (byte)Protocol.SYVALIX_BUTTON_SWITCH.UP;
        public const byte BUTTON_MIDDLE = (byte)Protocol.SYVALIX_BUTTON_SWITCH.MARK;
        public const byte BUTTON_FRONT_MIDDLE = (byte)Protocol.SYVALIX_BUTTON_SWITCH.SEARCH;
    }
}
