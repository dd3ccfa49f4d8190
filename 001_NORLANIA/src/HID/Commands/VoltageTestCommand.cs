/*
 * Measures battery voltage and checks it against the configured limits. It turns off the TX LED
 * and LCD illumination, turns on the chess display, sets transmission mode 0 and delays 1000. It
 * then pushes five battery readings into Average and stores its ValueInt as the voltage. Finally
 * it switches the chess display off and sets mode 1.
 */
using NORLANIA.FileHandling;
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class VoltageTestCommand : ProtocolCommandBase
    {
        private VoltageTestTestStep _voltageTestTestStep;

        private LimitsStore _limitsStore;

        public VoltageTestCommand(VoltageTestTestStep voltageTestTestStep)
        {
            _voltageTestTestStep = voltageTestTestStep;
            _limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
        }

        public override void Execute()
        {
            Console.WriteLine("Voltage...");

            var setTxLedCommand = new SetTxLedCommand(false);
            setTxLedCommand.Execute();

            var setDisplayChessCommand = new SetDisplayChessCommand(true);
            setDisplayChessCommand.Execute();

            var setLCDIllumCommand = new SetLCDIllumCommand(false);
            setLCDIllumCommand.Execute();

            var setTransmissionModeCommand = new SetTransmissionModeCommand((byte)0);
            setTransmissionModeCommand.Execute();

            var delayCommand = new DelayCommand(1000);
            delayCommand.Execute();

            // Unlike the frequency test, every reading is pushed, including zero values.
            var average = new Average(0);
            for (int i = 0; i < 5; i++)
            {
                var readBatteryDataCommand = new ReadBatteryDataCommand();

                int data = readBatteryDataCommand.Read();
                average.push(data);
            }
            _voltageTestTestStep.VoltageValue_mV = average.ValueInt;

            var setDisplayChessCommand2 = new SetDisplayChessCommand(false);
            setDisplayChessCommand2.Execute();

            // These restore steps run before the limit check, so mode 1 is set again even when the
            // voltage is out of range. An exception from a read, though, skips them.
            var setTransmissionModeCommand2 = new SetTransmissionModeCommand((byte)1);
            setTransmissionModeCommand2.Execute();

            Console.WriteLine("Max voltage value: " + _voltageTestTestStep.VoltageValue_mV);
            Console.WriteLine("Voltage... - end");

            if (_voltageTestTestStep.VoltageValue_mV < _limitsStore.CurrentLimits.VoltageValueMin ||
                _voltageTestTestStep.VoltageValue_mV > _limitsStore.CurrentLimits.VoltageValueMax)
            {
                // Thrown without a message; the measured value stays in the test step.
                throw new Exception();
            }
        }
    }
}
