/*
 * Runs the speaker check by handing a SpeakerCommand, given this step, to a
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
    public class SpeakerTestStep : TestStep
    {
        /// <summary>
        /// Reported as volume; it starts at 0, and no limit check is made in this file.
        /// </summary>
        [TestStepJsonReportStoreAttr("volume")]
        public int SpeakerVolume = 0;

        public SpeakerTestStep()
            : base(TranslationSource.Instance["xf160_speaker"])
        {

        }

        public async override void Activate()
        {
            base.Activate();
            var retryAndSkipCommandHelper = new RetryAndSkipCommandHelper(new SpeakerCommand(this), this, 3, null);
            await retryAndSkipCommandHelper.Start();
        }
    }
}
