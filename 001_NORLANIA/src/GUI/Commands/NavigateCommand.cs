/*
 * Binds a UI command to a navigation service. Executing it ignores the parameter and calls
 * Navigate, so the destination depends entirely on the service.
 */
using NORLANIA.GUI.Services;

namespace NORLANIA.GUI.Commands
{
    public class NavigateCommand : UICommandBase
    {
        private readonly INavigationService _navigationService;
        public NavigateCommand ( INavigationService navigationService )
        {
            _navigationService = navigationService;
        }

        public override void Execute ( object parameter )
        {
            _navigationService.Navigate( );
        }
    }
}
