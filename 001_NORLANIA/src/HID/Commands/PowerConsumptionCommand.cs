/*
 * Drives the device into a load state: illumination, TX LED and chess pattern on, and transmission
 * mode 2. It averages five SUPPLY_VOLTAGE ADC readings and scales the result to a power figure
 * stored on the test step. The device is returned to its idle settings before the value is
 * checked, and a value outside the family's current limits throws.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class PowerConsumptionCommand : ProtocolCommandBase
    {
        private PowerConsumptionTestStep _powerConsumptionTestStep;
        private LimitsStore _limitsStore;
		private TestStepStore _testStepStore;

		public PowerConsumptionCommand(PowerConsumptionTestStep powerConsumptionTestStep)
        {
            _powerConsumptionTestStep = powerConsumptionTestStep;
			_limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
			_testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
		}

        public override void Execute()
        {
            Console.WriteLine("Read power consumption...");

            new SetLCDIllumCommand(true).Execute();
            new SetTxLedCommand(true).Execute();
            new SetDisplayChessCommand(true).Execute();
            new SetTransmissionModeCommand(2).Execute();
            // Waits 1000 ms after setting the load before sampling.
            new DelayCommand(1000).Execute();

            FileHandling.Average supplyVoltage = new FileHandling.Average(1);
            for (int i = 0; i < 5; ++i)
            {
                int adcvalue = new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read();
                supplyVoltage.push((int)adcvalue);
            }

            // The product and the division are done in int before the result becomes a double; an
            // average of 9000 gives 90000000 / 180180 = 499.
            double power = supplyVoltage.ValueInt * 10000 / 180180;
            _powerConsumptionTestStep.PowerConsumption = power;

            new DelayCommand(1000).Execute();


            // Everything switched on above is switched off again, and transmission mode is set
            // back to 1.
            new SetLCDIllumCommand(false).Execute();
            new SetTxLedCommand(false).Execute();
            new SetDisplayChessCommand(false).Execute();
            new SetTransmissionModeCommand(1).Execute();
            new DelayCommand(1000).Execute();

            Console.WriteLine("Read power consumption... - end");


            Console.WriteLine("Power consumption is: " + _powerConsumptionTestStep.PowerConsumption.ToString());

            // The names without a suffix hold the _S2 limits, and the names ending in 2 hold the
            // _2 limits.
            double msrangeMin = _limitsStore.CurrentLimits.CurrentValueMin_S2;
            double msrangeMin2 = _limitsStore.CurrentLimits.CurrentValueMin_2;
            double msrangeMax = _limitsStore.CurrentLimits.CurrentValueMax_S2;
            double msrangeMax2 = _limitsStore.CurrentLimits.CurrentValueMax_2;

			// Family 0 is checked against the _2 range and every other family against the _S2
			// range; both bounds are inclusive.
			switch (_testStepStore.ActiveTestedPrilano.Family)
			{
				case 0:
					if (power < msrangeMin2 || power > msrangeMax2)
					{
						throw new Exception();
					}					
					break; 
									
				default:
					if (power < msrangeMin || power > msrangeMax)
					{
						throw new Exception();
					}
					break;

			}
        }
    }
}
