/*
 * Starts the switch-search confirmation step by enqueuing a beacon disconnect without awaiting it;
 * the step has no state handling or button logic of its own.
 */
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest {
    public class SwitchSearchUserConfirmationTestStep : TestStep {
        public SwitchSearchUserConfirmationTestStep(): base( TranslationSource.Instance["xf320_switch_search"] ) {}

        public override void Activate() {
            base.Activate();
            SYVALIXCommandHandler.Instance.Enqueue(
                new CommandGroup()
                    .Add(new DisconnectBeaconCommand())
            );
        }
    }
}
