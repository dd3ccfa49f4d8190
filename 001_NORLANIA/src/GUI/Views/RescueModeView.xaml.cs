using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of RescueModeViewModel: the two rescue paths, for a black screen and for a required update.
    /// </summary>
    public partial class RescueModeView : UserControl
    {
        public RescueModeView()
        {
            InitializeComponent();
        }
    }
}
