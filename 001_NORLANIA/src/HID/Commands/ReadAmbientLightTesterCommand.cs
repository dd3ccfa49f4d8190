/*
 * Measures ambient light on the tester. It switches both fixture LEDs off, waits 500 ms and
 * enables the light sensor. It then averages five readings of the CURRENT_AMBIENT_LIGHT_LEVEL ADC
 * channel and disables the sensor again. The LEDs are left off for the caller to switch back on.
 */
using NORLANIA.FileHandling;

namespace NORLANIA.HID.Commands
{
    public class ReadAmbientLightTesterCommand
    {
        public int Execute()
        {
            // Turn off LEDs
            new SetTesterLEDCommand(RegisterTester2LEDPort.DUT_PWR_LED, false).Execute();
            new SetTesterLEDCommand(RegisterTester2LEDPort.PC_PWR_LED, false).Execute();
            new DelayCommand(500).Execute();

            // Turn on light sensor
            new EnableAmbientLightSensorCommand(true).Execute();

            Average ambientLight = new Average(0);

            // Ambient Light test
            for (int i = 0; i < 5; ++i)
            {
                int r = new ReadAdcValueCommand(Tester2Adc.CURRENT_AMBIENT_LIGHT_LEVEL).Read();
                ambientLight.push(r);
            }

            // The average is taken while the sensor is still enabled; the sensor is switched off
            // only afterwards.
            int light = ambientLight.ValueInt;

            new EnableAmbientLightSensorCommand(false).Execute();

            return light;
        }
    }
}
