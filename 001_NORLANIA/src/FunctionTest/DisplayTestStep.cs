/*
 * Shows a chess pattern on the device display while the step is active. Activate queues
 * SetDisplayChessCommand(true) and Deactivate queues it with false, each with 3 retries and
 * neither awaited. No State is set here.
 */
using NORLANIA.FileHandling;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest
{
    public class DisplayTestStep : TestStep
    {
        public DisplayTestStep()
            : base(TranslationSource.Instance["xf190_display"])
        {
        }

        public override void Activate()
        {
            base.Activate();
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new SetDisplayChessCommand(true)).Retrys(3));
        }

        public override void Deactivate()
        {
            base.Deactivate();
            SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup().Add(new SetDisplayChessCommand(false)).Retrys(3));
        }
    }
}
