/*
 * View model with no state or behaviour beyond the base disposal.
 */
namespace NORLANIA.GUI.ViewModels
{
    public class BluetoothViewModel : ViewModelBase
    {
        public BluetoothViewModel() { }
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
