using System.Windows;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// Shows the current page of the settings window navigation store (DataContext
    /// SettingsWindowViewModel).
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
