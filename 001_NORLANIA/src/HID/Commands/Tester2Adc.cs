namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// ADC sources of the tester, as passed to ReadAdcValueCommand. SUPPLY_VOLTAGE is the channel
    /// on which the device under test draws its supply.
    /// </summary>
    public static class Tester2Adc
    {
        public const byte CURRENT_AMBIENT_LIGHT_LEVEL = (byte)Protocol.TESTER_ADC_SOURCES.HW_ADC_AMB_BRIGHT;
        public const byte SUPPLY_VOLTAGE = (byte)Protocol.TESTER_ADC_SOURCES.HW_ADC_I_DUT;
    }
}
