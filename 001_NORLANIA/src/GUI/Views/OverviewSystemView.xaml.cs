using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of OverviewSystemViewModel: software, USB stick and tester versions and states.
    /// </summary>
    public partial class OverviewSystemView : UserControl
    {
        public OverviewSystemView()
        {
            InitializeComponent();
        }
    }
}
