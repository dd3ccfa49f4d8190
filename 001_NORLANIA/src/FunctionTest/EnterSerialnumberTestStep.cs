/*
 * Holds an entered serial number as a closing step; activation adds nothing to the base behavior,
 * and Next passes the step without checking the number.
 */
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.FunctionTest {
    public class EnterSerialnumberTestStep: FinishingTestSteps {
        public string? Serialnumber{ get; set; }

        public EnterSerialnumberTestStep(): base(TranslationSource.Instance["xf300_enter_serial_number"]) { }

        public override void Activate() {
            base.Activate();
        }

        public override void ButtonNext() {
            State = TestState.PASSED;
        }
    }
}
