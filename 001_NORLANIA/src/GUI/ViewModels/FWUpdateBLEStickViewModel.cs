/*
 * Placeholder view model for BLE stick firmware updates; it holds no state, and Dispose only
 * defers to ViewModelBase.
 */
using NORLANIA.HID.Commands;
using NORLANIA.HID;
using NORLANIA.GUI.Commands;

namespace NORLANIA.GUI.ViewModels
{
    public class FWUpdateBLEStickViewModel : ViewModelBase
    {
        public FWUpdateBLEStickViewModel()
        {
            return;
        }

        public override void Dispose()
        {
            base.Dispose();
            return;
        }
    }
}
