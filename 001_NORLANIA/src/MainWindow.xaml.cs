using System.Windows;

namespace NORLANIA
{
    /// <summary>
    /// Shows the main navigation store's current view model and, above it, the open modal
    /// (DataContext MainViewModel).
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
