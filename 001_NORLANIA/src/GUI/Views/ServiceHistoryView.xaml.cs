using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of ServiceHistoryViewModel: the history entries of the loaded device and their reports.
    /// </summary>
    public partial class ServiceHistoryView : UserControl
    {
        public ServiceHistoryView()
        {
            InitializeComponent();
        }
    }
}
