using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of ServiceHistoryWindowViewModel: the current page of the service history window and its modal.
    /// </summary>
    public partial class ServiceHistoryWindowView : UserControl
    {
        public ServiceHistoryWindowView()
        {
            InitializeComponent();
        }
    }
}
