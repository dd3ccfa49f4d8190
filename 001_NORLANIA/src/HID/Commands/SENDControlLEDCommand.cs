/*
 * Measures how much the SUPPLY_VOLTAGE ADC reading rises when the device's TX LED is switched on.
 * It throws if the rise is outside SENDLedDeltaValueMin to SENDLedDeltaValueMax. The device is set
 * to the same base state as in LCDBacklightCommand, sampled with the LED off and then on, and
 * returned to transmission mode 1 before any check. Unlike the LCD and power steps, one limit pair
 * applies to every device family.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class SENDControlLEDCommand : ProtocolCommandBase
    {
        private SENDControlLEDTestStep _sendControlLEDTestStep;
        private readonly LimitsStore _limitsStore;

        public SENDControlLEDCommand(SENDControlLEDTestStep sendControlLEDTestStep)
        {
            _sendControlLEDTestStep = sendControlLEDTestStep;
			_limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
		}

        public override void Execute()
        {
           Console.WriteLine("SEND Control LED...");

            new SetTxLedCommand(false).Execute();
            new SetDisplayChessCommand(true).Execute();
            new SetLCDIllumCommand(false).Execute();
            new SetTransmissionModeCommand(0).Execute();
            new DelayCommand(1000).Execute();

            FileHandling.Average supplyVoltage = new FileHandling.Average(0);
            for (int i = 0; i < 5; ++i)
            {
                int adcvalue = new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read();
                supplyVoltage.push((int)adcvalue);
            }

            // Five readings are averaged and scaled in integer arithmetic: an average of 1802
            // becomes 1802 * 10000 / 18018 = 1000.
            _sendControlLEDTestStep.SENDControlLEDValue_Off = supplyVoltage.ValueInt * 10000 / 18018;


            // Only the TX LED changes between the two samples, with a 1000 ms wait before the
            // second one.
            new SetTxLedCommand(true).Execute();
            new DelayCommand(1000).Execute();

            FileHandling.Average supplyVoltage_on = new FileHandling.Average(0);
            for (int i = 0; i < 5; ++i)
            {
                int adcvalue = new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read();
                supplyVoltage_on.push((int)adcvalue);
            }
            _sendControlLEDTestStep.SENDControlLEDValue_On = supplyVoltage_on.ValueInt * 10000 / 18018;

            // clean up
            new SetTxLedCommand(false).Execute();
            // The device is restored before the checks, so it is left in mode 1 even if the step
            // throws.
            new SetDisplayChessCommand(false).Execute();
            new SetTransmissionModeCommand(1).Execute();
            new DelayCommand(1000).Execute();

            Console.WriteLine("SEND LED OFF value: " + _sendControlLEDTestStep.SENDControlLEDValue_Off.ToString());
            Console.WriteLine("SEND LED ON value: " + _sendControlLEDTestStep.SENDControlLEDValue_On.ToString());

            Console.WriteLine("SEND Control LED... - end");


            // A zero in either reading fails the step before the delta check.
            if (_sendControlLEDTestStep.SENDControlLEDValue_On == 0 || _sendControlLEDTestStep.SENDControlLEDValue_Off == 0)
            {
                throw new Exception();
            }

            // Example: On 1100 and Off 1000 give 100, and the step passes only if min <= 100 <=
            // max.
            int deltaValue = _sendControlLEDTestStep.SENDControlLEDValue_On - _sendControlLEDTestStep.SENDControlLEDValue_Off;
            int min = _limitsStore.CurrentLimits.SENDLedDeltaValueMin;
            int max = _limitsStore.CurrentLimits.SENDLedDeltaValueMax;
            if (deltaValue < min || deltaValue > max)
            {
                throw new Exception();
            }

        }
    }
}
