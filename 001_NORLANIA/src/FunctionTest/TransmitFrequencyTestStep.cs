/*
 * Transmit-frequency test step that, when activated, runs a TransmitFrequencyCommand given this
 * step through RetryAndSkipCommandHelper.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class TransmitFrequencyTestStep : TestStep
    {
        /// <summary>
        /// Carries the report key "frequency" through TestStepJsonReportStoreAttr.
        /// </summary>
        [TestStepJsonReportStoreAttr("frequency")]
        public int TransmitFrequency457;

        public TransmitFrequencyTestStep() : base(TranslationSource.Instance["xf130_transmit_frequency"])
        {
        }

        public async override void Activate()
        {
            base.Activate();

            await new RetryAndSkipCommandHelper(new TransmitFrequencyCommand(this), this).Start();
        }
    }
}
