/*
 * Measures the change in the SUPPLY_VOLTAGE ADC reading when the device's LCD illumination is
 * switched on, and throws if the change is outside the limits for the device family. The device is
 * first set to a base state: TX LED off, chess pattern on, illumination off and transmission mode
 * 0. It is sampled in that state, then sampled again with illumination on. Both results go to the
 * test step, and the device is returned to transmission mode 1 before the checks run.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class LCDBacklightCommand : ProtocolCommandBase
    {
        private LCDBacklightTestStep _lcdBacklightTestStep;
		private LimitsStore _limitsStore;
		private TestStepStore _testStepStore;

		public LCDBacklightCommand(LCDBacklightTestStep lcdBacklightTestStep)
        {
            _lcdBacklightTestStep = lcdBacklightTestStep;
			_limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
			_testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
		}

        public override void Execute()
        {
            Console.WriteLine("LCD Backlight...");
            new SetTxLedCommand(false).Execute();
            new SetDisplayChessCommand(true).Execute();
            new SetLCDIllumCommand(false).Execute();
            new SetTransmissionModeCommand(0).Execute();
            // Each state change is followed by a 1000 ms wait before sampling.
            new DelayCommand(1000).Execute();

            // read without series and LCD backlight
            FileHandling.Average lcdBacklightOff = new FileHandling.Average(0);
            // Five readings are averaged; the ADC value is a UInt16, cast to int for Average.
            for (int i = 0; i < 5; ++i)
            {
                int adcvalue = new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read();
                lcdBacklightOff.push((int)adcvalue);
            }

            // Scaled in integer arithmetic: an average of 1802 gives 1802 * 10000 / 18018 = 1000.
            _lcdBacklightTestStep.LCDBacklightValue_Off = lcdBacklightOff.ValueInt * 10000 / 18018;

            //Turn on LCD backlight 
            new SetLCDIllumCommand(true).Execute();

            new DelayCommand(1000).Execute();

            //read with LCD backlight
            FileHandling.Average lcdBacklightOn = new FileHandling.Average(0);
            for (int i = 0; i < 5; ++i)
            {
                int adcvalue = new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read();
                lcdBacklightOn.push((int)adcvalue);
            }

            _lcdBacklightTestStep.LCDBacklightValue_On = lcdBacklightOn.ValueInt * 10000 / 18018;

            // clean up
            new SetLCDIllumCommand(false).Execute();
            // Cleanup runs before the limit checks, so the device is restored even when the step
            // then fails.
            new SetDisplayChessCommand(false).Execute();
            new SetTransmissionModeCommand(1).Execute();
            new DelayCommand(1000).Execute();

            Console.WriteLine("Backlight OFF value: " + _lcdBacklightTestStep.LCDBacklightValue_Off.ToString());
            Console.WriteLine("Backlight ON value: " + _lcdBacklightTestStep.LCDBacklightValue_On.ToString());
            Console.WriteLine("LCD Backlight... - end");

            // A zero reading in either state fails the step before the delta is taken.
            if (_lcdBacklightTestStep.LCDBacklightValue_On == 0 || _lcdBacklightTestStep.LCDBacklightValue_Off == 0)
            {
                throw new Exception();
            }

            // Example: On 1200 and Off 1000 give a delta of 200, which must lie within the
            // inclusive minimum and maximum for the family.
            int deltaValue = _lcdBacklightTestStep.LCDBacklightValue_On - _lcdBacklightTestStep.LCDBacklightValue_Off;

            // Family 0 uses the _2 limits; every other family value uses the _S2 limits.
            switch (_testStepStore.ActiveTestedPrilano.Family)
            {
                case 0:
                    if (deltaValue < _limitsStore.CurrentLimits.LCDDeltaValueMin_2 ||
                        deltaValue > _limitsStore.CurrentLimits.LCDDeltaValueMax_2)
                    {
                        throw new Exception();
                    }
                    break;

                default:
                    if (deltaValue < _limitsStore.CurrentLimits.LCDDeltaValueMin_S2 ||
                        deltaValue > _limitsStore.CurrentLimits.LCDDeltaValueMax_S2)
                    {
                        throw new Exception();
                    }
                    break;
            }
        }
    }
}
