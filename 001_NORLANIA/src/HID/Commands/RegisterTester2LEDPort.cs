namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Tester LEDs, as SetTesterLEDCommand switches them: DUT power is the red LED, PC power the
    /// green one.
    /// </summary>
    public static class RegisterTester2LEDPort
    {
        public const byte DUT_PWR_LED = (byte)Protocol.SYVALIX_TESTER_CMD.TC_RX_LED;
        public const byte PC_PWR_LED = (byte)Protocol.SYVALIX_TESTER_CMD.TC_TX_LED;
    }
}
