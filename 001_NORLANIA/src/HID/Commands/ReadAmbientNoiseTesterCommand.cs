/*
 * Measures ambient noise as the largest of three magnitude readings through the codec. The codec
 * is restarted on source 2 first and switched off at the end. The wait before each counted reading
 * comes from SpeakerMeasurementTime in the current limits.
 */
using NORLANIA.FileHandling;
using NORLANIA.Stores;

namespace NORLANIA.HID.Commands
{
    public class ReadAmbientNoiseTesterCommand
    {
        private readonly LimitsStore _limitsStore;
        public ReadAmbientNoiseTesterCommand()
        {
			_limitsStore = App.ServiceManager.RequestServiceOfType<LimitsStore>();
		}

        public int Execute()
        {
            // The order is off, then source, then on, so the source is set while the codec is off.
            new CodecOnCommand(false).Execute();
            new CodecSourceCommand(2).Execute();
            new CodecOnCommand(true).Execute();

            Maximum mmax = new Maximum();

            // Ambient noise test
            for (int i = 0; i < 4; ++i)
            {
                // Each pass first discards one magnitude reading, then waits before taking the
                // reading that counts.
                new ReadMagnitudeCommand().Execute(); // Throw away first value
                new DelayCommand(_limitsStore.CurrentLimits.SpeakerMeasurementTime).Execute(); //The first runs are not taken into account
                int magnitude = new ReadMagnitudeCommand().Read();

                // The first of the four passes is dropped, so the maximum covers passes 1 to 3.
                if (i > 0)
                {
                    mmax.push(magnitude);
                }

            }
            int ambientNoise = mmax.ValueInt;

            new CodecOnCommand(false).Execute();
            return ambientNoise;
        }
    }
}
