/*
 * Copies the profile view model's contact fields into a new user profile on the settings object.
 * Each Execute replaces the whole profile instead of editing it, and the parameter is unused.
 */
using NORLANIA.FileHandling;
using NORLANIA.GUI.ViewModels;

namespace NORLANIA.GUI.Commands
{
    public class SaveOperatorCommand : UICommandBase
    {
        private readonly ProfileViewModel _viewmodel;
        private readonly Settings _settings;
        public SaveOperatorCommand( ProfileViewModel viewmodel, Settings settings )
        {
            _viewmodel = viewmodel;
            _settings = settings;
        }

        public override void Execute( object parameter )
        {
            // Only the in-memory settings object changes here, and later edits in the view model
            // are not reflected until Execute runs again.
            _settings.user_profile = new UserProfileData()
            {
                Name = _viewmodel.Name,
                Address = _viewmodel.Address,
                City = _viewmodel.City,
                StateProvince = _viewmodel.StateProvince,
                ZipPostalCode = _viewmodel.ZipPostalCode,
                Country = _viewmodel.Country,
                Email = _viewmodel.Email,
                Phone = _viewmodel.Phone,
            };
        }
    }
}
