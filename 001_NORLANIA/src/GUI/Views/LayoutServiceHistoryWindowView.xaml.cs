using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of LayoutServiceHistoryWindowViewModel: title bar, toolbar and the service history.
    /// </summary>
    public partial class LayoutServiceHistoryWindowView : UserControl
    {
        public LayoutServiceHistoryWindowView()
        {
            InitializeComponent();
        }
    }
}
