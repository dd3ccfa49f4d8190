/*
 * A view model for the device-info step with no state or commands of its own; Dispose only defers
 * to the base class.
 */
using NORLANIA.GUI.ViewModels;
using NORLANIA.Stores;


namespace NORLANIA.GUI.ViewModels
{
    public class DeviceInfoViewModel : ViewModelBase
    {
        #region CONSTRUCTOR

        public DeviceInfoViewModel()
        {

        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion
    }
}
