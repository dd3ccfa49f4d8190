using System.Windows;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// Shows the current page of the service history navigation store and, above it, the open
    /// service history modal (DataContext ServiceHistoryWindowViewModel).
    /// </summary>
    public partial class ServiceHistoryWindow : Window
    {
        public ServiceHistoryWindow()
        {
            InitializeComponent();
        }
    }
}
