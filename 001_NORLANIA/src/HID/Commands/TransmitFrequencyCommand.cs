/*
 * Measures the transmit frequency and checks it against the configured limits. Each pass switches
 * transmission mode to 1, turns the codec off, selects source 0 and turns the codec back on, with
 * delays in between. It then takes 20 frequency readings 300 apart. Passes repeat, up to three,
 * while average.Counter is below 2. The result goes to the test step, and an exception is thrown
 * when it lies outside the limits.
 */
using NORLANIA.FileHandling;
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class TransmitFrequencyCommand : ProtocolCommandBase
    {
        private TransmitFrequencyTestStep _transmitFrequencyTestStep;

        private LimitsStore _limitsStore;

        public TransmitFrequencyCommand(TransmitFrequencyTestStep transmitFrequencyTestStep)
        {
            _transmitFrequencyTestStep = transmitFrequencyTestStep;
            this._limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
        }

        public override void Execute()
        {
            Console.WriteLine("Transmit frequency...");
            int pass = 0;
            // Created once outside the loop, so samples from earlier passes count toward the
            // Counter check of later passes.
            var average = new Average(0);
            do
            {
                var setTransmissionModeCommand = new SetTransmissionModeCommand((byte)1);
                setTransmissionModeCommand.Execute();

                var delayCommand = new DelayCommand(50);
                delayCommand.Execute();

                var codecOnCommand = new CodecOnCommand(false);
                codecOnCommand.Execute();

                var delayCommand2 = new DelayCommand(50);
                delayCommand2.Execute();

                var codecSourceCommand = new CodecSourceCommand(0);
                codecSourceCommand.Execute();

                var delayCommand3 = new DelayCommand(50);
                delayCommand3.Execute();

                var codecOnCommand2 = new CodecOnCommand(true);
                codecOnCommand2.Execute();

                var delayCommand4 = new DelayCommand(50);
                delayCommand4.Execute();

                for (int i = 0; i < 20; i++)
                {
                    var getFrequency457Command = new GetFrequency457Command();
                    uint frequency = getFrequency457Command.Read();
                    // Zero readings are not pushed. A pass where only one of the 20 reads is
                    // nonzero leaves Counter at 1, so another pass starts.
                    if (frequency > 0)
                    {
                        average.push(frequency);
                    }

                    var delayCommand5 = new DelayCommand(300);
                    delayCommand5.Execute();
                }
                pass++;
            }
            while (pass < 3 && average.Counter < 2);

            // With no sample after three passes, the frequency is recorded as 0 rather than taken
            // from Average.
            if (average.Counter == 0)
            {
                _transmitFrequencyTestStep.TransmitFrequency457 = 0;
            }
            else
            {
                _transmitFrequencyTestStep.TransmitFrequency457 = average.ValueInt;
            }

            Console.WriteLine("Frequency max: " + _transmitFrequencyTestStep.TransmitFrequency457);
            Console.WriteLine("Transmit frequency... - end");

            if (_transmitFrequencyTestStep.TransmitFrequency457 < _limitsStore.CurrentLimits.FrequencyValueMin ||
                _transmitFrequencyTestStep.TransmitFrequency457 > _limitsStore.CurrentLimits.FrequencyValueMax)
            {
                // A bare Exception with no message signals the out-of-range result; the measured
                // value is already stored in the test step.
                throw new Exception();
            }
        }
    }
}
