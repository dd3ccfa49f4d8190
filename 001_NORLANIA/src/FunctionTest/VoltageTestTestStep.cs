/*
 * Voltage test step that, when activated, runs a VoltageTestCommand given this step through
 * RetryAndSkipCommandHelper.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class VoltageTestTestStep : TestStep
    {
        /// <summary>
        /// Carries the report key "voltage" through TestStepJsonReportStoreAttr.
        /// </summary>
        [TestStepJsonReportStoreAttr("voltage")]
        public int VoltageValue_mV;

        public VoltageTestTestStep() : base(TranslationSource.Instance["xf090_voltage_test"])
        {
        }

        public async override void Activate()
        {
            base.Activate();

            await new RetryAndSkipCommandHelper(new VoltageTestCommand(this), this).Start();
        }
    }
}
