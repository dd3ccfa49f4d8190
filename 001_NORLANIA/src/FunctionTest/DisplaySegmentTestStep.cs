/*
 * Shows the display chess pattern while the step is active. Activation enqueues a group that
 * switches it on, and deactivation enqueues one that switches it off, each with three retries.
 */
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class DisplaySegmentTestStep : TestStep
    {
        public DisplaySegmentTestStep() : base(TranslationSource.Instance["xf190_display"])
        {

        }
        public override void Activate()
        {
            base.Activate();
            // The enqueue is not awaited, so activation returns at once and a failing command does
            // not change the step state.
            SYVALIXCommandHandler
                .Instance.Enqueue(
                                new CommandGroup()
                                .Add(new SetDisplayChessCommand(true))
                                .Retrys(3));
        }

        public override void Deactivate()
        {
            base.Deactivate();
            SYVALIXCommandHandler
                .Instance.Enqueue(
                                new CommandGroup()
                                .Add(new SetDisplayChessCommand(false))
                                .Retrys(3));
        }
    }
}
