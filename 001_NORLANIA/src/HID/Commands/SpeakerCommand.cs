/*
 * Checks the speaker by restarting the codec on source 2 and sounding a beep. After a 500 ms wait
 * it averages four magnitude readings. The result is stored as SpeakerVolume and must lie within
 * the inclusive SpeakerValueMin to SpeakerValueMax range, or an exception is thrown.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;

namespace NORLANIA.HID.Commands
{
    public class SpeakerCommand : ProtocolCommandBase
    {
        private SpeakerTestStep _speakerTestStep;
		  private readonly LimitsStore _limitsStore;

		public SpeakerCommand(SpeakerTestStep speakerTestStep)
        {
            _speakerTestStep = speakerTestStep;
			_limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
		}

        public override void Execute()
        {
            Console.WriteLine("Speaker...");
            new CodecOnCommand(false).Execute();
            new CodecSourceCommand(2).Execute();
            new CodecOnCommand(true).Execute();

            new MakeBeepCommand().Execute();
            new DelayCommand(500).Execute();

            FileHandling.Average averageMagnitude = new FileHandling.Average(0);
            for (int i = 0; i < 5; ++i)
            {
                int magnitude = new ReadMagnitudeCommand().Read();

                // Of the five readings the first is dropped, so the average covers readings 1 to
                // 4.
                if (i > 0)
                {
                    averageMagnitude.push(magnitude);
                }
            }

            _speakerTestStep.SpeakerVolume = averageMagnitude.ValueInt;
            new CodecOnCommand(false).Execute();
            // The codec is switched off and 1500 ms pass before the limit check, so a failing step
            // still leaves the codec off.
            new DelayCommand(1500).Execute();

            Console.WriteLine("Max volume: " + _speakerTestStep.SpeakerVolume.ToString());
            Console.WriteLine("Speaker... - end");
            if (_speakerTestStep.SpeakerVolume < _limitsStore.CurrentLimits.SpeakerValueMin || _speakerTestStep.SpeakerVolume > _limitsStore.CurrentLimits.SpeakerValueMax)
            {
                throw new Exception();
            }

        }
    }
}
