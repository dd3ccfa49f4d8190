using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of StatusbarViewModel: device counts, command queue and server state.
    /// </summary>
    public partial class StatusbarView : UserControl
    {
        public StatusbarView()
        {
            InitializeComponent();
        }
    }
}
