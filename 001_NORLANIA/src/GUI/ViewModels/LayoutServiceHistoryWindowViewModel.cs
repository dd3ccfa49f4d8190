/*
 * Builds the service history window from a titlebar, a toolbar and any content view model, and
 * owns all three. Dispose disposes each child before the base, so the instances passed in must not
 * be disposed elsewhere.
 */
namespace NORLANIA.GUI.ViewModels
{
    public class LayoutServiceHistoryWindowViewModel: ViewModelBase
    {
        public TitlebarServiceHistoryWindowViewModel TitlebarViewModel { get; }
        public ToolbarServiceHistoryViewModel ToolbarServiceHistoryViewModel { get; }
        public ViewModelBase ContentViewModel { get; }

        public LayoutServiceHistoryWindowViewModel(TitlebarServiceHistoryWindowViewModel titlebarViewModel, ToolbarServiceHistoryViewModel toolbarServiceHistoryViewModel, ViewModelBase contentViewModel)
        {
            TitlebarViewModel = titlebarViewModel;
            ToolbarServiceHistoryViewModel = toolbarServiceHistoryViewModel;
            ContentViewModel = contentViewModel;
        }
        public override void Dispose()
        {
            TitlebarViewModel.Dispose();
            ToolbarServiceHistoryViewModel.Dispose();
            ContentViewModel.Dispose();
            base.Dispose();
        }
    }
}
