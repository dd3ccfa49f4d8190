using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of SoftwareUpdateViewModel: the available software update, its release notes and download.
    /// </summary>
    public partial class SoftwareUpdateView : UserControl
    {
        public SoftwareUpdateView()
        {
            InitializeComponent();
        }
    }
}
