/*
 * Decides whether a device sits on the tester from one SUPPLY_VOLTAGE ADC reading compared with
 * DeviceOnTesterThreshold. With true in the constructor, the DUT supply is switched on before the
 * reading and off after it. With false, the supply is left as the caller set it.
 */
using System;
using NORLANIA.Stores;

namespace NORLANIA.HID.Commands
{
    public class CheckDeviceOnTesterCommand
    {
        private bool _needsPowerOnAndOffForCheck;
		private LimitsStore _limitsStore;

        public CheckDeviceOnTesterCommand(bool needsPowerOnAndOffForCheck)
        {
            _needsPowerOnAndOffForCheck = needsPowerOnAndOffForCheck;
            _limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
        }

        public bool Execute()
        {
        	bool result = false;

            // Turn device on
         	if (_needsPowerOnAndOffForCheck)
				new SetDutVoltageCommand(1).Execute();

			// Device connected?
			UInt16 r = new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read();
			// The comparison is inclusive: with a threshold of 500, a reading of exactly 500
			// counts as a device present.
			if (r >= _limitsStore.CurrentLimits.DeviceOnTesterThreshold)
			{

				result = true;
			}


			// Turn device off
			if (_needsPowerOnAndOffForCheck)
				new SetDutVoltageCommand(0).Execute();

			Console.WriteLine("Device on tester value: " + r.ToString() + " - Threshold: " + _limitsStore.CurrentLimits.DeviceOnTesterThreshold.ToString());

			return result;
        }
    }
}
