/*
 * Runs the power consumption check by handing a PowerConsumptionCommand, given this step, to a
 * RetryAndSkipCommandHelper with a count of 3 and no callback, then awaiting its Start.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.HID.Commands.Tester;
using NORLANIA.Models;
using NORLANIA.Util;
using System;

namespace NORLANIA.FunctionTest
{
    public class PowerConsumptionTestStep : TestStep
    {
        /// <summary>
        /// Reported as power_con; it starts at 0, and no limit check is made in this file.
        /// </summary>
        [TestStepJsonReportStoreAttr("power_con")]
        public double PowerConsumption { get; set; } = 0;

        public PowerConsumptionTestStep()
            : base(TranslationSource.Instance["xf100_power_consumption"])
        {

        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new PowerConsumptionCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }
    }
}
