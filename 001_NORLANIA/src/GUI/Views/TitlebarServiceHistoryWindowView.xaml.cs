using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of TitlebarServiceHistoryWindowViewModel: the serial number to load and the close button.
    /// </summary>
    public partial class TitlebarServiceHistoryWindowView : UserControl
    {
        public TitlebarServiceHistoryWindowView()
        {
            InitializeComponent();
        }
    }
}
